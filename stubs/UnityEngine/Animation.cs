// Stand-in for UnityEngine's animation classes as the motion recorder's animator uses them: curves
// that hold their keys in time order, clips that hold curves, and the Animation component. There is
// no animation system here: nothing gives an Animation a clip, so it holds none and plays nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public partial class AnimationCurve
	{
		readonly List<Keyframe> keys = new List<Keyframe>();

		public int length { get { return keys.Count; } }
		public Keyframe this[int index] { get { return keys[index]; } }

		/// <summary>Adds a key in time order and gives its index; a key at a time already held is refused (-1).</summary>
		public int AddKey(float time, float value)
		{
			int index = keys.FindIndex(k => k.time >= time);
			if (index >= 0 && keys[index].time == time)
				return -1;
			if (index < 0)
				index = keys.Count;
			keys.Insert(index, new Keyframe(time, value));
			return index;
		}
		public void RemoveKey(int index) { keys.RemoveAt(index); }
	}

	public partial class AnimationClip : Object
	{
		internal readonly Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			curves[relativePath + "/" + type.Name + "." + propertyName] = curve;
		}
	}

	public partial class Animation : Behaviour
	{
		public bool playAutomatically = true;
		public bool isPlaying { get { return false; } }

		public AnimationClip GetClip(string name) { return null; }
		/// <summary>False, as for a clip the component does not hold.</summary>
		public bool Play(string animation) { return false; }
	}

	public sealed partial class GameObject
	{
		public Animation animation { get { return GetComponent<Animation>(); } }
	}
}

using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// The named level "Replay", as its scene held it: a car with four wheels that ReplayController
/// records, the playback copy with four wheels, and an object with a Rigidbody carrying
/// ReplayController_. The user moves the recorded objects with `set`, drives ReplayController with F9
/// and both controllers' public calls with `send NAME Call METHOD ARGS...` (see ReplayCalls).
/// </summary>
public static class ReplayLevel
{
	public static void Build()
	{
		GameObject car = Car("Car");
		GameObject playback = Car("CarPlayback");
		ReplayController recorder = new GameObject("ReplayController").AddComponent<ReplayController>();
		recorder.objectToRecord = car;
		recorder.wheelFLToRecord = car.transform.Find("WheelFL").gameObject;
		recorder.wheelFRToRecord = car.transform.Find("WheelFR").gameObject;
		recorder.wheelRLToRecord = car.transform.Find("WheelRL").gameObject;
		recorder.wheelRRToRecord = car.transform.Find("WheelRR").gameObject;
		recorder.playbackObject = playback;
		recorder.playbackObjectWFL = playback.transform.Find("WheelFL").gameObject;
		recorder.playbackObjectWFR = playback.transform.Find("WheelFR").gameObject;
		recorder.playbackObjectWRL = playback.transform.Find("WheelRL").gameObject;
		recorder.playbackObjectWRR = playback.transform.Find("WheelRR").gameObject;
		recorder.gameObject.AddComponent<ReplayCalls>();

		GameObject replayObject = new GameObject("ReplayObject");
		replayObject.AddComponent<Rigidbody>();
		replayObject.AddComponent<ReplayController_>();
		replayObject.AddComponent<ReplayCalls>();
	}

	static GameObject Car(string name)
	{
		GameObject car = new GameObject(name);
		Wheel(car, "WheelFL", -0.8f, 1.3f);
		Wheel(car, "WheelFR", 0.8f, 1.3f);
		Wheel(car, "WheelRL", -0.8f, -1.3f);
		Wheel(car, "WheelRR", 0.8f, -1.3f);
		return car;
	}

	static void Wheel(GameObject car, string name, float x, float z)
	{
		GameObject wheel = new GameObject(name);
		wheel.transform.parent = car.transform;
		wheel.transform.localPosition = new Vector3(x, 0.35f, z);
	}

	/// <summary>What `show` prints for the two controllers: their state and the poses they set.</summary>
	public static string Describe(Component c)
	{
		ReplayController recorder = c as ReplayController;
		if (recorder != null)
		{
			GameObject copy = recorder.GetPlaybackObject();
			return "status " + recorder.GetStatus() + ", index " + recorder.GetPlaybackIndex() + " of " + recorder.GetDataCount()
				+ (copy == null || !copy.activeSelf ? "; playback copy hidden" : "; playback copy " + Pose(copy.transform) + ", wheels "
				+ string.Join(" ", new GameObject[] { recorder.playbackObjectWFL, recorder.playbackObjectWFR, recorder.playbackObjectWRL, recorder.playbackObjectWRR }
					.Select(w => w.transform.localEulerAngles.ToString())));
		}
		ReplayController_ player = (ReplayController_)c;
		return player.State + ", snap " + player.GetCurrentSnapIndex() + " of " + player.CurrentReplay.m_nbSnaps
			+ ", time " + player.GetReplayPlaybackTime().ToString("F2", CultureInfo.InvariantCulture) + "; " + Pose(c.transform)
			+ ", velocity " + c.rigidbody.velocity + ", angular " + c.rigidbody.angularVelocity;
	}

	static string Pose(Transform t)
	{
		return "at " + t.position + " rot " + t.eulerAngles;
	}
}

/// <summary>
/// Makes the controllers' public calls as another script would: `send NAME Call METHOD ARGS...` calls
/// METHOD on the controller beside it with the arguments (numbers, true/false, text, x,y,z vectors,
/// Euler x,y,z for rotations) and prints what it returns; `send NAME Call FIELD VALUE` sets a public field.
/// </summary>
public class ReplayCalls : MonoBehaviour
{
	void Call(string text)
	{
		string[] words = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (MonoBehaviour target in GetComponents<MonoBehaviour>().Where(b => b != this))
		{
			MethodInfo method = target.GetType().GetMethods()
				.FirstOrDefault(m => m.Name == words[0] && m.GetParameters().Length == words.Length - 1);
			FieldInfo field = target.GetType().GetField(words[0]);
			if (method == null && field != null && words.Length == 2)
			{
				field.SetValue(target, Argument(words[1], field.FieldType));
				return;
			}
			if (method == null)
				continue;
			object[] args = method.GetParameters().Select((p, i) => Argument(words[i + 1], p.ParameterType)).ToArray();
			object result;
			try { result = method.Invoke(target, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			if (method.ReturnType != typeof(void))
				Debug.Log(words[0] + " -> " + Text(result));
			return;
		}
		Debug.Log("no public call " + text + " here");
	}

	static object Argument(string word, Type type)
	{
		if (type == typeof(Vector3) || type == typeof(Quaternion))
		{
			float[] v = word.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
			Vector3 vector = new Vector3(v[0], v[1], v[2]);
			return type == typeof(Vector3) ? (object)vector : Quaternion.Euler(vector);
		}
		return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
	}

	static string Text(object result)
	{
		if (result is Quaternion)
			return "rot " + ((Quaternion)result).eulerAngles + " " + result;
		snapShot snap = result as snapShot;
		if (snap != null)
			return "pos " + snap.pos() + " rot " + snap.rot().eulerAngles + " vel " + snap.vel() + " avel " + snap.avel() + " speed " + snap.carSpeed.ToString("F2", CultureInfo.InvariantCulture);
		if (result is float)
			return ((float)result).ToString("F2", CultureInfo.InvariantCulture);
		return result == null ? "null" : result.ToString();
	}
}

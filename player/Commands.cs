using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>The typed commands that stand in for touches, clicks and keys (see README).</summary>
public class Commands
{
	readonly TextWriter output;

	public Commands(TextWriter output)
	{
		this.output = output;
	}

	/// <summary>Runs one command line; false once the user quits.</summary>
	public bool Run(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		try
		{
			switch (words[0])
			{
				case "quit":
					return false;
				case "frames":
					UnityHost.RunFrames(int.Parse(Arg(words, 1)));
					return true;
				case "show":
					Show(words.Length > 1 ? string.Join(" ", words.Skip(1)) : null);
					return true;
				case "key":
					Input.QueueKey((KeyCode)Enum.Parse(typeof(KeyCode), Arg(words, 1), true));
					break;
				case "axis":
					Input.SetAxis(Arg(words, 1), Number(Arg(words, 2)));
					break;
				case "send":
					Find(Arg(words, 1)).SendMessage(Arg(words, 2), words.Length > 3 ? Value(string.Join(" ", words.Skip(3))) : null, SendMessageOptions.DontRequireReceiver);
					break;
				case "set":
					Set(Arg(words, 1), string.Join(" ", words.Skip(2)));
					break;
				case "gui":
					Press(line.Trim().Substring(words[0].Length).Trim());
					break;
				case "guitext":
					GUI.Type(line.Trim().Substring(words[0].Length).Trim());
					break;
				case "guislider":
					GUI.Slide(int.Parse(Arg(words, 1)), Number(Arg(words, 2)));
					break;
				case "mouse":
					if (Arg(words, 2) != "down" && words[2] != "up")
						throw new CommandException("mouse takes BUTTON down|up");
					Input.QueueMouse(int.Parse(words[1]), words[2] == "down");
					break;
				default:
					output.WriteLine("unknown command: " + words[0]);
					return true;
			}
		}
		catch (CommandException e)
		{
			output.WriteLine(e.Message);
			return true;
		}
		catch (FormatException e)
		{
			output.WriteLine("bad value: " + e.Message);
			return true;
		}
		catch (ArgumentException e)
		{
			output.WriteLine("bad value: " + e.Message);
			return true;
		}
		UnityHost.RunFrames(1);
		if (GUI.unused != null)
			output.WriteLine(GUI.unused);
		return true;
	}

	/// <summary>gui TEXT [#N]: presses the (Nth) button, toggle or label drawn with that text.</summary>
	static void Press(string text)
	{
		int hash = text.LastIndexOf(" #"), ordinal;
		if (hash >= 0 && int.TryParse(text.Substring(hash + 2), out ordinal))
			GUI.Press(text.Substring(0, hash), ordinal);
		else
			GUI.Press(text, 1);
	}

	class CommandException : Exception
	{
		public CommandException(string message) : base(message) { }
	}

	static string Arg(string[] words, int index)
	{
		if (index >= words.Length)
			throw new CommandException("missing argument for " + words[0]);
		return words[index];
	}

	static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
			throw new CommandException("no active object named " + name);
		return go;
	}

	static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	/// <summary>A typed argument: a whole number, a number, true/false, or text.</summary>
	static object Value(string text)
	{
		int i;
		float f;
		bool b;
		if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
			return i;
		if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
			return f;
		if (bool.TryParse(text, out b))
			return b;
		return text;
	}

	static Vector3 Vector(string text)
	{
		float[] v = text.Split(',').Select(Number).ToArray();
		if (v.Length != 3)
			throw new FormatException("expected x,y,z: " + text);
		return new Vector3(v[0], v[1], v[2]);
	}

	/// <summary>set NAME.COMPONENT.FIELD VALUE, on stand-in components only (what physics would do).</summary>
	void Set(string target, string value)
	{
		string[] parts = target.Split('.');
		if (parts.Length < 3)
			throw new CommandException("set takes NAME.COMPONENT.FIELD VALUE");
		string member = parts[parts.Length - 1], componentName = parts[parts.Length - 2];
		GameObject go = Find(string.Join(".", parts.Take(parts.Length - 2)));
		Component component = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name.Equals(componentName, StringComparison.OrdinalIgnoreCase));
		if (component == null)
			throw new CommandException(go.name + " has no " + componentName);
		if (component.GetType().Assembly != typeof(UnityHost).Assembly)
			throw new CommandException("set works on stand-in components only, not on " + component.GetType().Name);
		Type type = component.GetType();
		FieldInfo field = type.GetField(member, BindingFlags.Public | BindingFlags.Instance);
		PropertyInfo property = field == null ? type.GetProperty(member, BindingFlags.Public | BindingFlags.Instance) : null;
		Type valueType = field != null ? field.FieldType : property != null && property.CanWrite ? property.PropertyType : null;
		if (valueType == null)
			throw new CommandException(type.Name + " has no settable " + member);
		object converted;
		if (valueType == typeof(Vector3))
			converted = Vector(value);
		else if (valueType == typeof(Quaternion))
			converted = Quaternion.Euler(Vector(value));
		else if (valueType.IsEnum)
			converted = Enum.Parse(valueType, value, true);
		else
			converted = Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture);
		if (field != null)
			field.SetValue(component, converted);
		else
			property.SetValue(component, converted);
	}

	void Show(string name)
	{
		IEnumerable<GameObject> roots = name != null
			? new GameObject[] { Find(name) }
			: UnityHost.SceneObjects().Where(g => g.transform.parent == null && g.activeSelf);
		foreach (GameObject go in roots)
			ShowTree(go, 0, name != null);
		if (name == null && GUI.drawn.Count > 0)
		{
			output.WriteLine("gui:");
			foreach (GuiItem item in GUI.drawn.Where(i => i.text.Length > 0 || i.kind != "box" && i.kind != "label"))
				output.WriteLine(new string(' ', 2 + item.depth * 2) + item);
		}
		GoogleMobileAds.Api.BannerView banner = GoogleMobileAdsUnity.bannerView;
		if (banner != null || GoogleMobileAdsUnity.logValue != string.Empty)
			output.WriteLine("ads: banner " + (banner == null ? "none" : banner.destroyed ? "destroyed" : banner.shown ? "shown" : "hidden")
				+ "; last answer: " + GoogleMobileAdsUnity.logValue);
	}

	void ShowTree(GameObject go, int depth, bool poses)
	{
		List<string> seen = go.GetComponents<Component>().Select(Describe).Where(s => s != null).ToList();
		if (poses)
			seen.Insert(0, "at " + go.transform.position + " turned " + go.transform.localEulerAngles);
		output.WriteLine(new string(' ', depth * 2) + go.name + (seen.Count > 0 ? "  [" + string.Join("; ", seen) + "]" : ""));
		foreach (Transform child in go.transform)
			if (child.gameObject.activeSelf)
				ShowTree(child.gameObject, depth + 1, poses);
	}

	/// <summary>What a player would see of a component, or null for nothing to see.</summary>
	static string Describe(Component c)
	{
		if (c is GUITexture)
		{
			GUITexture t = (GUITexture)c;
			return t.enabled ? "texture " + (t.texture != null ? t.texture.name : "none") : null;
		}
		if (c is GUIText)
			return ((GUIText)c).enabled ? "text \"" + ((GUIText)c).text + "\"" : null;
		if (c is Renderer && ((Renderer)c).enabled && ((Renderer)c).sharedMaterial != null)
			return "material " + ((Renderer)c).sharedMaterial.name;
		if (c is MeshFilter && ((MeshFilter)c).mesh != null)
			return "mesh " + ((MeshFilter)c).mesh.name;
		if (c is AudioSource && ((AudioSource)c).isPlaying)
			return "playing " + (((AudioSource)c).clip != null ? ((AudioSource)c).clip.name : "");
		if (c is ReplayController || c is ReplayController_)
			return ReplayLevel.Describe(c);
		return null;
	}
}

/*
 * Turns typed lines into simulated input and into a text view of the scene. Run splits a line on
 * spaces and dispatches on its first word. Input commands either queue keys, axes, mouse buttons
 * or touches through Input, or call Unity messages directly on objects looked up by Find; most
 * then run one frame and print what GUI.unused reports. show walks the active hierarchy and prints
 * what Describe finds on each component. CommandException, FormatException and ArgumentException
 * are printed instead of escaping. The only state kept between lines is whether a pressed finger
 * is still down.
 */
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
		// Empty entries are removed, so runs of spaces collapse and any arguments rebuilt with
		// string.Join have single spaces. A blank line does nothing and runs no frame.
		string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		// frames, show, the widget commands and unknown commands return from inside the switch.
		// Only the cases that break reach the single frame and the GUI.unused report at the end.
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
					// Key names match case-insensitively, so "key space" queues KeyCode.Space. An
					// unknown name makes Enum.Parse throw ArgumentException, which is printed as a
					// bad value.
					Input.QueueKey((KeyCode)Enum.Parse(typeof(KeyCode), Arg(words, 1), true));
					break;
				case "axis":
					// The words between the command and the last word form the axis name, and the
					// last word is the value: "axis Mouse X 0.5" sets "Mouse X" to 0.5. With only
					// a name given, index 2 is missing and Arg reports it.
					Input.SetAxis(string.Join(" ", words.Skip(1).Take(words.Length - 2)), Number(Arg(words, Math.Max(2, words.Length - 1))));
					break;
				case "click":
				case "press":
				case "release":
				case "drag":
				case "check":
				case "slide":
				case "type":
					Widget(words);
					return true;
				case "send":
					// Words from the fourth on become one typed argument through Value, so "send
					// Car Boost 12" passes the int 12; with no such words, null is passed. Objects
					// without a receiver for the message are ignored.
					Find(Arg(words, 1)).SendMessage(Arg(words, 2), words.Length > 3 ? Value(string.Join(" ", words.Skip(3))) : null, SendMessageOptions.DontRequireReceiver);
					break;
				case "set":
					Set(Arg(words, 1), string.Join(" ", words.Skip(2)));
					break;
				case "gui":
					// The text is cut from the trimmed line instead of joined from words, so
					// spacing inside a button's text is kept.
					Press(line.Trim().Substring(words[0].Length).Trim());
					break;
				case "guitext":
					GUI.Type(line.Trim().Substring(words[0].Length).Trim());
					break;
				case "guislider":
					GUI.Slide(int.Parse(Arg(words, 1)), Number(Arg(words, 2)));
					break;
				case "mouse":
					// Arg(words, 2) makes sure the third word exists before words[2] is read
					// directly; "mouse 0 down" queues button 0 as pressed.
					if (Arg(words, 2) != "down" && words[2] != "up")
						throw new CommandException("mouse takes BUTTON down|up");
					Input.QueueMouse(int.Parse(words[1]), words[2] == "down");
					break;
				case "trigger":
					if (Arg(words, 2) != "enter" && words[2] != "exit")
						throw new CommandException("trigger takes NAME enter|exit");
					// The trigger messages are sent without a collider argument.
					Find(words[1]).SendMessage(words[2] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", SendMessageOptions.DontRequireReceiver);
					break;
				case "collide":
					Collide(words);
					break;
				default:
					output.WriteLine("unknown command: " + words[0]);
					return true;
			}
		}
		catch (CommandException e)
		{
			// Each of these three handlers returns before the frame at the end, so a failed
			// command runs no frame.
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
		// Only commands that reached this frame print GUI.unused.
		if (GUI.unused != null)
			output.WriteLine(GUI.unused);
		return true;
	}

	/// <summary>gui TEXT [#N]: presses the (Nth) button, toggle or label drawn with that text.</summary>
	static void Press(string text)
	{
		// Only a trailing " #N" with a whole number picks the Nth match: "gui OK #2" presses the
		// second "OK". "gui Track#2" and "gui Level #A" press the first item with the whole text.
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
		// A missing argument becomes a CommandException that names the command, and Run prints it.
		if (index >= words.Length)
			throw new CommandException("missing argument for " + words[0]);
		return words[index];
	}

	/// <summary>An active object by name, or by a path of names from any active object.</summary>
	static GameObject Find(string name)
	{
		// An exact GameObject.Find match is taken before the ordinal and path forms are tried.
		GameObject go = GameObject.Find(name);
		// Splitting at the first '/' only keeps the rest as one path for transform.Find, e.g.
		// "Car#2/Wheel/Model" becomes "Car#2" and "Wheel/Model".
		string[] pathParts = name.Split(new char[] { '/' }, 2);
		int hash = pathParts[0].LastIndexOf('#'), ordinal;
		// NAME#N: the Nth active object of that name (as `show` lists them), when objects share a name.
		if (go == null && hash > 0 && int.TryParse(pathParts[0].Substring(hash + 1), out ordinal))
		{
			// Ordinals count from 1 among objects active in the hierarchy, in SceneObjects order;
			// "#0" or a number past the count gives null. Since hash must be above 0, a leading
			// '#' is never an ordinal. A child named by the rest of the path must also be active.
			go = UnityHost.SceneObjects().Where(g => g.name == pathParts[0].Substring(0, hash) && g.activeInHierarchy).ElementAtOrDefault(ordinal - 1);
			Transform t = go == null || pathParts.Length == 1 ? null : go.transform.Find(pathParts[1]);
			go = pathParts.Length == 1 ? go : t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
		}
		// Fallback: find the first segment with GameObject.Find, then its descendant by the
		// remaining path, accepted only if that descendant is active.
		if (go == null && name.Contains("/"))
		{
			string[] path = name.Split(new char[] { '/' }, 2);
			GameObject first = GameObject.Find(path[0]);
			Transform t = first != null ? first.transform.Find(path[1]) : null;
			go = t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
		}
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
		// The order settles ambiguous text: "3" becomes an int, "3.5" a float, "true" or "False" a
		// bool, and anything else stays a string.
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
		// Components are separated by commas with no spaces, since words are split on spaces.
		// "0,1.5,-2" gives (0, 1.5, -2), and any count other than three is a FormatException.
		float[] v = text.Split(',').Select(Number).ToArray();
		if (v.Length != 3)
			throw new FormatException("expected x,y,z: " + text);
		return new Vector3(v[0], v[1], v[2]);
	}

	/// <summary>set NAME.COMPONENT.FIELD VALUE, on stand-in components only (what physics would do).</summary>
	void Set(string target, string value)
	{
		// The last two parts name the component and the member, and everything before them names
		// the object. So "My.Car.CarSpecs.engine" sets engine on the CarSpecs of object "My.Car".
		string[] parts = target.Split('.');
		if (parts.Length < 3)
			throw new CommandException("set takes NAME.COMPONENT.FIELD VALUE");
		string member = parts[parts.Length - 1], componentName = parts[parts.Length - 2];
		GameObject go = Find(string.Join(".", parts.Take(parts.Length - 2)));
		// Component type names match case-insensitively, and the first match on the object is
		// used.
		Component component = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name.Equals(componentName, StringComparison.OrdinalIgnoreCase));
		if (component == null)
			throw new CommandException(go.name + " has no " + componentName);
		// Only components whose type is defined in UnityHost's assembly can be changed.
		if (component.GetType().Assembly != typeof(UnityHost).Assembly)
			throw new CommandException("set works on stand-in components only, not on " + component.GetType().Name);
		Type type = component.GetType();
		// A public instance field is preferred; a property is used only when no such field exists,
		// and only if it has a setter.
		FieldInfo field = type.GetField(member, BindingFlags.Public | BindingFlags.Instance);
		PropertyInfo property = field == null ? type.GetProperty(member, BindingFlags.Public | BindingFlags.Instance) : null;
		Type valueType = field != null ? field.FieldType : property != null && property.CanWrite ? property.PropertyType : null;
		if (valueType == null)
			throw new CommandException(type.Name + " has no settable " + member);
		object converted;
		// Vector3 takes "x,y,z", and Quaternion takes Euler angles in the same form. Enums match
		// names case-insensitively. Other types go through Convert.ChangeType with the invariant
		// culture, e.g. "0.5" for a float.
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

	/// <summary>
	/// collide NAME enter|stay|exit OTHER [POINT NORMAL [VELOCITY]]: NAME touches OTHER's collider at the
	/// world point POINT with the contact normal NORMAL, OTHER moving at VELOCITY relative to it (x,y,z each).
	/// </summary>
	static void Collide(string[] words)
	{
		// The phase picks the message: enter sends OnCollisionEnter, stay sends OnCollisionStay
		// and exit sends OnCollisionExit.
		string phase = Arg(words, 2);
		if (phase != "enter" && phase != "stay" && phase != "exit")
			throw new CommandException("collide takes NAME enter|stay|exit OTHER [POINT NORMAL [VELOCITY]]");
		GameObject go = Find(words[1]);
		// OTHER must have a Collider, which becomes the collision's collider.
		Collision collision = new Collision { collider = Find(Arg(words, 3)).GetComponent<Collider>() };
		if (collision.collider == null)
			throw new CommandException(words[3] + " has no collider");
		// A POINT needs a NORMAL, which Arg checks; without a POINT the collision carries no
		// contacts. "collide Car enter Wall 0,0,5 0,0,-1" gives one contact at (0,0,5) with normal
		// (0,0,-1).
		if (words.Length > 4)
			collision.contacts = new ContactPoint[] { new ContactPoint { point = Vector(words[4]), normal = Vector(Arg(words, 5)) } };
		if (words.Length > 6)
			collision.relativeVelocity = Vector(words[6]);
		go.SendMessage("OnCollision" + char.ToUpper(phase[0]) + phase.Substring(1), collision, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Only press and release change this. drag reads it to decide whether the finger stays on
	/// screen after its frame.
	/// </summary>
	bool fingerDown;

	/// <summary>
	/// The user's touch on an NGUI widget, delivered as NGUI does: a press is OnPress(true) with a
	/// finger down, a release OnPress(false), a click both and then OnClick, a drag OnDrag(delta)
	/// with the finger moving by delta for one frame; check clicks a checkbox whose state differs,
	/// slide moves a slider, type sets a label's text (what NGUI's input field does). One frame runs.
	/// </summary>
	void Widget(string[] words)
	{
		GameObject go = Find(Arg(words, 1));
		string rest = string.Join(" ", words.Skip(2));
		// Every simulated finger sits at the centre of the screen, e.g. (512, 384) on a 1024×768
		// screen, and starts in the Began phase.
		Touch finger = new Touch { position = new Vector2(Screen.width / 2, Screen.height / 2), phase = TouchPhase.Began };
		switch (words[0])
		{
			case "click":
				// click sends only these three messages and leaves Input's touches and fingerDown
				// as they were.
				go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				break;
			case "press":
				fingerDown = true;
				Input.SetTouches(finger);
				go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				break;
			case "release":
				fingerDown = false;
				Input.SetTouches();
				go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				break;
			case "drag":
				// drag needs DX and DY. The moved finger lasts exactly one frame; afterwards it
				// stays as a still touch if a press holds it, or is removed. The early return
				// skips the frame at the end, so drag runs one frame, not two.
				Vector2 delta = new Vector2(Number(Arg(words, 2)), Number(Arg(words, 3)));
				finger.deltaPosition = delta;
				finger.phase = TouchPhase.Moved;
				Input.SetTouches(finger);
				go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
				UnityHost.RunFrames(1);
				finger.deltaPosition = Vector2.zero;
				finger.phase = TouchPhase.Stationary;
				if (fingerDown)
					Input.SetTouches(finger);
				else
					Input.SetTouches();
				return;
			case "check":
				UICheckbox checkbox = go.GetComponent<UICheckbox>();
				if (checkbox == null)
					throw new CommandException(go.name + " is not a checkbox");
				// Any word other than "on" means unchecked. OnClick is sent only when the current
				// state differs, so "check X on" on a checked box just runs the frame.
				if (checkbox.isChecked != (Arg(words, 2) == "on"))
					go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				break;
			case "slide":
				UISlider slider = go.GetComponent<UISlider>();
				if (slider == null)
					throw new CommandException(go.name + " is not a slider");
				// The slider's value is set directly and no message is sent to it.
				slider.sliderValue = Number(Arg(words, 2));
				break;
			case "type":
				UILabel label = go.GetComponent<UILabel>();
				if (label == null)
					throw new CommandException(go.name + " is not a label");
				// The text is the remaining words joined by single spaces.
				label.text = rest;
				break;
		}
		UnityHost.RunFrames(1);
	}

	void Show(string name)
	{
		// A named object prints its own subtree with positions. Without a name, each root object
		// that is itself active prints without positions, followed by the GUI, ads, sound and
		// texture summaries.
		IEnumerable<GameObject> roots = name != null
			? new GameObject[] { Find(name) }
			: UnityHost.SceneObjects().Where(g => g.transform.parent == null && g.activeSelf);
		foreach (GameObject go in roots)
			ShowTree(go, 0, name != null);
		if (name != null)
			return;
		if (GUI.drawn.Count > 0)
		{
			output.WriteLine("gui:");
			// Boxes and labels with empty text are left out, and each item is indented two spaces
			// plus two per depth level.
			foreach (GuiItem item in GUI.drawn.Where(i => i.text.Length > 0 || i.kind != "box" && i.kind != "label"))
				output.WriteLine(new string(' ', 2 + item.depth * 2) + item);
		}
		GoogleMobileAds.Api.BannerView banner = GoogleMobileAdsUnity.bannerView;
		// The line appears when a banner exists or the last answer is non-empty. The banner's
		// state is checked in this order: none, destroyed, shown, hidden.
		if (banner != null || GoogleMobileAdsUnity.logValue != string.Empty)
			output.WriteLine("ads: banner " + (banner == null ? "none" : banner.destroyed ? "destroyed" : banner.shown ? "shown" : "hidden")
				+ "; last answer: " + GoogleMobileAdsUnity.logValue);
		// These lines appear only when the volume is not 1, audio is paused, or the texture limit
		// is not 0.
		if (AudioListener.volume != 1f || AudioListener.pause)
			output.WriteLine("sounds: volume " + AudioListener.volume.ToString(CultureInfo.InvariantCulture) + (AudioListener.pause ? ", paused" : ""));
		if (QualitySettings.masterTextureLimit != 0)
			output.WriteLine("textures: masterTextureLimit " + QualitySettings.masterTextureLimit);
	}

	void ShowTree(GameObject go, int depth, bool poses)
	{
		// Components that Describe maps to null drop out, and an object with nothing to show
		// prints only its name.
		List<string> seen = go.GetComponents<Component>().Select(Describe).Where(s => s != null).ToList();
		if (poses)
			seen.Insert(0, "at " + go.transform.position + " turned " + go.transform.localEulerAngles);
		output.WriteLine(new string(' ', depth * 2) + go.name + (seen.Count > 0 ? "  [" + string.Join("; ", seen) + "]" : ""));
		// Only children that are themselves active are visited, and each level indents two more
		// spaces.
		foreach (Transform child in go.transform)
			if (child.gameObject.activeSelf)
				ShowTree(child.gameObject, depth + 1, poses);
	}

	/// <summary>What a player would see of a component, or null for nothing to see.</summary>
	static string Describe(Component c)
	{
		// The first matching type wins, so the order of checks matters. A playing AudioSource
		// reports its clip before its one-shot count, and a disabled camera, text or texture shows
		// nothing.
		if (c is GUITexture)
		{
			GUITexture t = (GUITexture)c;
			return t.enabled ? "texture " + (t.texture != null ? t.texture.name : "none") : null;
		}
		if (c is GUIText)
			return ((GUIText)c).enabled ? "text \"" + ((GUIText)c).text + "\"" : null;
		if (c is Renderer && ((Renderer)c).enabled && ((Renderer)c).sharedMaterial != null)
		{
			Material m = ((Renderer)c).sharedMaterial;
			return "material " + m.name + (m.textures.ContainsKey("_MainTex") ? " texture " + m.textures["_MainTex"].name : "")
				+ (m.colors.ContainsKey("_SpecColor") ? " reflecting " + m.colors["_SpecColor"] : "");
		}
		if (c is MeshFilter && ((MeshFilter)c).mesh != null)
			return "mesh " + ((MeshFilter)c).mesh.name;
		if (c is AudioSource && ((AudioSource)c).isPlaying)
		{
			AudioSource a = (AudioSource)c;
			return "playing " + (a.clip != null ? a.clip.name : "") + (a.volume != 1f ? " at volume " + a.volume.ToString(CultureInfo.InvariantCulture) : "") + (a.mute ? " (muted)" : "");
		}
		if (c is AudioSource && ((AudioSource)c).oneShots > 0)
			return "played " + ((AudioSource)c).oneShots + " times";
		if (c is ParticleSystem)
			return "particles " + (((ParticleSystem)c).isPlaying ? "playing " : "stopped ") + ((ParticleSystem)c).startColor;
		if (c is ReplayController || c is ReplayController_)
			return ReplayLevel.Describe(c);
		// Newlines in label text are escaped so each object stays on one output line.
		if (c is UILabel)
			return "label \"" + ((UILabel)c).text.Replace("\n", "\\n") + "\"";
		// A sprite's colour is printed only when it is not white.
		if (c is UISprite)
			return "sprite " + ((UISprite)c).spriteName + (((UISprite)c).color != Color.white ? " " + ((UISprite)c).color : "");
		if (c is UICheckbox)
			return (((UICheckbox)c).isChecked ? "checked" : "unchecked") + (((UICheckbox)c).enabled ? "" : " (disabled)");
		if (c is UISlider)
			return "slider " + ((UISlider)c).sliderValue.ToString("0.00", CultureInfo.InvariantCulture);
		if (c is Camera && ((Camera)c).enabled)
			return "camera at " + c.transform.position + ", turned " + c.transform.eulerAngles;
		if (c is WellFired.USSequencer)
			return ((WellFired.USSequencer)c).IsPlaying ? "sequence playing" : "sequence stopped";
		return null;
	}
}

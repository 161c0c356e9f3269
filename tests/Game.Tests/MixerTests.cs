/*
 * Drives the Mixer level frame by frame through the test host. Two cars are moved by hand while
 * recording, and their motion plays back onto the PlaybackCarA, PlaybackCarB and PlaybackTrailer
 * copies. Sessions and keyframes are saved, loaded and edited by pressing GUI controls by their
 * text. Start fills the shared fields; the constructor runs it so each test begins in a fresh
 * level, and a test runs it again to simulate a new run that must read back what was saved. Record
 * comes first in every test that plays, saves or keys a clip.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The motion mixer, through the "Mixer" level as the start builds it.</summary>
public class MixerTests : GameTest
{
	OMS_Mixer mixer;
	GameObject carA, carB, copyA, copyB, copyTrailer;

	public MixerTests()
	{
		Start();
	}

	/// <summary>Opens the level and waits out the half second in which F12 counts for nothing.</summary>
	void Start()
	{
		Restart("Mixer");
		UnityHost.RunFrames(26);
		mixer = Find<OMS_Mixer>();
		// The cars are whatever the mixer lists at parent indexes 0 and 1, not objects found by
		// name.
		carA = mixer.GetParentScript(0).gameObject;
		carB = mixer.GetParentScript(1).gameObject;
		copyA = GameObject.Find("PlaybackCarA");
		copyB = GameObject.Find("PlaybackCarB");
		copyTrailer = GameObject.Find("PlaybackTrailer");
	}

	/// <summary>
	/// The press is checked between two frames. The first frame lets the GUI take it, and
	/// GUI.unused must then be null or the assertion fails with its value. The second frame lets
	/// the result of the click be drawn. ordinal picks among controls that share the same text, as
	/// with the two "Save*" buttons.
	/// </summary>
	static void Press(string text, int ordinal = 1)
	{
		GUI.Press(text, ordinal);
		UnityHost.RunFrames(1);
		Assert.True(GUI.unused == null, GUI.unused);
		UnityHost.RunFrames(1);
	}

	static void Key(KeyCode key)
	{
		Input.QueueKey(key);
		UnityHost.RunFrames(1);
	}

	static bool Drawn(string text) { return GUI.drawn.Any(i => i.text == text); }

	static string Session { get { return Path.Combine(Application.dataPath, "OMS_Session"); } }

	/// <summary>
	/// Single throws unless exactly one file matches. The trailing dot keeps "Mixer.Session1." from
	/// also matching a "Mixer.Session10." file.
	/// </summary>
	static string SessionFile(int id) { return Directory.GetFiles(Session).Select(Path.GetFileName).Single(f => f.StartsWith("Mixer.Session" + id + ".")); }

	/// <summary>F12, then 30 frames with car A at z = 0..29 and car B at x = 0..29 (its trailer following), then F12: 31 records.</summary>
	void Record()
	{
		Key(KeyCode.F12);
		for (int i = 0; i < 30; i++)
		{
			carA.transform.position = new Vector3(0, 0, i);
			carB.transform.position = new Vector3(i, 0, 0);
			UnityHost.RunFrames(1);
		}
		Key(KeyCode.F12);
		UnityHost.RunFrames(25);
	}

	/// <summary>
	/// The trailer is expected 5 behind car B on z, so at index 7 the copies stand at (0,0,7),
	/// (7,0,0) and (7,0,-5).
	/// </summary>
	void AssertPosesAt(int index)
	{
		Assert.Equal(new Vector3(0, 0, index), copyA.transform.position);
		Assert.Equal(new Vector3(index, 0, 0), copyB.transform.position);
		Assert.Equal(new Vector3(index, 0, -5), copyTrailer.transform.position);
	}

	void SaveAs(string name)
	{
		// The button text carries an asterisk in some states, so whichever of the two labels is
		// drawn gets pressed.
		Press(Drawn("Save As...*") ? "Save As...*" : "Save As...");
		// With null nothing is typed and the dialog's own default name is kept; the save test
		// expects Mixer.Session1 followed by a timestamp.
		if (name != null)
			GUI.Type(name);
		Press("Save");
	}

	void Load(string name)
	{
		Press("Load...");
		Press(name);
		Press("Open");
	}

	[Fact]
	public void EveryObjectIsRecordedOnTheMixerTimeLineAndPlaysBackTogether()
	{
		Record();
		Assert.Equal(31, mixer.GetDataCount());
		Assert.All(UnityEngine.Object.FindObjectsOfType(typeof(OMS_Recorder)), r => Assert.Equal(31, ((OMS_Recorder)r).GetDataCount()));
		// Slider 1 sets the playback index, and "+" then steps it one record on.
		GUI.Slide(1, 7);
		UnityHost.RunFrames(1);
		AssertPosesAt(7);
		Press("+");
		AssertPosesAt(8);

		GUI.Slide(2, 3);
		Key(KeyCode.F12);
		UnityHost.RunFrames(2);
		// With slider 2 at 3, the playback started by F12 has moved from index 8 to 14 by this
		// point.
		Assert.Equal(14, mixer.GetPlaybackIndex());
		AssertPosesAt(14);

		UnityHost.RunFrames(10);
		Camera camera = Camera.main;
		Vector3 home = camera.transform.position;
		Press("Camera Select");
		// Only x and z are compared, so the camera's height over its target is left out. The third
		// press returns it to its exact starting position.
		Assert.Equal(new Vector3(0, 0, 19), new Vector3(camera.transform.position.x, 0, camera.transform.position.z));
		Press("Camera Select");
		Assert.Equal(new Vector3(29, 0, -10), new Vector3(camera.transform.position.x, 0, camera.transform.position.z));
		Press("Camera Select");
		Assert.Equal(home, camera.transform.position);
		Assert.Empty(UnityHost.errors);
	}

	[Fact]
	public void SessionSavedAsLoadsEveryObjectBackAndAnotherFileGivesTheErrorBox()
	{
		Record();
		SaveAs(null);
		string name = SessionFile(1);
		Assert.Matches(@"^Mixer\.Session1\.\d{4}-\d\d-\d\d \d\d\.\d\d\.\d\d\.txt$", name);
		// The session file starts with the record count, 31.
		Assert.Equal(new string[] { "31", "0.02,0" }, File.ReadAllLines(Path.Combine(Session, name)).Take(2));
		// Three object files, numbered 1 to 3, are written beside the session in OMS_Data.
		Assert.Equal(new string[] { "Mixer.Session1.1.txt", "Mixer.Session1.2.txt", "Mixer.Session1.3.txt" },
			Directory.GetFiles(Path.Combine(Application.dataPath, "OMS_Data")).Select(Path.GetFileName).OrderBy(f => f));

		// A fresh level, so the poses checked below can only come from the loaded file.
		Start();
		Press("Load...");
		// A depth above zero keeps only the labels inside the load dialog, which lists the session
		// folder and the one file in it.
		Assert.Equal(new string[] { "Path:", Session + "/", name, "Filename:" }, GUI.drawn.Where(i => i.depth > 0 && i.kind == "label").Select(i => i.text));
		Press(name);
		Press("Open");
		GUI.Slide(1, 12);
		UnityHost.RunFrames(1);
		AssertPosesAt(12);

		File.WriteAllText(Path.Combine(Session, "notes.txt"), "not a session\n");
		Load("notes.txt");
		Assert.True(Drawn("Object Motion Studio Mixer Error: Unable to use data in file (ERR1)"));
		// A failed load leaves both the mixer and car A with no records.
		Assert.Equal(0, mixer.GetDataCount());
		Assert.Equal(0, mixer.GetParentScript(0).GetDataCount());
	}

	[Fact]
	public void KeyframesAreAddedAutoFilledSteppedRemovedAndLoadedBackFromTheSession()
	{
		Record();
		GUI.Slide(1, 5);
		Press("Add Keyframe");
		GUI.Slide(1, 20);
		Press("Add Keyframe");
		Press("Auto Keyframe");
		for (int i = 0; i < 4; i++)
			Press("+", 2);
		Press("OK");
		UnityHost.RunFrames(3);
		Assert.True(Drawn("4 keyframes were added"));
		Press("OK");
		// A value of 1 marks an active keyframe at that record.
		Assert.Equal(new int[] { 5, 10, 15, 20 }, Enumerable.Range(0, 31).Where(i => mixer.GetDataKeyframe(i) == 1));

		Key(KeyCode.Tab);
		UnityHost.RunFrames(2);
		// Tab moves the playback index to a keyframe, here 10, so Remove Keyframe drops that one
		// along with its blue arrow marker.
		Assert.Equal(10, mixer.GetPlaybackIndex());
		Press("Remove Keyframe");
		Assert.Null(GameObject.Find("OMS_Keyframes/OMS_BlueArrow10"));
		// The second "Save*" button is the animation save, which only shows a notice here. The
		// first one then saves the session.
		Press("Save*", 2);
		Assert.True(Drawn("Animations are not saved outside of the Unity Editor"));
		Press("OK");
		Press("Save*");

		Start();
		Load(SessionFile(1));
		// Keyframes read from a session show as -1 until "Load keyframes from file" makes them
		// active.
		Assert.Equal(new int[] { 5, 15, 20 }, Enumerable.Range(0, 31).Where(i => mixer.GetDataKeyframe(i) == -1));
		Press("Load keyframes from file");
		UnityHost.RunFrames(3);
		Assert.True(Drawn("3 keyframes were added"));
		Press("OK");
		Assert.Equal(new int[] { 5, 15, 20 }, Enumerable.Range(0, 31).Where(i => mixer.GetDataKeyframe(i) == 1));

		// New asks first about the unsaved clip, wherever the time line stands.
		Press("New");
		Press("Don't Save");
		Assert.Equal(0, mixer.GetDataKeyframe(5));
	}

	[Fact]
	public void ASaveFromTheUnsavedPromptResetsOnceAndALaterSaveKeepsTheKeyframes()
	{
		Record();
		Press("Add Keyframe");
		Press("New");
		Press("Save");
		Press("OK");
		// Saving from the New prompt is followed by the reset, so the keyframe at 0 is gone. The
		// later animation save leaves the keyframe at 10 in place.
		Assert.Equal(0, mixer.GetDataKeyframe(0));
		GUI.Slide(1, 10);
		UnityHost.RunFrames(1);
		Press("Add Keyframe");
		Press("Save*", 2);
		Assert.Equal(1, mixer.GetDataKeyframe(10));
	}

	[Fact]
	public void SessionsCountUpAndASaveAfterALoadRewritesThatSessionOnly()
	{
		Record();
		Press("Save*");
		Press("< Exit Play Mode");
		Record();
		Press("Save*");
		// sessionID.txt holds the last session number handed out.
		Assert.Equal("2", File.ReadAllLines(Path.Combine(Session, "sessionID.txt"))[0]);
		string second = SessionFile(2);
		string firstObject = Path.Combine(Application.dataPath, "OMS_Data", "Mixer.Session1.1.txt");
		// Session 1's first object file is cut down to a count of 1 and one record.
		File.WriteAllText(firstObject, "1\n7,7,7,0,0,0,1,0.02,0\n");

		// Session 1's object file, cut to one record here, must outlive a save of session 2 loaded in a new run.
		Start();
		// Session 2 is loaded directly, without the dialog, so car A's 31 records can only come
		// from session 2's own files.
		Find<OMS_MixerIO>().LoadAndPlayFile(Session, second, false, string.Empty);
		Assert.Equal(31, mixer.GetParentScript(0).GetDataCount());
		Press("Add Keyframe");
		Press("Save*");
		Assert.Equal("1", File.ReadAllLines(firstObject)[0]);
		// The keyframe added after the load shows in the session's second line, which read
		// "0.02,0" when the session was saved without one.
		Assert.Equal("0.02,1", File.ReadAllLines(Path.Combine(Session, second))[1]);
	}

	[Fact]
	public void UnsavedDataIsAskedAboutBeforeItIsLost()
	{
		Record();
		Press("< Exit Play Mode");
		Assert.True(Drawn("You have unsaved data. Continue without saving?"));
		Press("No");
		Press("Load...");
		Press("Cancel");
		// Cancel on the unsaved prompt drops the load. Save instead writes the data and then opens
		// the dialog.
		Assert.False(Drawn("Load File"));
		Press("Load...");
		Press("Save");
		Assert.True(Drawn("Load File"));
		Assert.Equal(3, Directory.GetFiles(Path.Combine(Application.dataPath, "OMS_Data")).Length);
	}

	[Fact]
	public void RecordOnStartLoopingAndAutoSaveFollowTheMixer()
	{
		Environment.SetEnvironmentVariable("MIXER_SETTINGS", "recordOnStart loopPlayback autoSave");
		// The variable is cleared in finally, so the settings reach only this Start and no later
		// test.
		try { Start(); }
		finally { Environment.SetEnvironmentVariable("MIXER_SETTINGS", null); }
		Key(KeyCode.F12);
		// recordOnStart has kept recording since the level opened, so the first F12 stops it with
		// 27 records.
		Assert.Equal(27, mixer.GetDataCount());
		// autoSave has written on stop, and the session folder now holds two files.
		Assert.Equal(2, Directory.GetFiles(Session).Length);
		UnityHost.RunFrames(25);
		Key(KeyCode.F12);
		UnityHost.RunFrames(30);
		// Thirty frames of playback over 27 records land on index 3 because playback wraps. Car
		// B's recorder follows the mixer's index.
		Assert.Equal(3, mixer.GetPlaybackIndex());
		Assert.Equal(3, mixer.GetParentScript(1).GetPlaybackIndex());
	}
}

/*
 * Drives the Recorder level through its on-screen GUI and public getters. Each test records,
 * saves, loads or plays motion samples, then checks positions, keyframes, status codes and drawn
 * texts. Every helper runs one frame after acting, so each step reaches the level before the next
 * assertion. Recordings written here are a count line followed by one line of nine comma-separated
 * values per record; the tests read the first three as position and the last as a keyframe flag.
 * Rewire rebuilds the level with changed references, after which the recorder field no longer
 * points at the live component.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The motion recorder toolkit, through the "Recorder" level as the start builds it.</summary>
public class RecorderTests : GameTest
{
	/// <summary>
	/// Taken after the startup frames of this run; it stays bound to this component even after
	/// Rewire starts a new one.
	/// </summary>
	readonly OMS_Recorder recorder;
	/// <summary>
	/// Not readonly, because the rewire tests rebuild the level and must look the car up again.
	/// </summary>
	GameObject car, playback;

	/// <summary>
	/// The base constructor has already started Boot, so Restart replaces that run, and the finds
	/// below come after the startup frames so they return objects of the Recorder level.
	/// </summary>
	public RecorderTests()
	{
		Restart("Recorder");
		// The recorder ignores F12 and its record button in the first half second.
		UnityHost.RunFrames(26);
		recorder = Find<OMS_Recorder>();
		car = GameObject.Find("Car");
		playback = GameObject.Find("PlaybackCar");
	}

	/// <summary>Presses a drawn button, toggle or label by its text, as `gui TEXT [#N]` does.</summary>
	static void Press(string text, int ordinal = 1)
	{
		GUI.Press(text, ordinal);
		// One frame lets the press take effect; a non-null GUI.unused fails the test with its own
		// text as the message.
		UnityHost.RunFrames(1);
		Assert.True(GUI.unused == null, GUI.unused);
	}

	static void Slide(int slider, float value)
	{
		// Sliders are addressed by their order on screen: the tests use 1 for the playback
		// position, 2 for speed and ghost spacing, and 4 for how many nodes are highlighted.
		GUI.Slide(slider, value);
		UnityHost.RunFrames(1);
		Assert.True(GUI.unused == null, GUI.unused);
	}

	/// <summary>
	/// Exact match on an item's text, so a counter or percentage must be given in full, such as
	/// "4/30".
	/// </summary>
	static bool Drawn(string text) { return GUI.drawn.Any(i => i.text == text); }

	/// <summary>Records 31 samples, the car at z = 0 to 29 with the front left wheel turned 10 degrees a frame, then stops.</summary>
	void Record()
	{
		Press("Start Rec (F12)");
		for (int i = 0; i < 30; i++)
		{
			car.transform.position = new Vector3(0, 0, i);
			car.transform.Find("WheelFL").localRotation = Quaternion.Euler(i * 10, 0, 0);
			UnityHost.RunFrames(1);
		}
		Press("Stop Rec (F12)");
	}

	static string[] WriteRecording(string path, params string[] records)
	{
		// With three records the file is "3" followed by the three lines; a count larger than the
		// records present is reported as a null record by the URL load, as the last test shows.
		File.WriteAllLines(path, new string[] { records.Length.ToString() }.Concat(records));
		return records;
	}

	[Fact]
	public void RecordingPlaysBackThePosesAndWheels()
	{
		Record();
		// The copy stays at the origin until Playback is pressed.
		Assert.Equal(31, recorder.GetDataCount());
		Assert.Equal(new Vector3(0, 0, 0), playback.transform.position);
		Press("Playback");
		// Four frames advance four samples, so the copy sits where the car was at i = 4: z = 4 and
		// the wheel at 4 × 10 = 40 degrees.
		UnityHost.RunFrames(4);
		Assert.Equal(new Vector3(0, 0, 4), playback.transform.position);
		Assert.Equal(Quaternion.Euler(40, 0, 0), playback.transform.Find("WheelFL").localRotation);

		Press("Pause playback");
		// After the pause and the second "-" on screen, the object must still show sample 4; the
		// counter's 30 is the last index of the 31 samples.
		Press("-", 2);
		UnityHost.RunFrames(1);
		Assert.Equal(new Vector3(0, 0, 4), playback.transform.position);
		Assert.True(Drawn("4/30"));
		Assert.Empty(UnityHost.errors);
	}

	[Fact]
	public void SavedFileLoadsBackAsTheSamePosesWithWheelsAtRest()
	{
		Record();
		Press("Save*");
		// Save* writes exactly one file into OMS_Data, named after the level with a timestamp, and
		// Single also checks that count.
		string file = Directory.GetFiles(Path.Combine(Application.dataPath, "OMS_Data")).Single();
		Assert.Matches(@"/Recorder \d{4}-\d\d-\d\d \d\d\.\d\d\.\d\d\.txt$", file);
		string[] lines = File.ReadAllLines(file);
		Assert.Equal("31", lines[0]);
		Assert.StartsWith("0,0,5,0,0,0,1,", lines[6]);
		Assert.Equal(9, lines[6].Split(',').Length);

		// Moving the live car after saving must not change what loads back from the file.
		car.transform.position = new Vector3(5, 5, 5);
		Press("Load...");
		UnityHost.RunFrames(1);
		Press(Path.GetFileName(file));
		Press("Open");
		Assert.Equal(31, recorder.GetDataCount());
		Assert.Equal(2, recorder.GetStatus());
		Assert.Equal(new Vector3(0, 0, 7), recorder.GetDataPosition(7));

		// The wheel is turned first, so the check below shows that playback of a loaded file sets
		// it back to identity.
		playback.transform.Find("WheelFL").localRotation = Quaternion.Euler(90, 0, 0);
		Press("Playback");
		UnityHost.RunFrames(3);
		Assert.Equal(new Vector3(0, 0, 3), playback.transform.position);
		Assert.Equal(Quaternion.identity, playback.transform.Find("WheelFL").localRotation);
		Assert.Empty(UnityHost.errors);
	}

	[Fact]
	public void UrlLoadReadsEveryRecordAndReportsAnUnreadableAddress()
	{
		string file = Path.Combine(dataFolder, "three.txt");
		WriteRecording(file, "0,0,1,0,0,0,1,0.02,0", "0,0,2,0,0,0,1,0.04,0", "0,0,3,0,0,0,1,0.06,0");
		Press("Open...");
		GUI.Type("file://" + file);
		Press("OK");
		UnityHost.RunFrames(1);
		Assert.True(Drawn("0.00%"));
		UnityHost.RunFrames(1);
		Assert.Equal(3, recorder.GetDataCount());
		Assert.Equal(new Vector3(0, 0, 3), recorder.GetDataPosition(2));
		Assert.Equal(2, recorder.GetStatus());

		Press("Open...");
		// An unreadable address ends with the error text drawn and status 0.
		GUI.Type("file:///no/such/recording.txt");
		Press("OK");
		UnityHost.RunFrames(2);
		Assert.True(Drawn("Object Motion Studio Website Error: Couldn't open file /no/such/recording.txt"));
		Assert.Equal(0, recorder.GetStatus());
	}

	[Fact]
	public void TestPanelFollowsTheStatusLoadsItsFileAndNamesAMissingPart()
	{
		// Each press plus a frame moves the status text to its next state; 40 frames of playback
		// run past the last of the 31 samples.
		Assert.True(Drawn("Status: Waiting"));
		Press("Start Rec (F12)");
		UnityHost.RunFrames(25);
		Assert.True(Drawn("Status: Recording"));
		Press("Stop Rec (F12)");
		UnityHost.RunFrames(1);
		Assert.True(Drawn("Status: Play Mode, Waiting"));
		Press("Playback");
		UnityHost.RunFrames(1);
		Assert.True(Drawn("Status: Play Mode, Playing"));
		Press("Pause playback");
		UnityHost.RunFrames(1);
		Assert.True(Drawn("Status: Play Mode, Paused"));
		Press("Playback");
		UnityHost.RunFrames(40);
		Assert.True(Drawn("Status: Play Mode, Ended"));

		// The panel's Load file button is expected to read the two-record file written into this
		// folder.
		string folder = Path.GetFullPath("G:/temp/oms_data");
		Directory.CreateDirectory(folder);
		try
		{
			WriteRecording(Path.Combine(folder, "SampleScene 2013-01-30 20.36.58.txt"), "0,0,1,0,0,0,1,0.02,0", "0,0,2,0,0,0,1,0.04,0");
			Press("Load file");
			Assert.Equal(2, recorder.GetDataCount());
		}
		finally
		{
			Directory.Delete(Path.GetFullPath("G:"), true);
		}

		// With OMS_DiskIO disabled, the same button draws a message naming it instead of loading.
		Find<OMS_DiskIO>().enabled = false;
		Press("Load file");
		UnityHost.RunFrames(1);
		Assert.True(Drawn("OMS_DiskIO not enabled"));
	}

	[Fact]
	public void KeyframesAreAddedAutoFilledSteppedRemovedAndNotSavedOutsideTheEditor()
	{
		Record();
		// Keyframes go at samples 5 and 20; each adds a blue arrow named with its index under
		// OMS_Keyframes.
		Slide(1, 5);
		Press("Add Keyframe");
		Slide(1, 20);
		Press("Add Keyframe");
		Assert.Equal(1, recorder.GetDataKeyframe(20));
		Assert.NotNull(GameObject.Find("OMS_Keyframes/OMS_BlueArrow5"));

		Press("Auto Keyframe");
		// Four presses of "+" set the spacing to 5, and the prompt estimates the 15 samples
		// between 5 and 20 as 3 keyframes.
		for (int i = 0; i < 4; i++)
			Press("+");
		UnityHost.RunFrames(1);
		Assert.True(Drawn("Approx. 3 keyframes will be generated, one for every 5 datapoints"));
		Press("OK");
		UnityHost.RunFrames(5);
		Assert.True(Drawn("4 keyframes were added"));
		// Afterwards exactly samples 5, 10, 15 and 20 are keyframes.
		Assert.Equal(new int[] { 5, 10, 15, 20 }, Enumerable.Range(0, 31).Where(i => recorder.GetDataKeyframe(i) == 1));

		// Tab moves playback to index 10, where Remove Keyframe clears the flag and deletes that
		// arrow.
		Input.QueueKey(KeyCode.Tab);
		UnityHost.RunFrames(3);
		Assert.Equal(10, recorder.GetPlaybackIndex());
		Press("Remove Keyframe");
		UnityHost.RunFrames(1);
		Assert.Equal(0, recorder.GetDataKeyframe(10));
		Assert.Null(GameObject.Find("OMS_Keyframes/OMS_BlueArrow10"));

		Press("Save*");
		UnityHost.RunFrames(1);
		Press("Save");
		UnityHost.RunFrames(1);
		Assert.True(Drawn("Animations are not saved outside of the Unity Editor"));
	}

	[Fact]
	public void NodeViewPlacesHighlightsAndRemovesNodesAndHidesTheGhosts()
	{
		Record();
		Press("+ Ghost(0)");
		Slide(1, 10);
		// Show builds one node per sample under OMS_Nodes and puts the rotation indicator at
		// sample 10.
		Press("Show");
		Assert.Equal(31, GameObject.Find("OMS_Nodes").transform.childCount);
		Assert.Equal(new Vector3(0, 0, 10), GameObject.Find("OMS_RotationIndicator(Clone)").transform.position);

		UnityHost.RunFrames(1);
		// Slider 4 at 3 highlights the five nodes 8 to 12 around sample 10, found by their
		// material name.
		Slide(4, 3);
		string[] selected = Enumerable.Range(0, 31).Where(i => GameObject.Find("OMS_Node" + i).renderer.sharedMaterial.name == "OMS_NodeSelected").Select(i => i.ToString()).ToArray();
		Assert.Equal(new string[] { "8", "9", "10", "11", "12" }, selected);

		// Hide Playback Object also hides the ghost; Hide removes the nodes and shows it again.
		Press("Hide Playback Object");
		Assert.False(GameObject.Find("Ghost1").renderer.enabled);
		Press("Hide");
		UnityHost.RunFrames(1);
		Assert.Null(GameObject.Find("OMS_Nodes"));
		Assert.True(GameObject.Find("Ghost1").renderer.enabled);
	}

	[Fact]
	public void SpeedStepsAndGhostsTrailAtTheirInterval()
	{
		Record();
		// Speed 3 advances three samples a frame: two frames give index 6, and pausing leaves it
		// at 9.
		Slide(2, 3);
		Press("Playback");
		UnityHost.RunFrames(2);
		Assert.Equal(6, recorder.GetPlaybackIndex());

		Press("Pause playback");
		Assert.Equal(9, recorder.GetPlaybackIndex());
		// At -2 the steps slow, and six frames move the index only from 9 to 11.
		Slide(2, -2);
		Press("Playback");
		UnityHost.RunFrames(6);
		Assert.Equal(11, recorder.GetPlaybackIndex());

		Press("Pause playback");
		Press("+ Ghost(0)");
		Press("+ Ghost(1)");
		// With slider 2 at 3 and the position at 20, the ghosts trail at 17 and 14, three samples
		// apart; "-" then removes the last ghost.
		Slide(2, 3);
		Slide(1, 20);
		Assert.Equal(new Vector3(0, 0, 17), GameObject.Find("Ghost1").transform.position);
		Assert.Equal(new Vector3(0, 0, 14), GameObject.Find("Ghost2").transform.position);
		Press("-");
		UnityHost.RunFrames(1);
		Assert.Null(GameObject.Find("Ghost2"));
	}

	[Fact]
	public void LoadedKeyframesAndBadFilesFollowTheFileFormat()
	{
		string folder = Path.Combine(Application.dataPath, "OMS_Data");
		Directory.CreateDirectory(folder);
		// Flags 1,0,1 sit in the last field; junk.txt holds no recording, and short.txt has a
		// record of eight fields.
		WriteRecording(Path.Combine(folder, "keys.txt"), "0,0,1,0,0,0,1,0.02,1", "0,0,2,0,0,0,1,0.04,0", "0,0,3,0,0,0,1,0.06,1");
		File.WriteAllText(Path.Combine(folder, "junk.txt"), "hello\n");
		WriteRecording(Path.Combine(folder, "short.txt"), "0,0,1,0,0,0,1,0.02");

		Press("Load...");
		GUI.Type("keys.txt");
		Press("Open");
		// Opening alone marks the flagged samples -1; only Load keyframes from file turns them
		// into keyframes.
		Assert.Equal(new int[] { -1, 0, -1 }, Enumerable.Range(0, 3).Select(recorder.GetDataKeyframe));
		Press("Load keyframes from file");
		UnityHost.RunFrames(4);
		Assert.True(Drawn("2 keyframes were added"));
		Assert.Equal(new int[] { 1, 0, 1 }, Enumerable.Range(0, 3).Select(recorder.GetDataKeyframe));

		// Each bad file draws its own file error and leaves status 0.
		foreach (string[] bad in new string[][] { new string[] { "junk.txt", "Unable to use data in file (ERR1)" }, new string[] { "short.txt", "Record 0: Missing data in record" } })
		{
			Press("Load...");
			GUI.Type(bad[0]);
			Press("Open");
			UnityHost.RunFrames(1);
			Assert.True(Drawn("Object Motion Studio File Error: " + bad[1]), bad[1]);
			Assert.Equal(0, recorder.GetStatus());
		}
	}

	[Fact]
	public void UnsavedDataIsPromptedForBeforeItIsLost()
	{
		// With autoSave on, stopping writes a file, so leaving play mode drops the data without a
		// prompt.
		recorder.autoSave = true;
		Record();
		Assert.Single(Directory.GetFiles(Path.Combine(Application.dataPath, "OMS_Data")));
		Press("< Exit Play Mode");
		Assert.Equal(0, recorder.GetDataCount());

		recorder.autoSave = false;
		UnityHost.RunFrames(25);
		Record();
		// Without autoSave the exit asks first, and No keeps all 31 samples.
		Press("< Exit Play Mode");
		Assert.True(Drawn("You have unsaved data. Continue without saving?"));
		Press("No");
		Assert.Equal(31, recorder.GetDataCount());

		OMS_DiskIO diskIO = Find<OMS_DiskIO>();
		// Load... with unsaved data asks first: Cancel closes without the Load File dialog, and
		// Save saves and then opens it.
		Press("Load...");
		Press("Cancel");
		UnityHost.RunFrames(1);
		Assert.False(Drawn("Load File"));
		Assert.False(diskIO.IsDataSaved());
		Press("Load...");
		Press("Save");
		UnityHost.RunFrames(1);
		Assert.True(Drawn("Load File"));
		Assert.True(diskIO.IsDataSaved());
	}

	/// <summary>Opens the Recorder level again with its wiring changed before it wakes, as an inspector would hold it.</summary>
	OMS_Recorder Rewire(System.Action<OMS_Recorder> wire)
	{
		// Registered under the same name, so StartLevel runs RecorderLevel.Build and then the
		// callback on the OMS object before the components wake.
		UnityHost.RegisterNamedLevel("Recorder", () => { RecorderLevel.Build(); wire(GameObject.Find("OMS").GetComponent<OMS_Recorder>()); });
		UnityHost.StartLevel("Recorder");
		UnityHost.RunFrames(26);
		return Find<OMS_Recorder>();
	}

	[Fact]
	public void UnassignedPlaybackWheelsPlayOnTheRecordedWheels()
	{
		// With no playback wheels set, playback turns the recorded car's own wheel.
		Rewire(r => r.playbackObjectWFL = r.playbackObjectWFR = r.playbackObjectWRL = r.playbackObjectWRR = null);
		car = GameObject.Find("Car");
		Record();
		Press("Playback");
		UnityHost.RunFrames(4);
		Assert.Equal(Quaternion.Euler(40, 0, 0), car.transform.Find("WheelFL").localRotation);
		Assert.Empty(UnityHost.errors);
	}

	[Fact]
	public void AnObjectWithoutWheelsIsRecordedAndPlayedBack()
	{
		// With every wheel reference cleared, the body alone is still recorded and played back.
		Rewire(r => r.wheelFLToRecord = r.wheelFRToRecord = r.wheelRLToRecord = r.wheelRRToRecord = r.playbackObjectWFL = r.playbackObjectWFR = r.playbackObjectWRL = r.playbackObjectWRR = null);
		car = GameObject.Find("Car");
		Record();
		Assert.Equal(31, Find<OMS_Recorder>().GetDataCount());
		Press("Playback");
		UnityHost.RunFrames(4);
		Assert.Equal(new Vector3(0, 0, 4), GameObject.Find("PlaybackCar").transform.position);
		Assert.Empty(UnityHost.errors);
	}

	[Fact]
	public void LocalClipGivesTheObjectItsParentBack()
	{
		GameObject garage = null;
		// The car is parented under a new Garage and the animator set to local; previewing twice
		// must leave Garage as its parent.
		Rewire(r => { garage = new GameObject("Garage"); r.objectToRecord.transform.parent = garage.transform; r.GetComponent<OMS_RecAnimator>().localAnimation = true; });
		car = GameObject.Find("Garage/Car");
		Record();
		Slide(1, 5);
		Press("Add Keyframe");
		Slide(1, 20);
		Press("Add Keyframe");
		Press("Preview");
		Press("Preview");
		UnityHost.RunFrames(1);
		Assert.Same(garage.transform, car.transform.parent);
	}

	[Fact]
	public void StoredKeyframesOfAPauseAreAllLoaded()
	{
		string folder = Path.Combine(Application.dataPath, "OMS_Data");
		Directory.CreateDirectory(folder);
		// The first two records share a position and all three are flagged; every flag must load,
		// both of the pause included.
		WriteRecording(Path.Combine(folder, "pause.txt"), "0,0,1,0,0,0,1,0.02,1", "0,0,1,0,0,0,1,0.04,1", "0,0,3,0,0,0,1,0.06,1");
		Press("Load...");
		GUI.Type("pause.txt");
		Press("Open");
		Press("Load keyframes from file");
		UnityHost.RunFrames(4);
		Assert.True(Drawn("3 keyframes were added"));
		Assert.Equal(new int[] { 1, 1, 1 }, Enumerable.Range(0, 3).Select(recorder.GetDataKeyframe));
	}

	// Disk and website loading (OMS_DiskIO, OMS_Website)

	[Fact]
	public void RecordingsAreWrittenAndReadWithDotDecimalsInAnyCulture()
	{
		// The culture is switched to de-DE, which uses decimal commas, and restored in finally; a
		// saved record must still split into nine fields and read back the same time.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			Record();
			float time = recorder.GetDataTime(7);
			Press("Save*");
			string file = Directory.GetFiles(Path.Combine(Application.dataPath, "OMS_Data")).Single();
			Assert.Equal(9, File.ReadAllLines(file)[8].Split(',').Length);
			Press("Load...");
			GUI.Type(Path.GetFileName(file));
			Press("Open");
			Assert.Equal(time, recorder.GetDataTime(7));

			string url = Path.Combine(dataFolder, "dot.txt");
			WriteRecording(url, "0.5,0,1.25,0,0,0,1,0.02,0");
			// The website loader must also parse 0.5 and 1.25 with dots under that culture.
			Find<OMS_Website>().LoadAndPlayFile("file://" + url, false, null);
			UnityHost.RunFrames(2);
			Assert.Equal(new Vector3(0.5f, 0, 1.25f), recorder.GetDataPosition(0));
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void ALoadByCallReadsTheFileThoughAnEarlierErrorIsStillFlagged()
	{
		OMS_DiskIO diskIO = Find<OMS_DiskIO>();
		WriteRecording(Path.Combine(dataFolder, "two.txt"), "0,0,1,0,0,0,1,0.02,0", "0,0,2,0,0,0,1,0.04,0");
		// The first call names a missing file; the second must still load two records and reach
		// status 2.
		diskIO.LoadAndPlayFile(dataFolder, "none.txt", false, null);
		diskIO.LoadAndPlayFile(dataFolder, "two.txt", false, null);
		Assert.Equal(2, recorder.GetDataCount());
		Assert.Equal(2, recorder.GetStatus());
	}

	[Fact]
	public void UrlLoadPlaysAsAskedEachTimeAndReportsMissingRecords()
	{
		OMS_Website website = Find<OMS_Website>();
		string file = Path.Combine(dataFolder, "two.txt");
		WriteRecording(file, "0,0,1,0,0,0,1,0.02,0", "0,0,2,0,0,0,1,0.04,0");
		website.LoadAndPlayFile("file://" + file, true, null);
		UnityHost.RunFrames(3);
		website.LoadAndPlayFile("file://" + file, false, null);
		UnityHost.RunFrames(3);
		Assert.Equal(2, recorder.GetStatus());

		// The header claims three records but only two follow, so the load draws a null-record
		// error without logging a Unity error.
		File.WriteAllText(file, "3\n0,0,1,0,0,0,1,0.02,0\n0,0,2,0,0,0,1,0.04,0");
		website.LoadAndPlayFile("file://" + file, false, null);
		UnityHost.RunFrames(3);
		Assert.True(Drawn("Object Motion Studio Website Error: Record 3 is null"));
		Assert.Empty(UnityHost.errors);
	}
}

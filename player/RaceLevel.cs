/*
 * Builds one race scene from code; the same Build serves every race level and tells them apart
 * only through Application.loadedLevel, which picks the track, the circuit's name and whether the
 * music is shuffled. Build creates the RaceManager object first and keeps it in a static field,
 * because the Button and Slider helpers point every pause, statistics and volume control at it.
 * After that come the circuit, the loading screen, the audio and the HUD. Node, Label and Sprite
 * provide the parenting; Message, Label and Sprite come from MenuLevel.
 */
using System.Linq;
using UnityEngine;
using static MenuLevel;

/// <summary>
/// The race levels, one per track at the track's levelIndex (2 to 6), as each race scene held it:
/// RaceManager with RaceAudioManager and its clips, the car place holder, spawn and reverse spawn,
/// the circuit (waypoints, start point, checkpoints, road and wall colliders, start and finish
/// particles), the camera, the loading screen and the HUD under the UIRoot (timers, counters, the
/// wrong-direction sign, throttle slider, music title, pause panel and the race statistics).
/// </summary>
public static class RaceLevel
{
	/// <summary>
	/// Set by each Build before any Button or Slider call reads it, so it always holds the manager
	/// of the level built most recently.
	/// </summary>
	static GameObject manager;

	/// <summary>The barriers' physic material, an asset that the car prefabs' SparkManager also holds.</summary>
	public static readonly PhysicMaterial wallMaterial = new PhysicMaterial { name = "Wall" };

	public static void Register()
	{
		// Five entries, Race2 to Race6, all sharing one Build.
		for (int levelIndex = 2; levelIndex <= 6; levelIndex++)
			UnityHost.RegisterLevel("Race" + levelIndex, Build);
	}

	public static void Build()
	{
		// PersistentData is absent when a race level is opened directly, so track stays null and
		// the circuit falls back to the name "Track". Track is also null when no track's
		// levelIndex matches the loaded level.
		PersistentData data = Object.FindObjectOfType(typeof(PersistentData)) as PersistentData;
		Track track = data != null ? data.tracks.FirstOrDefault(t => t.levelIndex == Application.loadedLevel) : null;

		manager = new GameObject("RaceManager");
		RaceManager race = manager.AddComponent<RaceManager>();
		race.previousLevelIndex = 1;
		race.carPlaceHolder = new GameObject("CarPlaceHolder");

		GameObject cameraObject = new GameObject("MainCamera");
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<AudioListener>();

		// THE CIRCUIT: a loop driven clockwise from the start line, north, east, south and west
		GameObject circuit = new GameObject(track != null ? track.id : "Track");
		race.spawnPosition = Node("SpawnPosition", circuit, new Vector3(0, 0, 0));
		// The reverse spawn sits 10 units ahead of the spawn and is turned 180 degrees, so it
		// faces back toward the spawn.
		race.spawnPositionReverse = Node("SpawnPositionReverse", circuit, new Vector3(0, 0, 10));
		race.spawnPositionReverse.transform.localEulerAngles = new Vector3(0, 180, 0);
		race.waypointContainer = Node("Waypoints", circuit, Vector3.zero);
		race.waypointContainer.AddComponent<WaypointEditor>();
		// Eight points run from the origin north to (0,50), east to (100,50), south through
		// (100,0) to (100,-50), west to (0,-50), and close back at the origin.
		Vector3[] waypoints = { new Vector3(0, 0, 0), new Vector3(0, 0, 50), new Vector3(50, 0, 50), new Vector3(100, 0, 50), new Vector3(100, 0, 0), new Vector3(100, 0, -50), new Vector3(50, 0, -50), new Vector3(0, 0, -50) };
		for (int i = 0; i < waypoints.Length; i++)
			Node("Waypoint" + i, race.waypointContainer, waypoints[i]);
		// At z=5 the start gate lies between the spawn (z=0) and the reverse spawn (z=10), so a
		// car leaving either one crosses it.
		race.startPoint = Gate("StartPoint", circuit, new Vector3(0, 0, 5));
		race.checkPointsContainer = Node("CheckPoints", circuit, Vector3.zero);
		// The checkpoints sit on waypoints 2, 4 and 6: (50,0,50) on the north side, (100,0,0) on
		// the east and (50,0,-50) on the south.
		Gate("CheckPoint1", race.checkPointsContainer, waypoints[2]);
		Gate("CheckPoint2", race.checkPointsContainer, waypoints[4]);
		Gate("CheckPoint3", race.checkPointsContainer, waypoints[6]);
		PhysicMaterial asphalt = new PhysicMaterial { name = "Asphalt" }, grass = new PhysicMaterial { name = "Grass" };
		// The list holds the same asphalt and grass instances that the Road and Grass colliders
		// below use, so a collider's sharedMaterial can be found in it.
		race.physicMaterials = new MyPhysicMaterial[] { new MyPhysicMaterial { physicMaterial = asphalt }, new MyPhysicMaterial { physicMaterial = grass } };
		Node("Road", circuit, Vector3.zero).AddComponent<BoxCollider>().sharedMaterial = asphalt;
		Node("Grass", circuit, Vector3.zero).AddComponent<BoxCollider>().sharedMaterial = grass;
		// This uses the shared static material rather than a new one, so the wall is the same
		// asset that the car prefabs hold.
		Node("Wall", circuit, new Vector3(-5, 0, 0)).AddComponent<BoxCollider>().sharedMaterial = wallMaterial;
		Particles("StartParticles", circuit, ParticleColorChanger.ParticleType.StartRace);
		Particles("FinishParticles", circuit, ParticleColorChanger.ParticleType.EndRace);

		GameObject loading = new GameObject("LoadingScreen");
		loading.AddComponent<GUITexture>();
		LoadingScreenRandomizer randomizer = loading.AddComponent<LoadingScreenRandomizer>();
		randomizer.splashScreen = "Textures/RaceSplash";
		randomizer.loadingImages = new string[] { "Textures/Loading0", "Textures/Loading1", "Textures/Loading2" };

		// RACE AUDIO: the race's sounds and its background playlist
		RaceAudioManager audio = manager.AddComponent<RaceAudioManager>();
		audio.raceCountDown = Clip("CountDown", 1);
		audio.raceCheckPoint = Clip("CheckPoint", 1);
		audio.raceStart = Clip("RaceStart", 1.5f);
		audio.raceWon = Clip("RaceWon", 3);
		audio.raceLost = Clip("RaceLost", 3);
		audio.pointsEarned = Clip("PointsEarned", 0.1f);
		audio.backgroundMusic = new AudioClip[] { Clip("Night Run", 10), Clip("Sideways", 8), Clip("Apex Hunter", 12) };
		audio.loopBackgroundMusic = true;
		// Music is shuffled only on odd level indices, which gives shuffling on 3 and 5 and a
		// fixed order on 2, 4 and 6.
		audio.RandomizeBackgroundMusic = Application.loadedLevel % 2 == 1;

		// HUD
		GameObject root = new GameObject("UIRoot");
		root.AddComponent<UIRoot>();
		race.timer = Label("Timer", root);
		race.counter = Label("Counter", root);
		race.lapCounter = Label("LapCounter", root);
		race.timeLeftTimer = Label("TimeLeftTimer", root);
		// Hidden until the race shows it, as with the wrong-direction sign below.
		race.timeLeftTimer.gameObject.SetActive(false);
		race.LoadingLabel = Label("LoadingLabel", root, "Loading...");
		race.wrongDirection = Sprite("WrongDirection", root, "wrong_direction").gameObject;
		race.wrongDirection.SetActive(false);
		audio.backgroundMusicTitle = Node("MusicTitle", root, Vector3.zero);
		Label("MusicTitleLabel", audio.backgroundMusicTitle);
		Sprite("Speaker", audio.backgroundMusicTitle, "speaker");
		UISlider throttle = Node("ThrottleSlider", root, Vector3.zero).AddComponent<UISlider>();
		throttle.sliderValue = 0;
		throttle.gameObject.AddComponent<ThrottleSliderController>();
		// The release message targets the slider's own object, where ThrottleSliderController was
		// just added, not the RaceManager.
		Message(throttle.gameObject, throttle.gameObject, "SliderRelease", UIButtonMessage.Trigger.OnRelease);

		// PAUSE: resume, restart, quit and the volume sliders
		GameObject pause = Node("PausePanel", root, Vector3.zero);
		pause.SetActive(false);
		// The pause button carries two components: Button's message sends EnablePauseMode to the
		// manager, and Opener's UIButtonActivate shows the panel. Resume reverses both.
		Opener(Button("PauseButton", root, "EnablePauseMode"), pause, true);
		Opener(Button("ResumeButton", pause, "DisablePauseMode"), pause, false);
		Button("RestartButton", pause, "RestartRace");
		Button("QuitButton", pause, "QuitRace");
		Slider("MusicVolumeSlider", pause, "OnSliderMusicVolumeChange");
		Slider("SoundsVolumeSlider", pause, "OnSliderSoundsVolumeChange");
		Button("VolumeCancelButton", pause, "OnCancelVolumeChange");

		// RACE STATISTICS
		race.raceStatsPanel = Node("RaceStatsPanel", root, Vector3.zero);
		RaceStatsManager stats = race.raceStatsPanel.AddComponent<RaceStatsManager>();
		stats.trackName = Label("TrackName", race.raceStatsPanel);
		stats.playerName = Label("PlayerName", race.raceStatsPanel);
		stats.flag = Sprite("Flag", race.raceStatsPanel, "XX");
		stats.raceTime = Label("RaceTime", race.raceStatsPanel);
		stats.racePoints = Label("RacePoints", race.raceStatsPanel);
		stats.totalPoints = Label("TotalPoints", race.raceStatsPanel);
		stats.cashEarned = Label("CashEarned", race.raceStatsPanel);
		stats.longestDrift = Label("LongestDrift", race.raceStatsPanel);
		stats.topDriftSpeed = Label("TopDriftSpeed", race.raceStatsPanel);
		stats.biggestDriftAngle = Label("BiggestDriftAngle", race.raceStatsPanel);
		stats.closestDriftToWall = Label("ClosestDriftToWall", race.raceStatsPanel);
		Button("StatsRestartButton", race.raceStatsPanel, "RestartRace");
		Button("MainMenuButton", race.raceStatsPanel, "MainMenu");
		// The panel is hidden only after all of its children are built and wired.
		race.raceStatsPanel.SetActive(false);
	}

	static GameObject Node(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		// Parenting happens before localPosition is set, so each position given is relative to the
		// parent, not to the world.
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	/// <summary>A trigger across the track: the start point or a checkpoint.</summary>
	static CheckPoint Gate(string name, GameObject parent, Vector3 position)
	{
		GameObject go = Node(name, parent, position);
		go.AddComponent<BoxCollider>();
		return go.AddComponent<CheckPoint>();
	}

	static void Particles(string name, GameObject parent, ParticleColorChanger.ParticleType type)
	{
		// Both particle objects sit at the same spot, 3 units above the start gate at z=5, and
		// differ only in their type.
		GameObject go = Node(name, parent, new Vector3(0, 3, 5));
		go.AddComponent<ParticleSystem>();
		ParticleColorChanger changer = go.AddComponent<ParticleColorChanger>();
		changer.particleType = type;
		changer.startRaceColor = Color.green;
		changer.endRaceColor = Color.red;
	}

	static AudioClip Clip(string name, float seconds)
	{
		return new AudioClip { name = name, length = seconds };
	}

	/// <summary>A button whose click sends function to the RaceManager object.</summary>
	static GameObject Button(string name, GameObject parent, string function)
	{
		GameObject go = Node(name, parent, Vector3.zero);
		// This reads the static manager, so it must run after Build has assigned it.
		Message(go, manager, function, UIButtonMessage.Trigger.OnClick);
		return go;
	}

	/// <summary>The button's click also shows (or hides) the panel.</summary>
	static void Opener(GameObject button, GameObject panel, bool state)
	{
		UIButtonActivate activate = button.AddComponent<UIButtonActivate>();
		activate.target = panel;
		activate.state = state;
	}

	static void Slider(string name, GameObject parent, string function)
	{
		UISlider slider = Node(name, parent, Vector3.zero).AddComponent<UISlider>();
		// Like the buttons, each volume slider sends its function name to the RaceManager object.
		slider.eventReceiver = manager;
		slider.functionName = function;
	}
}

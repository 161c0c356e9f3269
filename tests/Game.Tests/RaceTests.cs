/*
 * Plays the race levels from Boot through the menu. It clicks the race, arrow and select buttons
 * with typed commands, then fires checkpoint triggers, collisions, field changes and frame runs
 * through the same commands. Race leaves a quick race loaded and keeps PersistentData and the
 * RaceManager. Go must follow it before any Lap: it waits out the countdown and leaves the start
 * point. Lap passes the three checkpoints and then the end point in order. Results are read from
 * UILabel texts by object name, from PersistentData and obscured prefs, and from the race's own
 * fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat;
using UnityEngine;
using Xunit;

/// <summary>The race levels, reached from the menu's select button and driven by the typed commands.</summary>
public class RaceTests : GameTest
{
	readonly Commands commands = new Commands(new StringWriter());
	PersistentData data;
	RaceManager race;

	void Run(params string[] lines)
	{
		foreach (string line in lines)
			commands.Run(line);
	}

	/// <summary>Boot, the menu, then the quick race on the track reached with that many right arrows.</summary>
	void Race(int rightArrows, bool inGameMusic = false)
	{
		// One frame lets Boot hand on to the menu.
		UnityHost.RunFrames(1);
		data = Find<PersistentData>();
		// Set before the race loads so the race's audio manager sees it.
		data.inGameMusic = inGameMusic;
		Run("click RaceButton");
		// No right arrows gives the freeride track; one gives Harbour, whose results land in
		// tracks[1].
		for (int i = 0; i < rightArrows; i++)
			Run("click RightArrow");
		Run("click SelectButton", "click SelectButton");
		race = Find<RaceManager>();
	}

	/// <summary>After the countdown, the car leaves the start point.</summary>
	void Go()
	{
		// 260 frames outlast the countdown, which shows 3, 2, 1 and GO! within 300 frames.
		UnityHost.RunFrames(260);
		Run("trigger StartPoint exit");
	}

	void Lap()
	{
		Run("trigger CheckPoint1 exit", "trigger CheckPoint2 exit", "trigger CheckPoint3 exit", "frames 3", "trigger EndPoint exit");
	}

	static string Label(string name)
	{
		GameObject go = GameObject.Find(name);
		// Null when the object is gone, so a test can check that a label is not shown.
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	void RunUntil(System.Func<bool> condition)
	{
		// Capped at 20000 frames so a condition that never holds still ends the wait; the
		// assertion after it then fails.
		for (int i = 0; i < 20000 && !condition(); i++)
			UnityHost.RunFrames(1);
	}

	[Fact]
	public void RaceStartsWithTheCustomisedCarAndCountsDownToGo()
	{
		SaveOwnedCustomisedRoadster();
		Race(1);
		Assert.Equal(3, Application.loadedLevel);
		GameObject car = race.playerCar;
		Assert.Equal("roadster(Clone)", car.name);
		// The car is spawned under the place holder, at the spawn point.
		Assert.Same(race.carPlaceHolder.transform, car.transform.parent);
		Assert.Equal(race.spawnPosition.transform.position, car.transform.position);
		// The customisation is checked one frame later.
		UnityHost.RunFrames(1);
		Assert.Equal("Cars/roadster/BodyBlue", car.GetComponentInChildren<BodyWithSubstace>().renderer.sharedMaterial.textures["_MainTex"].name);
		Assert.Equal("Rims/MeshRight", car.transform.Find("WheelFL/Model").GetComponent<MeshFilter>().mesh.name);
		Assert.Equal(new Color(0, 0.16f, 1).ToString(), data.rims[2].rimMaterial.colors["_SpecColor"].ToString());
		Assert.Null(car.transform.Find("WheelFL/Caliper"));
		Assert.False(GoogleMobileAdsUnity.bannerView.shown);

		CarController controller = car.GetComponent<CarController>();
		List<string> counts = new List<string>();
		for (int i = 0; i < 300; i++)
		{
			UnityHost.RunFrames(1);
			string count = Label("Counter");
			// Only changes of the counter text are kept, so each number is listed once however
			// many frames it shows.
			if (count != null && (counts.Count == 0 || counts.Last() != count))
				counts.Add(count);
			if (counts.Count == 0)
				Assert.True(!controller.started && controller.externalThrottleInput == -1 && controller.externalBrakeInput == 1);
		}
		Assert.Equal(new string[] { "3", "2", "1", "GO!" }, counts);
		RaceAudioManager audio = race.GetComponent<RaceAudioManager>();
		// One countdown sound plays per number and one start sound for GO!.
		Assert.Equal(3, audio.raceCountDownSource.oneShots);
		Assert.Equal(1, audio.raceStartSource.oneShots);
		Assert.True(controller.started);
		// The race has two laps.
		Assert.Equal("1/2", Label("LapCounter"));
		Assert.Empty(UnityHost.errors);
	}

	[Fact]
	public void ARaceLevelStartedWithoutTheBootDataCountsDownAndRestarts()
	{
		Restart("Race3");
		// Started without Boot, the level still loads and counts down, reading "2" after 200
		// frames.
		UnityHost.RunFrames(200);
		Assert.Null(GameObject.Find("LoadingLabel"));
		Assert.Equal("2", Label("Counter"));
		race = Find<RaceManager>();
		Run("click PauseButton", "click RestartButton");
		// Restart reloads the level, so a new RaceManager is found.
		Assert.NotSame(race, Find<RaceManager>());
		Assert.Empty(UnityHost.errors);
	}

	[Fact]
	public void LapsFollowTheCheckpointsAndTheWrongWayPassesNone()
	{
		Race(1);
		race.timeLeftTimer = null;
		Go();
		Run("trigger CheckPoint1 exit", "trigger CheckPoint2 exit", "frames 5");
		// Until CheckPoint3 is passed, the end point does not exist.
		Assert.Null(GameObject.Find("EndPoint"));
		// Turning the car round shows the wrong-way sign.
		Run("set coupe(Clone).Transform.rotation 0,180,0", "frames 1");
		Assert.NotNull(GameObject.Find("WrongDirection"));
		Run("trigger CheckPoint3 exit");
		// A checkpoint left while facing the wrong way is not counted.
		Assert.False(race.checkPoints[2].passed);
		Run("set coupe(Clone).Transform.rotation 0,0,0", "frames 1");
		Assert.Null(GameObject.Find("WrongDirection"));
		Lap();
		Assert.Equal("2/2", Label("LapCounter"));
		// Finishing a lap clears every checkpoint for the next lap.
		Assert.DoesNotContain(race.checkPoints, c => c.passed);
		Run("frames 100");
		Lap();
		Assert.Equal("RACE  ENDED!", Label("Counter"));
		Assert.True(race.raceEnded);
		Assert.True(race.playerCar.GetComponent<PointsManager>().raceEnded);
	}

	[Fact]
	public void FreerideHasNoLapsTimerOrWrongWay()
	{
		Race(0);
		Go();
		Run("set coupe(Clone).Transform.rotation 0,180,0", "frames 100");
		// In freeride, turning round shows no sign and the checker never flags it.
		Assert.Null(GameObject.Find("WrongDirection"));
		Assert.False(race.playerCar.GetComponent<WrongDirectionChecker>().wrongDirection);
		Assert.Equal("N/A", Label("LapCounter"));
		Assert.Equal("00:00:00", Label("Timer"));
		Lap();
		Lap();
		// Two laps still do not end a freeride.
		Assert.False(race.raceEnded);
	}

	[Fact]
	public void TimeRunsOutAfterTwiceTheBonusTimeWithNoPoints()
	{
		Race(1);
		Go();
		RunUntil(() => GameObject.Find("TimeLeftTimer") != null);
		Assert.StartsWith("03:00", Label("Timer"));
		// The time-left countdown appears at 20 seconds while the race timer reads three minutes.
		Assert.Equal("00:20:00", Label("TimeLeftTimer"));
		RunUntil(() => race.raceEnded);
		Assert.Equal("TIME  UP!", Label("Counter"));
		RunUntil(() => race.raceStatsPanel.activeSelf);
		// Running out of time earns no points and no cash, so the total stays at the starting 500.
		Assert.Equal("-", Label("RacePoints"));
		Assert.Equal("0$ (Total: 500$)", Label("CashEarned"));
		Assert.False(data.submitScore);
		// A timed-out race is not submitted and adds nothing to the total points.
		Assert.Equal(0, (int)data.totalPoints);
	}

	[Fact]
	public void ARaceFinishedInTheLastTwentySecondsIsNotTimedOut()
	{
		Race(1);
		Go();
		Lap();
		RunUntil(() => GameObject.Find("TimeLeftTimer") != null);
		// The second lap ends the race while the time-left countdown is running.
		Lap();
		Assert.Equal("RACE  ENDED!", Label("Counter"));
		RunUntil(() => race.raceStatsPanel.activeSelf);
		Run("frames 1100");
		// Long after, the race still counts as ended, not timed out, and the countdown is gone.
		Assert.Equal("RACE  ENDED!", Label("Counter"));
		Assert.Null(GameObject.Find("TimeLeftTimer"));
	}

	[Fact]
	public void RaceEndFillsTheStatsStoresThemAndTheMenuSubmitsTheScore()
	{
		Race(1);
		Go();
		// Values set straight on the car's PointsManager stand in for driving.
		Run("set coupe(Clone).PointsManager.totalPoints 60000", "set coupe(Clone).PointsManager.bestCombo 7",
			"set coupe(Clone).PointsManager.bestDriftTime 4.26", "set coupe(Clone).PointsManager.bestDriftSpeed 87.6",
			"set coupe(Clone).PointsManager.bestDriftAngle 41.23", "set coupe(Clone).PointsManager.bestProximity 0.1234");
		Lap();
		Run("frames 2000");
		Lap();
		// The stats labels exist only once the stats panel shows.
		Assert.Null(Label("RacePoints"));
		RunUntil(() => race.raceStatsPanel.activeSelf);
		// The fast race bonus scales the points by the race's time multiplier, and the bonus shown
		// is the gain over 60000.
		int points = (int)(60000 * (float)race.timeMultiplier);
		Assert.True(points > 60000);
		Assert.Equal(points, (int)data.tracks[1].points);
		Assert.Equal(Label("Timer") + " (Fast Race Bonus: " + (points - 60000) + " Points)", Label("RaceTime"));
		Assert.Equal(points + " (Best Combo X7)", Label("RacePoints"));
		Assert.Equal(points.ToString(), Label("TotalPoints"));
		// 300 cash is added to the 500 already held, giving 800.
		Assert.Equal("300$ (Total: 800$)", Label("CashEarned"));
		// Rounding: 4.26 shows as 4.3 secs, 87.6 as 88 Kmh, 41.23 as 41.2 degrees, and a proximity
		// of 0.1234 as 123 mm.
		Assert.Equal("4.3 secs", Label("LongestDrift"));
		Assert.Equal("88 Kmh", Label("TopDriftSpeed"));
		Assert.Equal("41.2 degrees", Label("BiggestDriftAngle"));
		Assert.Equal("123 mm", Label("ClosestDriftToWall"));
		Assert.Equal("Race Statistics for Harbour", Label("TrackName"));
		Assert.Equal(800, PlayerPrefsObscured.GetInt("cash", 0));
		Assert.Equal(points, PlayerPrefsObscured.GetInt("totalPoints", 0));
		Assert.True(data.submitScore);
		// The score is marked for submission and for the leaderboard on the menu.
		Assert.True(data.showLeaderBoardOnLevelLoad);

		Run("click MainMenuButton");
		Assert.Equal(1, Application.loadedLevel);
		// The menu's first leaderboard entry shows the new points.
		Assert.Equal(points.ToString(), Label("UIRoot/LeaderboardPanel/LeaderboardGrid/referenceEntry1/labelPoints"));
	}

	[Fact]
	public void ASlowCareerRaceKeepsTheBestPointsInMilesAndInches()
	{
		UnityHost.RunFrames(1);
		data = Find<PersistentData>();
		// Miles and inches are used from here on.
		data.UnitKmh = false;
		Run("click CareerButton", "click SelectButton", "click SelectButton");
		race = Find<RaceManager>();
		Assert.True(data.careerMode);
		Go();
		Run("set coupe(Clone).PointsManager.totalPoints 20000", "set coupe(Clone).PointsManager.bestDriftSpeed 50.4", "set coupe(Clone).PointsManager.bestProximity 0.1");
		Lap();
		// 6000 frames make a slow race, so the points fall below 20000 and the penalty shows as
		// the negative difference.
		Run("frames 6000");
		Lap();
		RunUntil(() => race.raceStatsPanel.activeSelf);
		int points = (int)data.tracks[1].points;
		Assert.True(points < 20000);
		Assert.EndsWith(" (Slow Race Penalty: " + (points - 20000) + " Points)", Label("RaceTime"));
		// The career best is kept both in championship 0 track 0 and in obscured prefs under
		// maxPoints_0_0.
		Assert.Equal(points, (int)data.championships[0].tracks[0].maxPoints);
		Assert.Equal(points, PlayerPrefsObscured.GetInt("maxPoints_0_0", 0));
		// A career race asks for neither the leaderboard nor a submission.
		Assert.False(data.showLeaderBoardOnLevelLoad);
		Assert.False(data.submitScore);
		Assert.Equal("50 MPH", Label("TopDriftSpeed"));
		// A speed of 50.4 shows as 50 MPH, and a proximity of 0.1 as 3.94 inches, which is 0.1
		// metres converted.
		Assert.Equal("3.94 inches", Label("ClosestDriftToWall"));
	}

	[Fact]
	public void ButtonsPauseResumeRestartAndQuit()
	{
		Race(1);
		Run("frames 10", "click PauseButton");
		Assert.NotNull(GameObject.Find("PausePanel"));
		// Pause stops game time and audio, and Resume restores both.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		Run("click ResumeButton");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);

		Run("click PauseButton");
		// OnClick is sent directly so the state before the level load can be checked: the splash
		// texture, the loading texture and the banner.
		GameObject.Find("RestartButton").SendMessage("OnClick");
		Assert.StartsWith("Textures/Loading", data.guiSplashTexture.texture.name);
		Assert.True(data.guiLoadingTexture.gameObject.activeSelf);
		Assert.True(GoogleMobileAdsUnity.bannerView.shown);
		UnityHost.RunFrames(1);
		// One frame later level 3 is loaded anew, with time and audio running.
		Assert.Equal(3, Application.loadedLevel);
		Assert.NotSame(race, Find<RaceManager>());
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);

		data.submitScore = true;
		Run("click PauseButton", "click QuitButton");
		Assert.Equal(1, Application.loadedLevel);
		// Quitting to the menu drops a pending score and shows no leaderboard.
		Assert.False(data.submitScore);
		Assert.Null(GameObject.Find("LeaderboardPanel"));
	}

	[Fact]
	public void MusicPlaysInOrderLoopsAndFollowsTheSliders()
	{
		Race(0, true);
		UnityHost.RunFrames(1);
		AudioSource music = race.GetComponent<RaceAudioManager>().backgroundMusicSource;
		// Tracks play in a fixed order, and after the last one the list starts again at the first.
		Assert.Equal("Night Run", Label("MusicTitleLabel"));
		List<string> played = new List<string> { music.clip.name };
		for (int i = 0; i < 1550; i++)
		{
			UnityHost.RunFrames(1);
			if (played.Last() != music.clip.name)
				played.Add(music.clip.name);
			// The title stays up for about 250 frames: still there at 245, gone at 255.
			if (i == 245 || i == 255)
				Assert.Equal(i < 250, GameObject.Find("MusicTitle") != null);
		}
		Assert.Equal(new string[] { "Night Run", "Sideways", "Apex Hunter", "Night Run" }, played);

		Run("click PauseButton", "slide MusicVolumeSlider 0.3", "slide SoundsVolumeSlider 0.5");
		Assert.Equal(0.3f, music.volume);
		Assert.Equal(0.5f, AudioListener.volume);
		// Cancel puts both volumes back to 1.
		Run("click VolumeCancelButton", "click ResumeButton");
		Assert.Equal(1f, music.volume);
		Assert.Equal(1f, AudioListener.volume);
		// Turning music off stops it within one frame and hides the title.
		data.inGameMusic = false;
		Run("frames 1");
		Assert.False(music.isPlaying);
		Assert.Null(GameObject.Find("MusicTitle"));
	}

	[Fact]
	public void RandomMusicNeverRepeatsTheLastTrackAcrossRaces()
	{
		Race(1, true);
		RaceAudioManager audio = race.GetComponent<RaceAudioManager>();
		List<int> picks = new List<int>();
		bool titleShown = false;
		for (int i = 0; i < 3000; i++)
		{
			UnityHost.RunFrames(1);
			// Each new track shows its title for five seconds.
			if (!titleShown && GameObject.Find("MusicTitle") != null)
				picks.Add(data.randomIndex);
			// Keeping last frame's state counts each title once, on the frame it appears.
			titleShown = GameObject.Find("MusicTitle") != null;
		}
		Assert.True(picks.Count > 5);
		// The first random pick is not index 0.
		Assert.NotEqual(0, picks[0]);
		for (int i = 1; i < picks.Count; i++)
			Assert.NotEqual(picks[i - 1], picks[i]);
		int last = picks.Last();
		race.RestartRace();
		UnityHost.RunFrames(3);
		// A restarted race also avoids the last pick.
		Assert.NotEqual(last, data.randomIndex);
	}

	[Fact]
	public void SparksLightOnAWallScrapeOnlyOnTheirSide()
	{
		Race(1);
		Go();
		SparkManager sparks = race.playerCar.GetComponent<SparkManager>();
		// With the wall contact at x = -1, only the left sparks light.
		Run("collide coupe(Clone) enter Road 1,0.5,0 -1,0,0 0,0,-5", "collide coupe(Clone) enter Wall -1,0.5,0.5 1,0,0 0,0,-5",
			"collide coupe(Clone) stay Wall -1,0.5,0.5 1,0,0 0,0,-5");
		Assert.True(sparks.leftSparkles.isPlaying);
		Assert.False(sparks.rightSparkles.isPlaying);
		// Changing the last vector from 0,0,-5 to 5,0,0 puts the left sparks out.
		Run("collide coupe(Clone) stay Wall -1,0.5,0.5 1,0,0 5,0,0");
		Assert.False(sparks.leftSparkles.isPlaying);
		Run("collide coupe(Clone) stay Wall -1,0.5,0.5 1,0,0 0,0,-5", "collide coupe(Clone) exit Wall");
		// After the exit from the wall they stay out.
		Assert.False(sparks.leftSparkles.isPlaying);

		Run("slide ThrottleSlider 0.7");
		Assert.Equal(0.7f, GameObject.Find("ThrottleSlider").GetComponent<UISlider>().sliderValue);
		Run("slide ThrottleSlider 0.85");
		// A value of 0.85 snaps to full throttle, while 0.7 is kept as it is.
		Assert.Equal(1f, GameObject.Find("ThrottleSlider").GetComponent<UISlider>().sliderValue);
		Run("release ThrottleSlider");
		// Releasing the slider drops it to 0.
		Assert.Equal(0f, GameObject.Find("ThrottleSlider").GetComponent<UISlider>().sliderValue);

		Assert.Equal("Textures/RaceSplash", GameObject.Find("LoadingScreen").guiTexture.texture.name);
		// Escape restarts the race level with a new RaceManager.
		Run("key Escape");
		Assert.Equal(3, Application.loadedLevel);
		Assert.NotSame(race, Find<RaceManager>());
	}
}

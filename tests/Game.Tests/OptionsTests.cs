/*
 * Opens the Menu level by letting Boot run one frame and changes options through typed commands.
 * It then checks PersistentData, the option widgets, QualitySettings and AudioListener, and
 * whether a new run shows the same choices. Open sets the memory threshold before that frame and
 * looks the managers up after it. Reopen shuts the host down and boots again, so saved values have
 * to come back from player prefs.
 */
using System.IO;
using System.Reflection;
using CodeStage.AntiCheat;
using UnityEngine;
using Xunit;

/// <summary>The options screen (OptionsManager, its OK button) in the Menu level, driven by the typed commands.</summary>
public class OptionsTests : GameTest
{
	/// <summary>
	/// Command output goes to a StringWriter that is never read.
	/// </summary>
	Commands commands = new Commands(new StringWriter());
	OptionsManager options;
	PersistentData data;

	/// <summary>Boot hands on to the menu; the test may change the Boot data first.</summary>
	void Open(int memoryThreshold = 500)
	{
		// Set before the frame runs so the texture quality picked as the menu starts sees it:
		// int.MaxValue / 2 gives low quality and 0 gives high.
		Find<PersistentData>().memoryThreshold = memoryThreshold;
		UnityHost.RunFrames(1);
		options = Find<OptionsManager>();
		data = Find<PersistentData>();
	}

	void Reopen(int memoryThreshold = 500)
	{
		UnityHost.Shutdown();
		Restart("Boot");
		Open(memoryThreshold);
	}

	void Run(params string[] lines)
	{
		foreach (string line in lines)
			commands.Run(line);
	}

	/// <summary>Back from a race with a score to submit: the menu level loads again.</summary>
	void ReturnFromRace()
	{
		// The flag is set before the menu level loads so the menu finds a score waiting.
		data.submitScore = true;
		Application.LoadLevel(1);
		UnityHost.RunFrames(2);
	}

	[Fact]
	public void FirstRunTakesTheDefaultsAndTextureQualityFollowsTheMemory()
	{
		Open(int.MaxValue / 2);
		Assert.Equal(new float[] { 0.5f, 0.5f, 1f, 1f }, new float[] { options.steerSensivitySld.sliderValue, options.difficultySld.sliderValue, options.musicVolumeSld.sliderValue, options.soundsVolumeSld.sliderValue });
		Assert.True(options.UnitKmhChk.isChecked && options.leaderboardOnlineChk.isChecked && options.autoSubmitScoreOnChk.isChecked && options.transmissionAutomaticChk.isChecked);
		Assert.True(options.throttleButtonChk.isChecked && options.steerTiltChk.isChecked && options.steerAssistOnChk.isChecked && options.musicOnChk.isChecked);
		Assert.True(options.antiAliasOffChk.isChecked && options.slowMotionOnChk.isChecked && options.shadowsOffChk.isChecked);
		Assert.True(options.textureLowQualityChk.isChecked);
		// Low quality shows as masterTextureLimit 1, which drops one mip level; high quality shows
		// as 0.
		Assert.Equal(1, QualitySettings.masterTextureLimit);

		Reopen(0);
		Assert.True(options.textureHighQualityChk.isChecked);
		Assert.Equal(0, QualitySettings.masterTextureLimit);
		Assert.Empty(UnityHost.errors);
	}

	[Fact]
	public void OkSavesTheOptionsAndTheNextRunShowsThem()
	{
		// Stored before the run so the last check shows that saving the options keeps it.
		PlayerPrefsObscured.SetInt("activeCameraIndex", 2);
		Open();
		Run("click OptionsButton", "slide SteerSensivitySlider 0.8", "slide DifficultySlider 0.2", "slide MusicVolumeSlider 0.4", "slide SoundsVolumeSlider 0.6");
		// Each box named here is the opposite of its default.
		foreach (string box in new string[] { "UnitMph", "LeaderboardLocal", "AutoSubmitScoreOff", "TransmissionManual", "ThrottleSlider", "SteerButtons", "SteerAssistOff", "MusicOff", "TextureLowQuality", "AntiAliasOn", "SlowMotionOff", "ShadowsOn" })
			Run("check " + box + "Checkbox on");
		Run("click OptionsOkButton");
		// Find returns null once the panel is hidden, which reads as false.
		Assert.False(GameObject.Find("OptionsPanel"));
		Assert.Equal(0.4f, data.musicVolume);
		Assert.True(data.transmissionManual && data.throttleSlider && data.textureLowQuality && data.antiAlias);
		Assert.False(data.UnitKmh || data.leaderboardOnlineWorld || data.autoSubmitScore || data.steerTilt || data.steerAssist || data.inGameMusic || data.slowMotionEffect || data.shadows);
		Assert.Equal(1, QualitySettings.masterTextureLimit);

		// Cleared here so the next run has to set 1 again from the saved option.
		QualitySettings.masterTextureLimit = 0;
		Reopen();
		Assert.Equal(new float[] { 0.8f, 0.2f, 0.4f, 0.6f }, new float[] { data.steerSensivity, data.difficulty, data.musicVolume, data.soundsVolume });
		Assert.Equal(0.6f, options.soundsVolumeSld.sliderValue);
		Assert.True(options.UnitMphChk.isChecked && options.leaderboardLocalChk.isChecked && options.transmissionManualChk.isChecked && options.steerButtonsChk.isChecked);
		Assert.True(options.textureLowQualityChk.isChecked && options.antiAliasOnChk.isChecked && options.slowMotionOffChk.isChecked && options.shadowsOffChk.isChecked);
		Assert.False(options.UnitKmhChk.isChecked || options.leaderboardOnlineChk.isChecked || options.autoSubmitScoreOnChk.isChecked || options.musicOnChk.isChecked);
		Assert.Equal(1, QualitySettings.masterTextureLimit);
		// The listener volume follows the sounds slider.
		Assert.Equal(0.6f, AudioListener.volume);
		Assert.Equal(2, data.activeCameraIndex);
	}

	[Fact]
	public void UnitsLeaderboardAndAutoSubmitFollowTheOptions()
	{
		Open();
		Run("click OptionsButton", "check UnitMphCheckbox on", "check LeaderboardLocalCheckbox on", "check AutoSubmitScoreOffCheckbox on", "click OptionsOkButton");
		Reopen();
		MenuManager menu = Find<MenuManager>();
		// With Mph chosen, the car specs give torque in ft lb.
		Assert.Contains("154 ft lb at 5000 RPM", menu.carSpecsValues.text);
		Run("send MenuManager ShowAndRenderLeaderboard");
		Assert.True(menu.leaderboardLocalChk.isChecked);

		ReturnFromRace();
		// With auto submit off, the menu shows the submit panel and stores no name.
		Assert.True(Find<MenuManager>().SubmitScorePanel.activeSelf);
		Assert.Equal("", PlayerPrefs.GetString("playerName0", ""));
		Run("click OptionsButton", "check AutoSubmitScoreOnCheckbox on", "click OptionsOkButton");
		ReturnFromRace();
		// With auto submit on, the return from a race stores the player name under playerName0.
		Assert.Equal(data.playerName, PlayerPrefs.GetString("playerName0", ""));
	}
}

/*
 * Connects the options screen's sliders and paired checkboxes to the shared PersistentData object,
 * and stores the values with CodeStage.AntiCheat's PlayerPrefsObscured. Awake finds
 * PersistentData. LoadOptions then reads the stored values into it, copies them onto the widgets
 * and applies the texture quality. SaveOptions works the other way: widgets into PersistentData,
 * texture quality applied, then every value written and flushed. Each on/off setting has two
 * checkboxes, and Awake and SaveOptions both force shadows off.
 */
using UnityEngine;

public class OptionsManager : MonoBehaviour {
	
	public UISlider steerSensivitySld;
	
	public UISlider difficultySld;
	
	public UISlider musicVolumeSld;
	
	public UISlider soundsVolumeSld;
	
	/// <summary>
	/// Every on/off setting uses a checkbox pair. LoadOptions ticks only the checkbox that matches
	/// the stored value and leaves its partner alone. SaveOptions reads just one checkbox of each
	/// pair, so the saved value follows that checkbox alone.
	/// </summary>
	public UICheckbox UnitKmhChk;
	
	public UICheckbox UnitMphChk;
	
	public UICheckbox leaderboardLocalChk;
	
	public UICheckbox leaderboardOnlineChk;
	
	public UICheckbox autoSubmitScoreOnChk;
	
	public UICheckbox autoSubmitScoreOffChk;
	
	public UICheckbox transmissionAutomaticChk;
	
	public UICheckbox transmissionManualChk;
	
	public UICheckbox throttleButtonChk;
	
	public UICheckbox throttleSliderChk;
	
	public UICheckbox steerButtonsChk;
	
	public UICheckbox steerTiltChk;
	
	public UICheckbox steerAssistOnChk;
	
	public UICheckbox steerAssistOffChk;
	
	public UICheckbox musicOnChk;
	
	public UICheckbox musicOffChk;
	
	public UICheckbox textureHighQualityChk;
	
	public UICheckbox textureLowQualityChk;
	
	public UICheckbox antiAliasOnChk;
	
	public UICheckbox antiAliasOffChk;
	
	public UICheckbox slowMotionOnChk;
	
	public UICheckbox slowMotionOffChk;
	
	public UICheckbox shadowsOnChk;
	
	public UICheckbox shadowsOffChk;
	
	/// <summary>
	/// LoadOptions loads this straight from storage and SaveOptions copies it into PersistentData.
	/// Nothing in this class changes it between those two calls.
	/// </summary>
	public int activeCameraIndex;
	
	public PersistentData persistentData;

	/// <summary>
	/// System RAM plus graphics memory as SystemInfo reports them, both in megabytes. It is used
	/// only to pick the default texture quality when no value is stored.
	/// </summary>
	private int totalMemory;

	void Awake()
	{
		// This must be set before LoadOptions, because the texture-quality default compares
		// against it.
		totalMemory = SystemInfo.systemMemorySize + SystemInfo.graphicsMemorySize;
		
		persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
		
		// With no PersistentData in the scene, nothing is loaded and the widgets keep their scene
		// values. SaveOptions has no such check and needs the object to be present.
		if(persistentData != null)
		{
			LoadOptions();
			// This runs after LoadOptions, so it overrides the stored value. The shadow checkboxes
			// were already set from the stored value before this line.
			persistentData.shadows = false;
		}
	}
	
	public void LoadOptions()
	{
		// PersistentData is filled from storage first, and every widget assignment below reads
		// those fresh values.
		LoadOptionsFromPlayerPrefsObscured();
		
		steerSensivitySld.sliderValue = persistentData.steerSensivity;
		
		difficultySld.sliderValue = persistentData.difficulty;
		
		if(persistentData.UnitKmh)
		{
			UnitKmhChk.isChecked = true;
		}else
		{
			UnitMphChk.isChecked = true;
		}
		if(persistentData.leaderboardOnlineWorld)
		{
			leaderboardOnlineChk.isChecked = true;
		}else
		{
			leaderboardLocalChk.isChecked = true;
		}
		if(persistentData.autoSubmitScore)
		{
			autoSubmitScoreOnChk.isChecked = true;
		}else
		{
			autoSubmitScoreOffChk.isChecked = true;
		}
		if(persistentData.transmissionManual)
		{
			transmissionManualChk.isChecked = true;
		}else
		{
			transmissionAutomaticChk.isChecked = true;
		}
		if(persistentData.throttleSlider)
		{
			throttleSliderChk.isChecked = true;
		}else
		{
			throttleButtonChk.isChecked = true;
		}
		if(persistentData.steerTilt)
		{
			steerTiltChk.isChecked = true;
		}else
		{
			steerButtonsChk.isChecked = true;
		}
		if(persistentData.steerAssist)
		{
			steerAssistOnChk.isChecked = true;
		}else
		{
			steerAssistOffChk.isChecked = true;
		}
		if(persistentData.shadows)
		{
			shadowsOnChk.isChecked = true;
		}else
		{
			shadowsOffChk.isChecked = true;
		}
		
		musicVolumeSld.sliderValue = persistentData.musicVolume;
		
		soundsVolumeSld.sliderValue = persistentData.soundsVolume;
		
		if(persistentData.inGameMusic)
		{
			musicOnChk.isChecked = true;
		}else
		{
			musicOffChk.isChecked = true;
		}
		if(persistentData.textureLowQuality)
		{
			textureLowQualityChk.isChecked = true;
		}else
		{
			textureHighQualityChk.isChecked = true;
		}
		if(persistentData.antiAlias)
		{
			antiAliasOnChk.isChecked = true;
		}else
		{
			antiAliasOffChk.isChecked = true;
		}
		if(persistentData.slowMotionEffect)
		{
			slowMotionOnChk.isChecked = true;
		}else
		{
			slowMotionOffChk.isChecked = true;
		}
		
		// Applies the loaded texture choice at once, before the player saves anything.
		UpdateGraphicsOptions();

		// Reads the same key that LoadOptionsFromPlayerPrefsObscured already copied into
		// PersistentData, and keeps this component's own copy for SaveOptions.
		activeCameraIndex = CodeStage.AntiCheat.PlayerPrefsObscured.GetInt("activeCameraIndex", 0);
	}
	
	public void SaveOptions()
	{
		// Widgets must be copied into PersistentData first, because
		// SaveOptionsToPlayerPrefsObscured writes from PersistentData, not from the widgets.
		persistentData.steerSensivity = steerSensivitySld.sliderValue;
		
		persistentData.difficulty = difficultySld.sliderValue;
		
		persistentData.musicVolume = musicVolumeSld.sliderValue;
		
		persistentData.soundsVolume = soundsVolumeSld.sliderValue;
		
		persistentData.inGameMusic = musicOnChk.isChecked;
		
		persistentData.UnitKmh = UnitKmhChk.isChecked;
		
		persistentData.leaderboardOnlineWorld = leaderboardOnlineChk.isChecked;
		
		persistentData.autoSubmitScore = autoSubmitScoreOnChk.isChecked;
		
		persistentData.transmissionManual = transmissionManualChk.isChecked;
		
		persistentData.throttleSlider = throttleSliderChk.isChecked;
		
		persistentData.steerTilt = steerTiltChk.isChecked;
		
		persistentData.steerAssist = steerAssistOnChk.isChecked;
		
		persistentData.textureLowQuality = textureLowQualityChk.isChecked;
		
		persistentData.antiAlias = antiAliasOnChk.isChecked;
		
		persistentData.slowMotionEffect = slowMotionOnChk.isChecked;
		
		UpdateGraphicsOptions();
		
		// The shadow checkboxes are never read here, so shadows stay off whatever they show.
		persistentData.shadows = false;

		persistentData.activeCameraIndex = activeCameraIndex;
		
		SaveOptionsToPlayerPrefsObscured();
	}
	
	void UpdateGraphicsOptions()
	{
		// A masterTextureLimit of 1 makes Unity skip the top mipmap, so a 1024 texture renders at
		// 512. A value of 0 keeps full size.
		if(persistentData.textureLowQuality)
		{
			QualitySettings.masterTextureLimit = 1;
		}else
		{
			QualitySettings.masterTextureLimit = 0;
		}
	}
	
	void LoadOptionsFromPlayerPrefsObscured()
	{
		// Each getter returns its default when the key has never been saved. A fresh install, for
		// example, gets sensitivity 0.5 and full volumes.
		persistentData.steerSensivity = CodeStage.AntiCheat.PlayerPrefsObscured.GetFloat("steerSensivity",  0.5f);
		
		persistentData.difficulty = CodeStage.AntiCheat.PlayerPrefsObscured.GetFloat("difficulty",  0.5f);
		
		persistentData.musicVolume = CodeStage.AntiCheat.PlayerPrefsObscured.GetFloat("musicVolume",  1.0f);
		
		persistentData.soundsVolume = CodeStage.AntiCheat.PlayerPrefsObscured.GetFloat("soundsVolume",  1.0f);
		
		// Booleans are stored as strings. bool.Parse accepts the "True"/"False" text that saving
		// produces, in any letter case, and throws FormatException on any other stored text.
		persistentData.inGameMusic = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("inGame_Music", "true"));
		
		persistentData.UnitKmh = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("UnitKmh", "true"));
		
		persistentData.leaderboardOnlineWorld = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("leaderboardOnline", "true"));
		
		persistentData.autoSubmitScore = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("autoSubmitScore", "true"));
		
		persistentData.transmissionManual = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("transmissionManual", "false"));
		
		persistentData.throttleSlider = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("throttleSlider", "false"));
		
		persistentData.steerTilt = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("steerTilt", "true"));
		
		persistentData.steerAssist = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("steerAssist", "true"));
		
		// The default depends on memory. With memoryThreshold 500, a device with 2048 MB RAM and
		// 512 MB graphics memory has 2560 > 1000, so the default becomes high quality. A device
		// with 800 MB in total stays on low quality. A stored value always wins over this default.
		string textureLowQuality = "true";
		
		if(totalMemory > persistentData.memoryThreshold * 2)
		{
			textureLowQuality = "false";
		}
		
		persistentData.textureLowQuality = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("textureLowQuality", textureLowQuality));
		
		persistentData.antiAlias = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("antiAlias", "false"));
		
		persistentData.slowMotionEffect = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("slowMotionEffect", "true"));
		
		// Awake overwrites this with false after LoadOptions returns.
		persistentData.shadows = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("shadows", "false"));
		
		persistentData.activeCameraIndex = CodeStage.AntiCheat.PlayerPrefsObscured.GetInt("activeCameraIndex",  0);
	}
	
	void SaveOptionsToPlayerPrefsObscured()
	{
		CodeStage.AntiCheat.PlayerPrefsObscured.SetFloat("steerSensivity", persistentData.steerSensivity);
		
		CodeStage.AntiCheat.PlayerPrefsObscured.SetFloat("difficulty", persistentData.difficulty);
		
		CodeStage.AntiCheat.PlayerPrefsObscured.SetFloat("musicVolume", persistentData.musicVolume);
		
		CodeStage.AntiCheat.PlayerPrefsObscured.SetFloat("soundsVolume", persistentData.soundsVolume);
		
		// A bool joined to an empty string becomes "True" or "False", which the loader parses
		// back.
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("inGame_Music", persistentData.inGameMusic + string.Empty);
		
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("UnitKmh", persistentData.UnitKmh + string.Empty);
		
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("leaderboardOnline", persistentData.leaderboardOnlineWorld + string.Empty);
		
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("autoSubmitScore", persistentData.autoSubmitScore + string.Empty);
		
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("transmissionManual", persistentData.transmissionManual + string.Empty);
		
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("throttleSlider", persistentData.throttleSlider + string.Empty);
		
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("steerTilt", persistentData.steerTilt + string.Empty);
		
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("steerAssist", persistentData.steerAssist + string.Empty);
		
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("textureLowQuality", persistentData.textureLowQuality + string.Empty);
		
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("antiAlias", persistentData.antiAlias + string.Empty);
		
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("slowMotionEffect", persistentData.slowMotionEffect + string.Empty);
		
		// Always written as off, matching the value forced on load.
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("shadows", "false");

		CodeStage.AntiCheat.PlayerPrefsObscured.SetInt("activeCameraIndex", persistentData.activeCameraIndex);
		
		// Flushes every value set above to storage in one call.
		CodeStage.AntiCheat.PlayerPrefsObscured.Save();
	}
}

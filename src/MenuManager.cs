/*
 * Runs the menu scene: the player starts at an intro menu, chooses a single track or a
 * championship race, then a car and its body colour, rims and rim colour, and finally launches the
 * race level. A private Mode value decides what the arrow, select-release, buy and go-back
 * callbacks act on. Shared index fields hold the choice being browsed, while PersistentData holds
 * what is owned and what was last confirmed. Ownership and selections are stored with
 * PlayerPrefsObscured. Leaderboard scores go either to numbered PlayerPrefs keys or to an App42
 * storage collection, and are shown in a fixed pool of row clones. Awake has to run first, because
 * it finds PersistentData and calls Init, which loads the profiles and registers the checkbox
 * handlers.
 */
using UnityEngine;
using System;
using System.Collections;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;
using WellFired;
using System.Collections.Generic;
using SimpleJSON;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;
using System.Globalization;

public class MenuManager : MonoBehaviour 
{
	#region PUBLIC VARIABLES
	
	// SEQUENCES
	public GameObject spawnPosition;
	public AudioSource menuMusicIntro;
	public AudioSource menuMusicLoop;
	public AudioSource cashSound;
	public USSequencer introSequence;
	
	// GUI
	public GameObject InitialMenu;
	public GameObject selectMenu;
	public GameObject customizationsMenu;
	public UILabel selectLabel;
	public UILabel cashLabel;
	public UILabel itemLabel;
	public GameObject leftArrow;
	public GameObject rightArrow;

	
	// DATA
	public PersistentData persistentData;
		
	// LEADERBOARD DATA
	public GameObject leadTrackNamePosition;
	public UILabel selectionNameLabel;
	public UILabel selectionNameLabelChampionship;
	public UILabel bestResultLabel;
	/// <summary>
	/// Resting Y of the selection name label, captured in Init. ShowLeaderboardPanel moves the
	/// label to leadTrackNamePosition, and CloseLeaderboardPanel puts it back at this height.
	/// </summary>
	private float selectionNameLabelYLocalPosition;
	/// <summary>
	/// Rows per leaderboard page. It sets how many row clones exist, how many documents each online
	/// query asks for, and how far the pagination handlers move startingPoint.
	/// </summary>
	private const int LEADERBOARD_CLONES_SIZE = 10;
	public UILabel LoadingLabel;
	[HideInInspector]
	public bool renderScores = true;
	
	// LOCKER
	private Vector3 lockerSpritePosition;
	private Vector3 lockerSpriteScale;
	public UISprite lockerSprite;
	public UISprite paidOnlySprite;
	
	// FLAGS
	public UISprite flagWelcome;
	public UISprite flagCountry;
	public UISprite flagWorld;
	public UISprite flagProfile;
	
	// COUNTRY DETECTION
	public CountryDetection countryDetection;
	
	private UIRoot uiRoot;
	
	// LOCKED
	public GameObject lockedPanel;
	
	// BUY PANEL
	public GameObject buyPanel;
	public UILabel buyLabel;
	
	// BUY PANEL FREE VERSION
	public GameObject buyPanelFreeVersion;
	
	// SUBMIT SCORE PANEL
	public GameObject SubmitScorePanel;
	
	// LEADERBOARD PANEL
	public GameObject LeaderboardPanel;
	private UIGrid leaderboardGrid;
	
	// CAREER PANEL
	public GameObject careerPanel;
	public UILabel championshipName;
	public UIGrid championshipGrid;
	
	public GameObject leaderboardError;
	
	// CAR SELECTION BUTTON
	public GameObject CarSelectionButton;
	
	// TRACKS PANEL
	public GameObject tracksPanel;
	public UISprite trackSprite;
	
	// VEHICLE DATA
	public UIGrid carsGrid;
	public GameObject referenceEntryCar;
	
	// TRACKS DATA
	public UIGrid tracksGrid;
	public GameObject referenceEntryTrack;
	
	// CHAMP DATA
	public UIGrid champsGrid;
	public GameObject referenceEntryChamp;
	
	
	/// <summary>
	/// One card per championship, vehicle and track in the profile grids, created by
	/// LoadPlayerProfile from the reference entries. A slot is only filled while it is still null.
	/// </summary>
	private GameObject[] trackClones = null;
	private GameObject[] champClones = null;
	private GameObject[] carClones = null;
	/// <summary>
	/// Static, so the arrays outlive a scene reload while the objects in them are destroyed with
	/// the old scene. Unity's overloaded null comparison then reports those slots as null, and
	/// LoadLeaderboardClones refills them. The championship array has four fixed slots found by
	/// name.
	/// </summary>
	private static GameObject[] leaderboardClones = new GameObject[LEADERBOARD_CLONES_SIZE];
	private static GameObject[] championshipClones = new GameObject[4];
	/// <summary>
	/// Cache of the local scores for all tracks, filled once from PlayerPrefs. The constructor
	/// argument is only the starting capacity; each local save adds one entry.
	/// </summary>
	private static List<PlayerLocalScore> playersLocalScore = new List<PlayerLocalScore>(LEADERBOARD_CLONES_SIZE);
	
	
	// EXIT PANEL
	public GameObject exitPanel;
	
	// LABELS
	public UILabel carSpecsValues;
	
	// BUTTONS
	public GameObject carSpecsButton;
	public GameObject carDropButton;
	public GameObject careerButton;
	public UISprite nextButton;
	public GameObject raceButton;
	public GameObject changeRimColorButton;
	
	// CHECKBOXES
	public UICheckbox leaderboardLocalChk;
	public UICheckbox leaderboardOnlineWorldChk;
	public UICheckbox leaderboardOnlineCountryChk;
	public UICheckbox freerideChk;
	public UICheckbox raceChk;
	public UICheckbox specsChk;
	public UICheckbox tuningChk;
	
	
	// UI LABELS
	public UILabel playerName;
	public UILabel welcomePlayerName;
	public UILabel totalPoints;
	public UILabel cash;
	public UILabel vehiclesUnlockedLabel;
	public UILabel tracksUnlockedLabel;
	public UILabel champsUnlockedLabel;

	// CURRENT SELECTION
	public GameObject currentVehicle;
	
	// FACEBOOK REWARD
	public UISprite facebook500;
	
	/// <summary>
	/// indexC is the vehicle on show and previousIndexC the one whose model is spawned.
	/// ChangeVehicle rebuilds the model only when they differ, so setting previousIndexC to -1
	/// forces a respawn.
	/// </summary>
	public int indexC;
	private int previousIndexC;
	public int indexT;
	private int previousIndexT;
	public int indexCR;
	public int previousIndexCR;
	/// <summary>
	/// Position of the chosen race inside the current championship, not a global track index. The
	/// arrow handlers reset it to 0 whenever the championship changes.
	/// </summary>
	private int indexInC;
	/// <summary>
	/// Track index used only by the leaderboard. It starts at 1 and the track arrows wrap it within
	/// 1 to tracks.Length - 1, so track 0 never gets a leaderboard.
	/// </summary>
	private int indexLead;
	public int indexBodyColor;
	public int indexRimColor;
	public int indexRim;
	
	/// <summary>
	/// First championship that LoadPlayerProfile finds locked. 0 means none was found, because
	/// championship 0 is never locked there. The race-mode locked message reads it.
	/// </summary>
	private int firstLockedChamp;
	
	// CAMERA SCRIPT
	private OrbitCamera orbitCamera;
	
	// LEADERBOARD
	private Query query;
	private Query trackQuery;
	private Query countryQuery;
	private StorageService storageService ;
	private string dbName ;
	private string collectionName ;
	/// <summary>
	/// Busy flags for leaderboard I/O. While either one is set, FixedUpdate disables the three
	/// leaderboard checkboxes and shows an overlay, and the pagination and track-arrow handlers
	/// ignore clicks.
	/// </summary>
	public bool loading;
	public bool saving;

	// MENU MODE
	private enum Mode  {intro, carSelection, bodyColorSelection, rimSelection, rimColorSelection, trackSelection, careerSelection};
	private Mode mode;
	
	// LOADING SCENE
	private bool nextLevelLoading;

	// AUTHORIZATION FOR BUY
	private bool canBuy;
	
	// CHECK IF ITEM IS OWNED
	private bool owned;
	
	// CHECK IF ITEM IS AVAILABLE ONLY IN PAID VERSION
	private bool onlyInPaidVersion;
	
	// CAREER
	private bool careerMode;
	
	/// <summary>
	/// Counts the first second of FixedUpdate time. Once it passes 1 the loop track is rewound and
	/// unmuted, and the timer stops growing.
	/// </summary>
	private float timer = 0;
	/// <summary>
	/// Zero-based offset of the first leaderboard row shown. It moves in steps of
	/// LEADERBOARD_CLONES_SIZE, so with 10 rows the third page starts at 20.
	/// </summary>
	public int startingPoint = 0;
	#endregion
	
	/// <summary>
	/// Loop counters shared by many methods. The value of i does not survive a call to another
	/// method that loops on it, and AddItemToArray leaves i equal to the old array length.
	/// </summary>
	private int i ;
	private int j ;
	
	/// <summary>
	/// Set by the freeride and race checkboxes and by ChangeTrack. freerideMode is copied onto the
	/// selected track when the level is launched.
	/// </summary>
	private bool freerideMode ;
	private bool raceMode = true;
	
	#region PRIVATE VARIABLES
	/// <summary>
	/// Set when the selection area is dragged, or pressed with more than one touch. A release while
	/// it is true does not buy or launch in the car and customization modes.
	/// </summary>
	public bool drag;
	
	private Drivetrain drivetrain;
	
	/// <summary>
	/// Price of the item on show, written by the change handlers. ShowBuyPanel compares it with
	/// cash, and OnBuyClick deducts it.
	/// </summary>
	public int cost;
	private string costText;
	#endregion
	
	#region INITIAL METHODS
	/// <summary>
	/// The order matters: PersistentData must be found before anything reads it, and Init runs last
	/// so that audio and the lookups are ready. The App42 client is initialized before its storage
	/// service is built, and the database and collection names feed every leaderboard query and
	/// insert.
	/// </summary>
	private void Awake()
	{
		// INITIALIZE APP42 SERVICE API
		App42API.Initialize("YOUR_APP42_API_KEY", "YOUR_APP42_SECRET_KEY");
		dbName = "LEADERBOARD";
		collectionName = "leaderboard";
		storageService = App42API.BuildStorageService() ;
		
		// FIND PERSISTENT DATA
		persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
		
		// FIND COUNTRY DETECTION
		countryDetection = FindObjectOfType(typeof(CountryDetection)) as CountryDetection;
		
		// FIND UI ROOT
		uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
		
		// LOADING BOOL
		persistentData.inGame = false;
		persistentData.guiSplashTexture.texture = null;
		persistentData.guiLoadingTexture.gameObject.SetActive(false);
		persistentData.guiSavingTexture.gameObject.SetActive(false);
		// The splash texture reference is cleared first, so the texture can be released here if
		// nothing else still holds it.
		Resources.UnloadUnusedAssets();

		// AUDIO SETUP
		menuMusicLoop.volume = persistentData.musicVolume;
		menuMusicIntro.volume = persistentData.musicVolume;
		
		menuMusicIntro.playOnAwake = false;
		menuMusicLoop.playOnAwake = false;
		
		// The loop track starts muted and set to repeat. Init schedules it to begin when the intro
		// clip ends, and FixedUpdate unmutes it after the first second.
		menuMusicLoop.mute = true;
		menuMusicLoop.loop = true;

		// INITIALIZE MAIN MENU
		Init();
	}
	
	/// <summary>
	/// Volumes are applied again in Start. ignoreListenerVolume keeps both music sources
	/// independent of AudioListener.volume, which the sounds slider changes.
	/// </summary>
	private void Start()
	{
		
		menuMusicLoop.volume = persistentData.musicVolume;
		menuMusicIntro.volume = persistentData.musicVolume;
		
		menuMusicLoop.ignoreListenerVolume = true;
		menuMusicIntro.ignoreListenerVolume = true;
		
		// The locker's original transform is captured before any mode moves it. Only the scale is
		// restored later, since each Enable method sets the position itself.
		lockerSpritePosition = lockerSprite.transform.localPosition;
		lockerSpriteScale = lockerSprite.transform.localScale;
	}

	/// <summary>
	/// Restores a fixed framing of the car and disables the orbit camera; EnableCarSelection is
	/// what enables it again.
	/// </summary>
	private void ResetOrbitCamera()
	{
		orbitCamera.x = 140.0f;
		orbitCamera.y = 1.5f;
		orbitCamera.pitch = -5.0f;
		orbitCamera.maximumDistance = 3.8f;
		orbitCamera.distance = 3.8f;
		orbitCamera.enabled = false;		
	}
	
	/// <summary>
	/// Called with true from Awake and with false from OnGoBack. false skips reloading the profiles
	/// and re-adding the checkbox handlers, but still resets every panel to the intro state.
	/// </summary>
	private void Init(bool loadProfiles = true)
	{
		persistentData.garageMode = true;
		
		// Ad banners are requested and shown only in the free version.
		if(!persistentData.paidVersion)
		{
			persistentData.RequestBanner();
			persistentData.ShowBanner();
		}

		if(persistentData.shouldPromptLater)
		{
			UniRate.Instance.PromptIfNetworkAvailable();
		}
		
		// The reward button stays visible until the "facebook500" key holds "true". bool.Parse
		// accepts only "true" or "false", in any letter case.
		facebook500.gameObject.SetActive(!bool.Parse(PlayerPrefs.GetString("facebook500", "false")));
		
		// LOCKER
		lockerSprite.gameObject.SetActive(false);
		lockerSprite.color = Color.white;
		paidOnlySprite.gameObject.SetActive(false);
		
		nextLevelLoading = false;
		
		// INITIAL MODE
		mode = Mode.intro;
		
		// SAFETY PHYSICS PAUSE
		Time.timeScale = 1.0f;
		// Time scale and listener pause are reset here in case the scene is entered while the game
		// was paused.
		AudioListener.pause = false;

		// PLAY MUSIC
		if(!menuMusicIntro.isPlaying && !menuMusicLoop.isPlaying)
		{
			// Music starts only when neither track is playing, so a go-back call to Init does not
			// restart it. PlayScheduled queues the loop on the DSP clock to start exactly at the
			// end of the intro clip.
			menuMusicIntro.Play();
			menuMusicLoop.PlayScheduled(AudioSettings.dspTime + menuMusicIntro.clip.length);
		}
		
		// CAMERA COMPONENT
		orbitCamera = Camera.main.GetComponent<OrbitCamera>();
		// The camera reference is taken from the main camera on every Init, and then reset to its
		// fixed framing.
		ResetOrbitCamera();
		
		// ENABLE INTRO SEQUENCE
		if(introSequence != null && !introSequence.IsPlaying)
		{
			introSequence.Play();
		}
		
		// HIDE UNUSED PANEL
		tracksPanel.SetActive(false);
		careerPanel.SetActive(false);
		
		// ACTIVATE START BUTTONS
		if(careerButton != null)
		{
			careerButton.SetActive(true);
		}
		if(raceButton != null)
		{
			raceButton.SetActive(true);
		}
		
		// HIDE MENUS EXEPT INITIAL MENU
		InitialMenu.SetActive(true);
		selectMenu.SetActive(false);
		customizationsMenu.SetActive(false);
		selectLabel.gameObject.SetActive(false);
		itemLabel.gameObject.SetActive(false);
		CarSelectionButton.SetActive(false);
		leftArrow.SetActive(false);
		rightArrow.SetActive(false);		
		
		// HIDE STUFF
		if(carSpecsValues != null)
		{
			carSpecsValues.transform.parent.parent.gameObject.SetActive(false);
		}

		// hide locked messager
		lockedPanel.SetActive(false);
		
		// LOAD PROFILES
		// The vehicles come first: the profile's car cards and count show the owned cars.
		if(loadProfiles)
		{
			// Vehicles are loaded first because LoadVehiclesProfile also spawns the saved car and
			// sets the ownership that LoadPlayerProfile counts.
			LoadVehiclesProfile();
			LoadPlayerProfile();
		}

		// SELECT DEFAULT TRACK
		if(persistentData.selectedTrack == 0)
		{
			// The leaderboard index range starts at 1, so a selected track of 0 is shown as track
			// 1.
			indexLead = 1;
		}
		else
		{
			indexLead = persistentData.selectedTrack;
		}
		
		// The selection indices are taken from PersistentData, so the menu reopens on the last
		// chosen track and championship.
		indexT = persistentData.selectedTrack;
		indexCR = persistentData.selectedChampionship;
		
		careerMode = persistentData.careerMode;
		
		// SET FLAGS
		if(countryDetection.done && countryDetection.countryCode != string.Empty)
		{
			// With a known country the welcome flag is set now. Otherwise the Locate coroutine
			// runs, and FixedUpdate sets the flags once detection is done.
			if(flagWelcome != null)
			{
				flagWelcome.spriteName = countryDetection.countryCode;
			}
		}
		else
		{
			// COUNTRY DETECTION
			StartCoroutine(countryDetection.Locate());
		}

		// HIDE SELECTION NAME LABEL
		selectionNameLabelYLocalPosition = selectionNameLabel.transform.localPosition.y;
		// The resting position is read each Init, before the label is hidden.
		selectionNameLabel.gameObject.SetActive(false);
		
		// LISTEN EVENTS
		// Only on the first Init: a go-back calls Init(false) again, which would add them twice.
		if(loadProfiles)
		{
			leaderboardOnlineWorldChk.onStateChange += OnActivateOnlineWorld;
			leaderboardOnlineCountryChk.onStateChange += OnActivateOnlineCountry;
			leaderboardLocalChk.onStateChange += OnActivateLocal;
			freerideChk.onStateChange += OnActivateFreeride;
			raceChk.onStateChange += OnActivateRace;
		}
	}
	#endregion
	
	#region LOADED SCENE
	/// <summary>
	/// Unity message sent when a scene finishes loading. Flags in PersistentData decide whether to
	/// reopen the career selection and whether to submit the score automatically or ask first.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		// renderScores controls whether a local save reopens the leaderboard afterwards.
		renderScores = persistentData.showLeaderBoardOnLevelLoad;
		
		// SHOW CAREER
		if(persistentData.careerMode)
		{
			OnCareerClick();
		}
		
		// SHOW SUBMIT SCORE
		if(persistentData.submitScore)
		{
			if(persistentData.autoSubmitScore)
			{
				SubmitScore();
			}
			else
			{
				SubmitScorePanel.SetActive(true);
			}
		}
	}
	#endregion
	
	#region LEADERBOARD CALLBACK
	
	#region SUBMIT SCORE
	/// <summary>
	/// A flag sprite's name is used as the country code, and the country name is read from a label
	/// under the same parent. The country leaderboard is reloaded only if it is the tab on show.
	/// Appending string.Empty stores "" rather than null.
	/// </summary>
	private void OnFlagClick(GameObject sender)
	{
		countryDetection.countryCode = sender.GetComponent<UISprite>().spriteName;
		countryDetection.countryName = sender.transform.parent.GetComponentInChildren<UILabel>().text;
		countryDetection.continentName = countryDetection.countryData.GetContinentName(countryDetection.countryCode);
		
		if(LeaderboardPanel.activeInHierarchy && leaderboardOnlineCountryChk.isChecked)
		{
			LoadOnlineLeaderboard(countryDetection.countryCode);
		}
		
		PlayerPrefs.SetString("CountryCode", countryDetection.countryCode + string.Empty);
		PlayerPrefs.Save();
	}
	
	private void SubmitScore()
	{
		SaveLeaderboard();
	}
	#endregion
	
	/// <summary>
	/// The panel is shown first, so the grid and row clones exist before the load fills them.
	/// </summary>
	public void ShowAndRenderLeaderboard()
	{
		ShowLeaderboardPanel();
		LoadLeaderboard();
	}
	#endregion
	
	#region VOLUME CALLBACK
	/// <summary>
	/// The volume sliders only preview volume. OnCancelVolumeChange puts back the values saved in
	/// PersistentData.
	/// </summary>
	private void OnSliderMusicVolumeChange(float stepValue)
	{
		menuMusicIntro.volume = stepValue;
		menuMusicLoop.volume = stepValue;
	}
	
	private void OnSliderSoundsVolumeChange(float stepValue)
	{
		AudioListener.volume = stepValue;
	}
	
	private void OnCancelVolumeChange()
	{
		menuMusicIntro.volume = persistentData.musicVolume;
		menuMusicLoop.volume = persistentData.musicVolume;

		AudioListener.volume = persistentData.soundsVolume;
	}
	#endregion
	
	#region LEADERBOARD ROUTINES
	/// <summary>
	/// Every slot must hold a live object, which means LoadLeaderboardClones has run in this scene;
	/// otherwise SetActive fails on a null slot.
	/// </summary>
	private void HideLeaderboardClones()
	{
		for(i = 0; i < leaderboardClones.Length; i++)
		{
			leaderboardClones[i].SetActive(false);
		}
	}
	
	/// <summary>
	/// Builds the row pool from the grid child named exactly "referenceEntry". Each empty slot gets
	/// a copy named referenceEntry1, referenceEntry2 and so on, which no longer match the
	/// template's name. The template is then destroyed. On later calls the template is gone, and
	/// the pool relies on every slot already being filled.
	/// </summary>
	private void LoadLeaderboardClones()
	{
		if(leaderboardClones == null)
		{
			leaderboardClones = new GameObject[LEADERBOARD_CLONES_SIZE];
		}
		
		GameObject refObject = FindChildByName(leaderboardGrid.transform, "referenceEntry");
		
		for(i = 0; i < leaderboardClones.Length; i++)
		{
			if(leaderboardClones[i] == null)
			{
				leaderboardClones[i] = Instantiate(refObject, Vector3.zero, Quaternion.identity) as GameObject;
				leaderboardClones[i].transform.name = "referenceEntry" + (i + 1);
				// Clones are parented next to the template, and their scale is reset because
				// reparenting can leave a different local scale.
				leaderboardClones[i].transform.parent = refObject.transform.parent;
				leaderboardClones[i].transform.localScale = Vector3.one;
			}
			leaderboardClones[i].SetActive(false);
		}

		if(refObject != null)
		{
			// DestroyImmediate removes the template at once, so the grid reposition below does not
			// lay it out as an extra row.
			DestroyImmediate(refObject);
		}
		
		if(leaderboardGrid != null)
		{
			leaderboardGrid.repositionNow = true;
		}
	}
	
	private void HideChampionshipClones()
	{
		for(i = 0; i < championshipClones.Length; i++)
		{
			championshipClones[i].SetActive(false);
		}
	}
	
	/// <summary>
	/// Unlike the leaderboard pool, nothing is instantiated here. The four children named
	/// referenceEntry1 to referenceEntry4 are looked up in championshipGrid, and a slot stays null
	/// if its child is missing.
	/// </summary>
	private void LoadChampionshipClones()
	{
		for(i = 0; i < championshipClones.Length; i++)
		{
			if(championshipClones[i] == null)
			{
				championshipClones[i] = FindChildByName(championshipGrid.transform, "referenceEntry" + (i + 1));
			}
		}
	}
	
	#endregion
	
	#region EXIT APPLICATION
	/// <summary>
	/// The intro sequence is stopped and all audio paused before the application is asked to quit.
	/// </summary>
	private void ExitApplication()
	{
		if(introSequence != null && introSequence.IsPlaying)
		{
			introSequence.Stop();
		}
		
		AudioListener.pause = true;
		Application.Quit();
	}
	#endregion
	
	#region UPDATE & FIXEDUPDATE
	private void FixedUpdate()
	{
		
		// Runs every physics step. The checkboxes are re-enabled on the first step after both busy
		// flags clear.
		if(loading || saving)
		{
			leaderboardOnlineWorldChk.enabled = false;
			leaderboardOnlineCountryChk.enabled = false;
			leaderboardLocalChk.enabled = false;
		}
		else
		{
			leaderboardOnlineWorldChk.enabled = true;
			leaderboardOnlineCountryChk.enabled = true;
			leaderboardLocalChk.enabled = true;
		}
		
		// SHOW EXIT PANEL
		if(Input.GetKey(KeyCode.Escape))
		{
			// GetKey reports the key while it is held, so the exit panel is reopened on every step
			// during the press.
			exitPanel.SetActive(true);		
		}
		
		// A developer's shortcut to upload the current score: only in the editor.
		if(Application.isEditor && Input.GetKeyDown(KeyCode.A))
		{
			SaveOnlineLeaderboard();
		}
		
		// SET FLAGS
		if(countryDetection.done && countryDetection.countryCode != string.Empty)
		{
			// Flags are refreshed on every step because country detection can finish at any time
			// after Init.
			if(flagWelcome != null)
			{
				flagWelcome.spriteName = countryDetection.countryCode;
			}
			
			if(flagProfile != null)
			{
				flagProfile.spriteName = countryDetection.countryCode;
			}
			
			if(flagCountry != null)
			{
				flagCountry.spriteName = countryDetection.countryCode;
			}
		}
		
		// CHECK GUIS
		if(loading || nextLevelLoading)
		{
			// Loading takes priority: if loading and saving are both set, only the loading overlay
			// is switched on.
			persistentData.guiLoadingTexture.gameObject.SetActive(true);
		}
		else if(saving)
		{
			persistentData.guiSavingTexture.gameObject.SetActive(true);
		}
		else
		{
			persistentData.guiSavingTexture.gameObject.SetActive(false);
			persistentData.guiLoadingTexture.gameObject.SetActive(false);
		}
		
		// The cash label is hidden while either overlay is active. It reads the activeSelf values
		// that were just set above.
		cashLabel.gameObject.SetActive(!persistentData.guiSavingTexture.gameObject.activeSelf && !persistentData.guiLoadingTexture.gameObject.activeSelf);
		
		// TOGGLE MUSIC
		if(timer < 1.0f)
		{
			// Because the timer stops growing once it passes 1, the unmute runs exactly once. With
			// a 0.02 s step, the 51st step brings it to 1.02.
			timer += Time.deltaTime;
			if(timer > 1.0f)
			{
				menuMusicLoop.timeSamples = 0;
				menuMusicLoop.mute = false;
			}
		}
	}
	#endregion
	
	#region FREERIDE & RACE CHECKBOX

	/// <summary>
	/// An unchecked event is ignored. The two modes swap only when a box becomes checked.
	/// </summary>
	private void OnActivateFreeride(bool isActive)
	{
		if(isActive)
		{
			freerideMode = true;
			raceMode = false;
		}
	}
	
	private void OnActivateRace(bool isActive)
	{
		if(isActive)
		{
			freerideMode = false;
			raceMode = true;
		}
	}
	
	#region CHECKBOX
	
	private void OnActivateOnlineWorld(bool isActive)
	{
		// Switching leaderboard source always starts again from the first page.
		startingPoint = 0;
		// check if was activate or deactivate
		if(isActive)
		{
			flagWorld.color = Color.white;
			HideLeaderboardClones();
			LoadOnlineLeaderboard(string.Empty);
		}
		else
		{
			// Multiplying white by 0.5 halves every channel, alpha included, so the unchecked flag
			// is drawn dim and half transparent.
			flagWorld.color = Color.white * 0.5f;
		}
	}
		
	private void OnActivateOnlineCountry(bool isActive)
	{
		startingPoint = 0;
		// check if was activate or deactivate
		if(isActive)
		{
			flagCountry.color = Color.white;
			HideLeaderboardClones();
			LoadOnlineLeaderboard(countryDetection.countryCode);
		}
		else
		{
			flagCountry.color = Color.white * 0.5f;
		}
	}
	
	private void OnActivateLocal(bool isActive)
	{
		startingPoint = 0;
		// check if was activate or deactivate
		if(isActive)
		{
			HideLeaderboardClones();
			LoadLocalLeaderboard();
		}
	}
	
	#endregion
	
	#region LEADERBOARD PANEL CALLBACK
	/// <summary>
	/// Resets the leaderboard to its defaults: rows hidden, label back at its resting height, track
	/// 1, first page. renderScores is cleared so that later local saves do not reopen the panel.
	/// </summary>
	private void CloseLeaderboardPanel()
	{
		HideLeaderboardClones();
				
		renderScores = false;
		loading = false;
		
		// HIDE TRACK NAME
		selectionNameLabel.transform.localPosition = new Vector3(selectionNameLabel.transform.localPosition.x, selectionNameLabelYLocalPosition, selectionNameLabel.transform.localPosition.z);
		selectionNameLabel.gameObject.SetActive(false);
		selectionNameLabel.text = string.Empty;
		
		// HIDE PANEL
		LeaderboardPanel.SetActive(false);
		
		// RESET SELECTION AND STARTING POINT
		indexLead = 1;
		startingPoint = 0;
	}
	
	/// <summary>
	/// Sets up the panel before any rows are loaded. leaderboardGrid is taken here, and
	/// LoadLeaderboardClones and the render methods depend on it.
	/// </summary>
	private void ShowLeaderboardPanel()
	{
		HideAdMobBanner();
		// Flags
		if(flagCountry != null && countryDetection.done && countryDetection.countryCode != string.Empty)
		{
			flagCountry.spriteName = countryDetection.countryCode;
		}
		
		// SHOW TRACK NAME
		selectionNameLabel.transform.localPosition = new Vector3(selectionNameLabel.transform.localPosition.x, leadTrackNamePosition.transform.localPosition.y, selectionNameLabel.transform.localPosition.z);
		selectionNameLabel.gameObject.SetActive(true);
		selectionNameLabel.text = persistentData.tracks[indexLead].name;
		
		// SHOW PANEL
		LeaderboardPanel.SetActive(true);
		leaderboardGrid = LeaderboardPanel.GetComponentInChildren<UIGrid>();
		
		LoadLeaderboardClones();
	}
	
	/// <summary>
	/// Checking the right box lets that box's state-change handler do the load. When it is already
	/// checked, the load is called directly instead.
	/// </summary>
	private void LoadLeaderboard()
	{
		if(persistentData.leaderboardOnlineWorld)
		{
			if(!leaderboardOnlineWorldChk.isChecked)
			{
				leaderboardOnlineWorldChk.isChecked = true;
			}
			else
			{
				LoadOnlineLeaderboard(string.Empty);
			}
		}
		else
		{
			if(!leaderboardLocalChk.isChecked)
			{
				leaderboardLocalChk.isChecked = true;
			}
			else
			{
				LoadLocalLeaderboard();
			}
		}
	}
	
	/// <summary>
	/// The same PersistentData flag that picks the displayed source also picks where the score is
	/// saved.
	/// </summary>
	private void SaveLeaderboard()
	{
		if(persistentData.leaderboardOnlineWorld)
		{
			SaveOnlineLeaderboard();
		}
		else
		{
			SaveLocalLeaderboard();
		}
	}
	#endregion

	#region LOCAL LEADERBOARD
	public void LoadLocalLeaderboard()
	{
		// The whole local load runs in this one call, so the busy flag is set and cleared before
		// FixedUpdate can see it.
		loading = true;
		ReadLocalLeaderboard();
		RenderListLeaderboard(playersLocalScore);
		loading = false;
	}
	
	/// <summary>
	/// Fills the score cache from the stored keys, or refreshes it in place. A save reads them
	/// first too, so the stored scores are kept when it rewrites every key.
	/// </summary>
	private void ReadLocalLeaderboard()
	{
		if(playersLocalScore.Count == 0)
		{
			// Keys are numbered from 0. Reading stops at the first index whose playerName is
			// empty, so any entries after a gap are not loaded.
			for(i = 0; PlayerPrefs.GetString("playerName" + i, string.Empty) != string.Empty; i++)
			{
				PlayerLocalScore playerLocalScore;
				
				playerLocalScore = new PlayerLocalScore();

				playerLocalScore.playerName = PlayerPrefs.GetString("playerName" + i);
				playerLocalScore.trackName = PlayerPrefs.GetString("trackName" + i);
				playerLocalScore.trackTime = PlayerPrefs.GetString("trackTime" + i);
				playerLocalScore.trackPoints = PlayerPrefs.GetInt("trackPoints" + i);
				playerLocalScore.selectedVehicle = PlayerPrefs.GetInt("selectedVehicle" + i);
				playerLocalScore.countryCode = PlayerPrefs.GetString("countryCode" + i);
				playerLocalScore.createTime = PlayerPrefs.GetString("createTime" + i);
				
				playersLocalScore.Add(playerLocalScore);
			}
		}
		else
		{
			// A refresh re-reads only the first Count indices and never adds entries beyond what
			// is already cached.
			for(i = 0; i < playersLocalScore.Count; i++)
			{
				PlayerLocalScore playerLocalScore = playersLocalScore[i];
				
				playerLocalScore.playerName = PlayerPrefs.GetString("playerName" + i);
				playerLocalScore.trackName = PlayerPrefs.GetString("trackName" + i);
				playerLocalScore.trackTime = PlayerPrefs.GetString("trackTime" + i);
				playerLocalScore.trackPoints = PlayerPrefs.GetInt("trackPoints" + i);
				playerLocalScore.selectedVehicle = PlayerPrefs.GetInt("selectedVehicle" + i);
				playerLocalScore.countryCode = PlayerPrefs.GetString("countryCode" + i);
				playerLocalScore.createTime = PlayerPrefs.GetString("createTime" + i);
				
				// PlayerLocalScore is a struct, so the copy taken above is changed and then stored
				// back at index i. Without this write the list would keep the old values.
				playersLocalScore[i] = playerLocalScore;
			}
		}
	}
	
	/// <summary>
	/// Appends the current track result, sorts the whole list by points (highest first), and
	/// rewrites every numbered key from 0. For example, stored 300 and 100 plus a new 200 becomes
	/// keys 0 = 300, 1 = 200, 2 = 100. List.Sort is not stable, so equal scores may swap places.
	/// </summary>
	public void SaveLocalLeaderboard()
	{
		saving = true;
		ReadLocalLeaderboard();
		
		PlayerLocalScore playerLocalScore;
		
		playerLocalScore = new PlayerLocalScore();
		
		playerLocalScore.playerName = persistentData.playerName;
		// trackName actually holds the track id, which is what RenderListLeaderboard filters on.
		playerLocalScore.trackName = persistentData.tracks[indexLead].id;
		playerLocalScore.trackTime = persistentData.tracks[indexLead].time;
		playerLocalScore.trackPoints = (int)persistentData.tracks[indexLead].points;
		playerLocalScore.selectedVehicle = persistentData.selectedVehicle;
		playerLocalScore.countryCode = countryDetection.countryCode;
		// The date is kept as MM-dd-yyyy text, the same format RenderJSONLeaderboard shows for
		// online rows.
		playerLocalScore.createTime = System.DateTime.Now.ToString("MM-dd-yyyy");
		
		playersLocalScore.Add(playerLocalScore);
		
		playersLocalScore.Sort((PlayerLocalScore x, PlayerLocalScore y) => y.trackPoints.CompareTo(x.trackPoints));
		
		for(i = 0; i < playersLocalScore.Count; i++)
		{
			PlayerPrefs.SetString("playerName" + i, playersLocalScore[i].playerName);
			PlayerPrefs.SetString("trackName" + i, playersLocalScore[i].trackName);
			PlayerPrefs.SetString("trackTime" + i, playersLocalScore[i].trackTime);
			PlayerPrefs.SetInt("trackPoints" + i, playersLocalScore[i].trackPoints);
			PlayerPrefs.SetInt("selectedVehicle" + i, playersLocalScore[i].selectedVehicle);
			PlayerPrefs.SetString("countryCode" + i, playersLocalScore[i].countryCode);
			PlayerPrefs.SetString("createTime" + i, playersLocalScore[i].createTime);
		}
		
		PlayerPrefs.Save();
		
		// The leaderboard reopens only if renderScores was left on.
		if(renderScores)
		{
			ShowAndRenderLeaderboard();
		}
		
		saving = false;
	}
	
	/// <summary>
	/// One stored local score. A value type, so copies taken from the list have to be written back.
	/// </summary>
	private struct PlayerLocalScore
	{
		public string playerName;
		public string trackName;
		public string trackTime;
		public int trackPoints;
		public int selectedVehicle;
		public string countryCode;
		public string createTime;
	}
	#endregion
	
	#region ONLINE LEADERBOARD
	/// <summary>
	/// Filters on the current leaderboard track's id, and also on countryCode when a code is given;
	/// an empty code means the world list. The request completes asynchronously through
	/// UnityLoadingCallBack, and loading is not cleared in this method.
	/// </summary>
	public void LoadOnlineLeaderboard(string countryCode = "")
	{
		loading = true;
		trackQuery = QueryBuilder.Build("trackId",persistentData.tracks[indexLead].id, Operator.EQUALS);
		if(countryCode != string.Empty)
		{
			countryQuery = QueryBuilder.Build("countryCode",countryCode, Operator.EQUALS);
			query = QueryBuilder.CompoundOperator(trackQuery, Operator.AND, countryQuery);
		}
		else
		{
			query = trackQuery;
		}
		
		// Turns on App42 SDK debug logging for each request.
		App42Log.SetDebug(true);
		// One page is a row for each leaderboard clone, and the pagination handlers step by as many.
		// The results come back sorted by score, highest first.
		storageService.FindDocsWithQueryPagingOrderBy( dbName, collectionName,query,LEADERBOARD_CLONES_SIZE,
                                                            startingPoint,"score",OrderByType.DESCENDING,
		new UnityLoadingCallBack(this));
	}
	
	/// <summary>
	/// Field names must match the query side: "trackId" and "countryCode" are filtered on and
	/// "score" is ordered by. The insert completes through UnitySavingCallBack, and saving is not
	/// cleared in this method.
	/// </summary>
	public void SaveOnlineLeaderboard()
	{
		saving = true;
		var data = new Dictionary<string, object>();
      	data.Add("playerName", persistentData.playerName);
		data.Add("trackId", persistentData.tracks[indexLead].id);
		data.Add("trackTime", persistentData.tracks[indexLead].time);
		data.Add("score", persistentData.tracks[indexLead].points);
		data.Add("vehicle", persistentData.selectedVehicle);
		data.Add("countryCode", countryDetection.countryCode);
		data.Add("appId", persistentData.appId);
		
		storageService.InsertJSONDocument(dbName, collectionName, data,new UnitySavingCallBack(this));
	}
	
	#endregion
	
	#region RENDER LEADERBOARD
	/// <summary>
	/// Shows one page of the locally cached scores for the leaderboard track. Rows are drawn from
	/// startingPoint onward, up to the size of the pool. Ranks count positions in the filtered
	/// list, so they start at 1 for each track.
	/// </summary>
	private void RenderListLeaderboard(List<PlayerLocalScore> localScores)
	{
		// HIDE ALL CLONES
		HideLeaderboardClones();
		
		// FILTER SCORES BY TRACK ID
		List<PlayerLocalScore> playerLocalScoreFiltered = localScores.FindAll(x => x.trackName == persistentData.tracks[indexLead].id);
		
		// RETURN TO PREVIOUS PAGE IF WE ARE OUT OF BOUNCE
		if(startingPoint >= playerLocalScoreFiltered.Count)
		{
			// A page past the end steps back one page. For example, with 23 scores, a
			// startingPoint of 30 becomes 20 and rows 21 to 23 are shown.
			startingPoint-=LEADERBOARD_CLONES_SIZE;
		}
		
		// LIMIT ITS VALUE TO 0
		if(startingPoint < 0)
		{
			// With no scores at all, startingPoint drops from 0 to -10 and is clamped back to 0,
			// so no rows are shown.
			startingPoint = 0;
		}
		
		// RENDER
	   	for(i = startingPoint; i < playerLocalScoreFiltered.Count && i - startingPoint < leaderboardClones.Length; i++)
		{			
			// i - startingPoint maps the list position onto a pool slot, so a startingPoint of 10
			// draws entry 10 into slot 0.
			GameObject entry = leaderboardClones[i - startingPoint];
			entry.SetActive(true);
			
			FindChildByName(entry.transform,"labelRank").GetComponent<UILabel>().text = (i+1) + string.Empty;
			FindChildByName(entry.transform,"labelUsername").GetComponent<UILabel>().text = playerLocalScoreFiltered[i].playerName;
			
			UISprite spriteCar = FindChildByName(entry.transform,"spriteCar").GetComponent<UISprite>(); 
			// The stored vehicle index picks the icon sprite, named CarIcon_ plus the vehicle
			// name.
			spriteCar.spriteName = "CarIcon_" + persistentData.vehicles[playerLocalScoreFiltered[i].selectedVehicle].name;
			spriteCar.MakePixelPerfect();
			
			FindChildByName(entry.transform,"labelTime").GetComponent<UILabel>().text = playerLocalScoreFiltered[i].trackTime;
			FindChildByName(entry.transform,"labelPoints").GetComponent<UILabel>().text = playerLocalScoreFiltered[i].trackPoints + string.Empty;
			Debug.Log(playerLocalScoreFiltered[i].countryCode);
			// An empty country code gets the "XX" sprite. Any other code goes through
			// countryData.ParseCountryCode for the sprite name.
			if(playerLocalScoreFiltered[i].countryCode != string.Empty)
			{
				FindChildByName(entry.transform,"SpriteFlag").GetComponent<UISprite>().spriteName = countryDetection.countryData.ParseCountryCode(playerLocalScoreFiltered[i].countryCode);
			}
			else
			{
				FindChildByName(entry.transform,"SpriteFlag").GetComponent<UISprite>().spriteName = "XX";
			}
			FindChildByName(entry.transform,"labelDate").GetComponent<UILabel>().text = playerLocalScoreFiltered[i].createTime;
		}
		
		if(leaderboardGrid != null)
		{
			leaderboardGrid.repositionNow = true;
		}
	}

	/// <summary>
	/// Searches only the direct children of parent, by exact name, and returns the first match or
	/// null. Deeper descendants are not searched.
	/// </summary>
	private GameObject FindChildByName(Transform parent, string name)
	{
	    foreach(Transform t in parent)
	    {
	        if (t.gameObject.name == name)
	            return t.gameObject;
	    }
	    return null;
	}
	
	/// <summary>
	/// Fills rows from one page of App42 JSON documents. Each document is parsed from its JSON
	/// text, and the fields are converted to strings by appending string.Empty.
	/// </summary>
	public void RenderJSONLeaderboard(IList<Storage.JSONDocument> scores)
	{
		HideLeaderboardClones();
		
		for(i = 0; i < scores.Count && i < leaderboardClones.Length; i++)
		{
			JObject json = JSON.Parse(scores[i].GetJsonDoc ());
			leaderboardClones[i].SetActive(true);

			// The server returns only the requested page, so the rank adds startingPoint. For
			// example, startingPoint 10 and i = 0 gives rank 11.
			FindChildByName(leaderboardClones[i].transform,"labelRank").GetComponent<UILabel>().text = (startingPoint+ (i+1)) + string.Empty;
			FindChildByName(leaderboardClones[i].transform,"labelUsername").GetComponent<UILabel>().text = json["playerName"] + string.Empty;
			UISprite spriteCar = FindChildByName(leaderboardClones[i].transform,"spriteCar").GetComponent<UISprite>(); 
			int vehicleIndex;
			// The icon changes only when "vehicle" parses as an integer within the vehicles array.
			// Otherwise the row keeps whatever sprite it had before.
			if(int.TryParse(json["vehicle"] + string.Empty, out vehicleIndex) && vehicleIndex >= 0 && vehicleIndex < persistentData.vehicles.Length)
			{
				spriteCar.spriteName = "CarIcon_" + persistentData.vehicles[vehicleIndex].name;
			}
			spriteCar.MakePixelPerfect();
			FindChildByName(leaderboardClones[i].transform,"labelTime").GetComponent<UILabel>().text = json["trackTime"] + string.Empty;
			FindChildByName(leaderboardClones[i].transform,"labelPoints").GetComponent<UILabel>().text = json["score"] + string.Empty;
			
			if(json["countryCode"] != string.Empty)
			{
				FindChildByName(leaderboardClones[i].transform,"SpriteFlag").GetComponent<UISprite>().spriteName = countryDetection.countryData.ParseCountryCode(json["countryCode"] + string.Empty);
			}
			else
			{
				FindChildByName(leaderboardClones[i].transform,"SpriteFlag").GetComponent<UISprite>().spriteName = "XX";
			}
			try
			{
				// The date comes from the document's "createdAt" field, or from the document's own
				// creation time when that field is empty.
				string createdAt  = json["createdAt"];
				if(createdAt == string.Empty || createdAt == null)
				{
					createdAt = scores[i].GetCreatedAt();
				}
				// Parsed with en-US rules and shown as MM-dd-yyyy. A parse failure is logged, and
				// the row keeps its previous date text.
				DateTime createdDate = DateTime.Parse(createdAt + string.Empty, System.Globalization.CultureInfo.CreateSpecificCulture( "en-US" ));
				FindChildByName(leaderboardClones[i].transform,"labelDate").GetComponent<UILabel>().text = createdDate.ToString("MM-dd-yyyy");
			}
			catch(Exception e)
			{
				Debug.LogError(e);
			}
		}
		
		if(leaderboardGrid != null)
		{
			leaderboardGrid.repositionNow = true;
		}
	}
	#endregion
	
	#region LEADERBOARD PAGINATION
	/// <summary>
	/// Moves one page back and reloads from the source whose box is checked. At the first page, the
	/// value clamps back to 0 and nothing is reloaded: 0 becomes -10 then 0 with no reload, while
	/// 10 becomes 0 and reloads.
	/// </summary>
	private void OnPreviousPageLeadTrackClick()
	{
		if(!loading && !saving)
		{
			startingPoint -= LEADERBOARD_CLONES_SIZE;
			
			if(startingPoint < 0)
			{
				startingPoint = 0;
			}
			else
			{
				if(leaderboardOnlineWorldChk.isChecked)
				{
					LoadOnlineLeaderboard(string.Empty);
				}
				else if(leaderboardOnlineCountryChk.isChecked)
				{
					LoadOnlineLeaderboard(countryDetection.countryCode);
				}
				else
				{
					LoadLocalLeaderboard();
				}
			}
		}
	}
	
	/// <summary>
	/// Always moves forward one page and reloads. For local scores, RenderListLeaderboard steps
	/// back again if the new page starts past the end.
	/// </summary>
	private void OnNextPageLeadTrackClick()
	{
		if(!loading && !saving)
		{
			startingPoint += LEADERBOARD_CLONES_SIZE;
			if(leaderboardOnlineWorldChk.isChecked)
			{
				LoadOnlineLeaderboard(string.Empty);
			}
			else if(leaderboardOnlineCountryChk.isChecked)
			{
				LoadOnlineLeaderboard(countryDetection.countryCode);
			}
			else
			{
				LoadLocalLeaderboard();
			}
		}
	}
	#endregion

	#region LEADERBOARD TRACK SELECTION
	/// <summary>
	/// Moves to the previous leaderboard track, skipping index 0. With 5 tracks, index 1 wraps to
	/// 4. The name label is updated before the rows reload.
	/// </summary>
	private void OnLeftTrackClick()
	{
		if(!loading && !saving)
		{
			indexLead--;
			if(indexLead < 1)
			{
				indexLead = persistentData.tracks.Length - 1;
			}
			selectionNameLabel.text = persistentData.tracks[indexLead].name;
			
			if(leaderboardOnlineWorldChk.isChecked)
			{
				HideLeaderboardClones();
				LoadOnlineLeaderboard(string.Empty);
			}
			else if (leaderboardOnlineCountryChk.isChecked)
			{
				HideLeaderboardClones();
				LoadOnlineLeaderboard(countryDetection.countryCode);
			}
			else
			{
				HideLeaderboardClones();
				LoadLocalLeaderboard();
			}
		}
	}
	
	/// <summary>
	/// Moves to the next leaderboard track. With 5 tracks, index 4 wraps back to 1.
	/// </summary>
	private void OnRightTrackClick()
	{
		if(!loading && !saving)
		{
			indexLead++;
			if(indexLead > persistentData.tracks.Length - 1)
			{
				indexLead = 1;
			}
			selectionNameLabel.text = persistentData.tracks[indexLead].name;
			
			if(leaderboardOnlineWorldChk.isChecked)
			{
				HideLeaderboardClones();
				LoadOnlineLeaderboard(string.Empty);
			}
			else if(leaderboardOnlineCountryChk.isChecked)
			{
				HideLeaderboardClones();
				LoadOnlineLeaderboard(countryDetection.countryCode);
			}
			else
			{
				HideLeaderboardClones();
				LoadLocalLeaderboard();
			}
		}
	}
	#endregion
	#endregion

	
	#region ADD ITEM TO ARRAY
	/// <summary>
	/// Returns a new array one element longer with the item at the end; the caller must assign the
	/// result. The copy loop uses the shared counter i.
	/// </summary>
	public T[] AddItemToArray<T>(T[] original, T itemToAdd)
	{
		
		T[] temp = new T[original.Length + 1];
		
		for (i = 0; i < original.Length; i++)
			temp[i] = original[i];
		
		temp[temp.Length - 1] = itemToAdd;
		
		return temp;
	}
	#endregion
	
	#region LEFT, MIDDLE AND RIGHT CLICK
	private void OnLeftClick()
	{
		// In every mode the index wraps from the first entry to the last. A car change also
		// respawns the model through OnChangeVehicleClick and drops it.
		if(mode == Mode.carSelection)
		{
			indexC--;
			if (indexC < 0)
			{
				indexC = persistentData.vehicles.Length-1;
			}
			OnChangeVehicleClick();
			DropCar();
		}
		else if(mode == Mode.bodyColorSelection)
		{
			indexBodyColor--;
			if (indexBodyColor < 0)
			{
				indexBodyColor = persistentData.vehicles[indexC].bodyColors.Length-1;
			}
			OnChangeBodyColorClick();
		}
		else if(mode == Mode.rimSelection)
		{
			indexRim--;
			if (indexRim < 0)
			{
				indexRim = persistentData.rims.Length-1;
			}
			OnChangeRimClick();
		}
		else if(mode == Mode.rimColorSelection)
		{
			indexRimColor--;
			if (indexRimColor < 0)
			{
				indexRimColor = persistentData.rimColors.Length-1;
			}
			OnChangeRimColorClick();
		}
		else if(mode == Mode.trackSelection)
		{
			previousIndexT = indexT;
			indexT--;
			if(indexT < 0)
			{
				indexT = persistentData.tracks.Length-1;
			}
			ChangeTrack(indexT, previousIndexT);
		}
		else if(mode == Mode.careerSelection)
		{
			previousIndexCR = indexCR;
			indexCR--;
			if(indexCR < 0)
			{
				indexCR = persistentData.championships.Length-1;
			}
			// A new championship always opens on its first race.
			indexInC = 0;
			ChangeChampionship(indexCR, previousIndexCR);			
		}
	}
	
	/// <summary>
	/// The mirror of OnLeftClick: each index wraps from the last entry back to 0.
	/// </summary>
	private void OnRightClick()
	{
		if(mode == Mode.carSelection)
		{
			indexC++;
			if(indexC > persistentData.vehicles.Length-1)
			{
				indexC = 0;
			}
			OnChangeVehicleClick();
			DropCar();
		}
		else if(mode == Mode.bodyColorSelection)
		{
			indexBodyColor++;
			if (indexBodyColor > persistentData.vehicles[indexC].bodyColors.Length-1)
			{
				indexBodyColor = 0;
			}
			OnChangeBodyColorClick();
		}
		else if(mode == Mode.rimSelection)
		{
			indexRim++;
			if (indexRim > persistentData.rims.Length-1)
			{
				indexRim = 0;
			}
			OnChangeRimClick();
		}
		else if(mode == Mode.rimColorSelection)
		{
			indexRimColor++;
			if (indexRimColor > persistentData.rimColors.Length-1)
			{
				indexRimColor = 0;
			}
			OnChangeRimColorClick();
		}
		else if(mode == Mode.trackSelection)
		{
			previousIndexT = indexT;
			indexT++;
			if(indexT > persistentData.tracks.Length -1)
			{
				indexT = 0;
			}
			ChangeTrack(indexT, previousIndexT);
		}
		else if(mode == Mode.careerSelection)
		{
			previousIndexCR = indexCR;
			indexCR++;
			if(indexCR > persistentData.championships.Length -1)
			{
				indexCR = 0;
			}
			indexInC = 0;
			ChangeChampionship(indexCR, previousIndexCR);
		}
	}
	
	/// <summary>
	/// Switches to rim browsing and previews the rim at indexRim. From car selection with the car
	/// still locked, it shows the full-version panel or a locked message instead. onlyInPaidVersion
	/// is whatever the last vehicle, track or championship change set.
	/// </summary>
	private void OnChangeRimClick()
	{
		if(mode == Mode.carSelection && lockerSprite.gameObject.activeSelf)
		{
			if(onlyInPaidVersion && !persistentData.paidVersion)
			{
				ShowBuyPanelFreeVersion();
			}
			else
			{
				lockedPanel.SetActive(true);
				
				UILabel lockedPanelLabel =lockedPanel.GetComponentInChildren<UILabel>();
				lockedPanelLabel.text = "Locked\n\n";
				lockedPanelLabel.text += "Buy this car before applying any customization to it\n";
			}
		}
		else
		{
			mode = Mode.rimSelection;
			orbitCamera.stopRotation = true;
			selectLabel.text = "Select Rim";

			// Sets owned, and for an owned rim also points selectedRim at it, before the button
			// and price are chosen.
			UpdateRimStatus();
			
			if(!owned)
			{
				nextButton.spriteName = "buyIcon";	
	            lockerSprite.gameObject.SetActive(true);

				changeRimColorButton.gameObject.SetActive(false);
				
				// An unowned rim hides the rim colour button and shows its price. An owned rim
				// sets cost to 0.
				cost = persistentData.rims[indexRim].cost;
				costText = "Buy for " + cost + "$";
			}
			else
			{	
				nextButton.spriteName = "GO_button";
				lockerSprite.gameObject.SetActive(false);
				
				changeRimColorButton.gameObject.SetActive(true);
				
				cost = 0;
				costText = "Available";
			}
			
			cashLabel.text = "Cash: " + persistentData.cash + "$";
			itemLabel.text = persistentData.rims[indexRim].name + " (" + costText + ")";
			selectionNameLabel.text = persistentData.rims[indexRim].name + "\n" + costText;
			
			persistentData.ChangeRim(currentVehicle, indexRim);
			// Puts the other aspects (vehicle, body colour, rim colour) back to their saved
			// values. The rim itself is left as previewed, because the mode is now rimSelection.
			UpdateSelections();
			
			// Runs last so the preview shows the rim's default colour when the rim is unowned, or
			// the saved colour of the owned rim.
			ResetRimColor();
		}
	}
	
	/// <summary>
	/// Searches the vehicle's owned rims for the catalogue index indexRim. On a match it sets owned
	/// and makes that entry the selected rim. With no match, selectedRim keeps its old value.
	/// </summary>
	private void UpdateRimStatus()
	{
		owned = false;
		for(i = 0; i < persistentData.vehicles[indexC].ownedRims.Length; i++)
		{
			if(persistentData.vehicles[indexC].ownedRims[i].indexRim == indexRim)
			{	
				owned = true;
				persistentData.vehicles[indexC].selectedRim = i;
				changeRimColorButton.gameObject.SetActive(true);
			}
		}
	}
	
	private void ResetRimColor()
	{
		// An unowned rim being previewed shows its catalogue default colour.
		if(lockerSprite.gameObject.activeSelf  && mode == Mode.rimSelection) // CURRENT EVALUATION
		{
			persistentData.ChangeRimColor(persistentData.rims[indexRim].indexColor);
		}
		else
		{
			// indexColors is a comma-separated list of owned colour indices, and selectedRimColor
			// is a position in that list. For "2,5,7" with selectedRimColor 1, the colour is 5.
			string[] colors = persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].indexColors.Split(new Char [] {','});
			indexRimColor =	int.Parse(colors[persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].selectedRimColor]);
			persistentData.ChangeRimColor(indexRimColor);
		}
	}
	
	/// <summary>
	/// Same gate as rim browsing. It then previews rimColors[indexRimColor] on the selected owned
	/// rim and shows whether that colour is owned for it.
	/// </summary>
	private void OnChangeRimColorClick()
	{
		if(mode == Mode.carSelection && lockerSprite.gameObject.activeSelf)
		{
			if(onlyInPaidVersion && !persistentData.paidVersion)
			{
				ShowBuyPanelFreeVersion();
			}
			else
			{
				lockedPanel.SetActive(true);
				
				UILabel lockedPanelLabel =lockedPanel.GetComponentInChildren<UILabel>();
				lockedPanelLabel.text = "Locked\n\n";
				lockedPanelLabel.text += "Buy this car before applying any customization to it\n";
			}
		}
		else
		{
		
			mode = Mode.rimColorSelection;
			orbitCamera.stopRotation = true;
			selectLabel.text = "Select Rim Color";
			
			UpdateRimColorStatus();
			
			if(!owned)
			{
				nextButton.spriteName = "buyIcon";
				lockerSprite.gameObject.SetActive(true);

				cost = persistentData.rimColors[indexRimColor].cost;
				costText = "Buy for " + cost + "$";
			}
			else
			{	
				nextButton.spriteName = "GO_button";
				lockerSprite.gameObject.SetActive(false);
				
				costText = "Available";
			}
			
			cashLabel.text = "Cash: " + persistentData.cash + "$";
			itemLabel.text = persistentData.rimColors[indexRimColor].name + " (" + costText + ")";
			selectionNameLabel.text = persistentData.rimColors[indexRimColor].name + "\n" + costText;
			
			persistentData.ChangeRimColor(indexRimColor);
			UpdateSelections();
		}
	}
	
	/// <summary>
	/// Ownership means the colour index appears in the selected owned rim's list. For list "2,5,7"
	/// and indexRimColor 7, owned becomes true and selectedRimColor becomes 2.
	/// </summary>
	private void UpdateRimColorStatus()
	{
		owned = false;
		string[] colors = persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].indexColors.Split(new Char [] {','});
		for(i = 0; i < colors.Length; i++)
		{
			if(int.Parse(colors[i]) == indexRimColor)
			{	
				owned = true;
				persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].selectedRimColor = i;
			}
		}
	}
	
	/// <summary>
	/// Same gate as the other customizations. The body colour is previewed on the model whether or
	/// not it is owned, but only an owned colour becomes the vehicle's selected body colour.
	/// </summary>
	private void OnChangeBodyColorClick()
	{
		if(mode == Mode.carSelection && lockerSprite.gameObject.activeSelf)
		{
			if(onlyInPaidVersion && !persistentData.paidVersion)
			{
				ShowBuyPanelFreeVersion();
			}
			else
			{
				lockedPanel.SetActive(true);
				
				UILabel lockedPanelLabel =lockedPanel.GetComponentInChildren<UILabel>();
				lockedPanelLabel.text = "Locked\n\n";
				lockedPanelLabel.text += "Buy this car before applying any customization to it\n";
				
			}
		}
		else
		{
			mode = Mode.bodyColorSelection;
			// Unlike the rim modes, body colour browsing leaves the camera rotating.
			orbitCamera.stopRotation = false;
			selectLabel.text = "Select Body Color";
		
			if(!persistentData.vehicles[indexC].bodyColors[indexBodyColor].owned)
			{
				nextButton.spriteName = "buyIcon";
	            lockerSprite.gameObject.SetActive(true);

				cost = persistentData.vehicles[indexC].bodyColors[indexBodyColor].cost;
				costText = "Buy for " + cost + "$";
			}
			else
			{
				persistentData.vehicles[indexC].selectedBodyColor = indexBodyColor;

				nextButton.spriteName = "GO_button";
				lockerSprite.gameObject.SetActive(false);
				
				costText = "Available";
			}
			cashLabel.text = "Cash: " + persistentData.cash + "$";
			itemLabel.text = persistentData.vehicles[indexC].bodyColors[indexBodyColor].name + " (" + costText + ")";
			selectionNameLabel.text = persistentData.vehicles[indexC].bodyColors[indexBodyColor].name + "\n" + costText;
			persistentData.ChangeBodyColor(currentVehicle, indexBodyColor, indexC);
			
			UpdateSelections();
		}
	}
	
	/// <summary>
	/// Shows the vehicle at indexC, spawns it if needed, and sets the buy or go button. Only an
	/// owned vehicle becomes persistentData.selectedVehicle.
	/// </summary>
	private void OnChangeVehicleClick()
	{
		mode = Mode.carSelection;
		orbitCamera.stopRotation = false;
		selectLabel.text = "Select Car";
		
		lockerSprite.color = Color.white;

		if(!persistentData.vehicles[indexC].owned)
		{
			nextButton.spriteName = "buyIcon";
            lockerSprite.gameObject.SetActive(true);

			cost = persistentData.vehicles[indexC].cost;
			
			if(persistentData.vehicles[indexC].onlyInPaidVersion && !persistentData.paidVersion)
			{
				costText = "Available only in Full Version";
				// A paid-only car in the free version keeps the locker active but transparent.
				// This keeps the locked checks working while the paid-only sprite is what shows.
				lockerSprite.color = Color.clear;
			}
			else
			{
				costText = "Buy for " + cost + "$";
				lockerSprite.color = Color.white;
			}
		}
		else
		{
			persistentData.selectedVehicle = indexC;
			nextButton.spriteName = "GO_button";
			lockerSprite.gameObject.SetActive(false);
			costText = "Available";
		}
		paidOnlySprite.gameObject.SetActive(persistentData.vehicles[indexC].onlyInPaidVersion && !persistentData.paidVersion);
		cashLabel.text = "Cash: " + persistentData.cash + "$";
		itemLabel.text = persistentData.vehicles[indexC].name + " (" + costText + ")";
		selectionNameLabel.text = persistentData.vehicles[indexC].name + "\n" + costText;
		
		// The vehicle is spawned before UpdateSelections runs, because that method reads the model
		// and index fields.
		ChangeVehicle();
		UpdateSelections();
	}
	
	/// <summary>
	/// Applies the vehicle's saved body colour, selected owned rim and that rim's selected colour
	/// to the freshly spawned model. The index fields are set to match.
	/// </summary>
	private void UpdateVehicle()
	{
		indexBodyColor = persistentData.vehicles[indexC].selectedBodyColor;
		persistentData.ChangeBodyColor(currentVehicle, indexBodyColor,indexC);
		
		indexRim = persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].indexRim;
		persistentData.ChangeRim(currentVehicle, indexRim);
		
		string[] colors = persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].indexColors.Split(new Char [] {','});
		indexRimColor =	int.Parse(colors[persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].selectedRimColor]);
		persistentData.ChangeRimColor(indexRimColor);
	}
	
	/// <summary>
	/// Rebuilds the garage model only when the vehicle index changed. The old model is destroyed
	/// first. A paid-only car in the free version loads the prefab path plus "_cover", and every
	/// other car loads the path plus "_Garage". Both are placed at spawnPosition and parented
	/// beside it.
	/// </summary>
	private void ChangeVehicle()
	{
		if(previousIndexC != indexC)
		{
			previousIndexC = indexC;
			
			if(currentVehicle != null)
			{
				DestroyImmediate(currentVehicle);
				currentVehicle = null;
			}

			if(persistentData.vehicles[indexC].onlyInPaidVersion && !persistentData.paidVersion)
			{
				currentVehicle = Instantiate(Resources.Load(persistentData.vehicles[indexC].prefabPath + "_cover"), spawnPosition.transform.position, spawnPosition.transform.rotation) as GameObject;
			}
			else
			{
				currentVehicle = Instantiate(Resources.Load(persistentData.vehicles[indexC].prefabPath + "_Garage"), 
											 spawnPosition.transform.position, spawnPosition.transform.rotation) as GameObject;
			}

			currentVehicle.SetActive(true);
			// onlyInPaidVersion follows the spawned vehicle until the next track or championship
			// change overwrites it.
			onlyInPaidVersion = persistentData.vehicles[indexC].onlyInPaidVersion;
			
			drivetrain = currentVehicle.GetComponent<Drivetrain>();

			currentVehicle.transform.parent = spawnPosition.transform.parent;
			
			UpdateVehicle();
			
			UpdateCarSpecs();
			
			// Unloading after the old model is destroyed lets its assets be released.
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// Has the drivetrain recompute its values, then writes the spec sheet as one text block, one
	/// line per value. Numbers are truncated with an int cast.
	/// </summary>
	private void UpdateCarSpecs()
	{
		drivetrain.CalcValues(1, drivetrain.userTorqueFile || drivetrain.useTorqueCurve, drivetrain.maxTurboPressure);
		if(carSpecsValues != null)
		{
			CarSpecs carSpecs = currentVehicle.GetComponent<CarSpecs>();
			carSpecsValues.text = ParseString(carSpecs.layout.ToString()) + " " + drivetrain.transmission + "\n";
			carSpecsValues.text += carSpecs.engine + "\n";
			carSpecsValues.text += (int)(drivetrain.maxPower * drivetrain.powerMultiplier) + " HP at " + drivetrain.maxPowerRPM + " RPM\n";
			// Torque is shown in Nm, or converted with 0.73756 to ft lb. For example, 300 Nm shows
			// as 221 ft lb.
			if(persistentData.UnitKmh)
				carSpecsValues.text += (int)(drivetrain.maxTorque * drivetrain.powerMultiplier) + " Nm at " + drivetrain.maxTorqueRPM +" RPM\n";
			else 
				carSpecsValues.text += (int)(drivetrain.maxTorque * drivetrain.powerMultiplier * 0.73756f) + " ft lb at " + drivetrain.maxTorqueRPM +" RPM\n";
			carSpecsValues.text += (drivetrain.gearRatios.Length - 2) + "\n";
			carSpecsValues.text += ParseString("" + drivetrain.axles.rearAxle.differential) + "\n";
			// Mass is shown in kg, or multiplied by 2.2 for lbs. For example, 1200 kg shows as
			// 2640 lbs.
			if(persistentData.UnitKmh)
				carSpecsValues.text += currentVehicle.rigidbody.mass + " Kg\n";
			else 
				carSpecsValues.text += (int)(currentVehicle.rigidbody.mass*2.2f) + " lbs\n";
			carSpecsValues.text += drivetrain.turboCharged ? "Yes" : "No";
		}
	}
	
	/// <summary>
	/// Brings each aspect back to its saved selection unless it is the aspect being browsed; goBack
	/// forces all of them. The vehicle is checked first, because the later checks read
	/// vehicles[indexC].
	/// </summary>
	private void UpdateSelections(bool goBack = false)
	{
		if(indexC != persistentData.selectedVehicle)
		{
			if(mode != Mode.carSelection || goBack)
			{
				previousIndexC = indexC;
				indexC = persistentData.selectedVehicle;
				
				ChangeVehicle();
			}
		}
		
		// The body colour is reapplied only when the shown index differs from the saved one.
		if(indexBodyColor != persistentData.vehicles[indexC].selectedBodyColor)
		{
			if(mode != Mode.bodyColorSelection || goBack)
			{
				indexBodyColor = persistentData.vehicles[indexC].selectedBodyColor;
				persistentData.ChangeBodyColor(currentVehicle, indexBodyColor,indexC);
			}
		}
		
		// Compares the shown rim with the catalogue index of the vehicle's selected owned rim.
		if(indexRim != persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].indexRim)
		{
			if(mode != Mode.rimSelection || goBack)
			{
				indexRim = persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].indexRim;
				UpdateRimStatus();
				persistentData.ChangeRim(currentVehicle, indexRim);
			}
		}
		
		// The saved rim colour is the entry at selectedRimColor in the selected rim's comma list.
		string[] colors = persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].indexColors.Split(new Char [] {','});
		
		if(indexRimColor != int.Parse(colors[persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].selectedRimColor]))
		{
			if(mode != Mode.rimColorSelection || goBack)
			{
				indexRimColor =	int.Parse(colors[persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].selectedRimColor]);
				UpdateRimColorStatus();
				persistentData.ChangeRimColor(indexRimColor);
			}
		}
	}
	
	/// <summary>
	/// Turns enum-style names into display text. Underscores become spaces, and every "dot" becomes
	/// a period, even inside a word: "A_B" gives "A B" and "1dot5" gives "1.5".
	/// </summary>
	private string ParseString(string myString)
	{
		myString = myString.Replace("_", " ");
		myString = myString.Replace("dot", ".");
		myString = myString.Trim();
		return myString;
	}
	#region TRACKS
	/// <summary>
	/// Shows track indexT for single-race selection and saves it as the selected track at once. A
	/// locked track shows the locker. A paid-only track in the free version uses a transparent
	/// locker and the buy icon. Training tracks hide the freeride checkbox.
	/// </summary>
	private void ChangeTrack(int indexT, int previousIndex)
	{
		onlyInPaidVersion = persistentData.tracks[indexT].onlyInPaidVersion;
		
		trackSprite.spriteName = persistentData.tracks[indexT].spriteName;
		
		if(persistentData.tracks[indexT].locked)
		{
			costText = "Locked";
		}
		else
		{
			costText = "Available";
		}
		
		lockerSprite.gameObject.SetActive(persistentData.tracks[indexT].locked);
		
		if(persistentData.tracks[indexT].onlyInPaidVersion && !persistentData.paidVersion)
		{
			costText = "Available only in Full Version";
			nextButton.spriteName = "buyIcon";
			lockerSprite.color = Color.clear;
		}
		else
		{
			nextButton.spriteName = "SelectSelectOnly";	
			lockerSprite.color = Color.white;
		}
		paidOnlySprite.gameObject.SetActive(persistentData.tracks[indexT].onlyInPaidVersion && !persistentData.paidVersion);
		
        selectionNameLabel.text = persistentData.tracks[indexT].name + "\n" + costText;
		
		// The track's stored freeride setting becomes the current mode.
		freerideMode = persistentData.tracks[indexT].freerideMode;
		
		if(persistentData.tracks[indexT].trainingTrack)
		{
			freerideChk.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			freerideChk.transform.parent.gameObject.SetActive(true);
		}
		persistentData.selectedTrack = indexT;
	}
	#endregion
	
	#region CAREER
	/// <summary>
	/// Stores the championship as selected and refreshes the race view, keeping the current
	/// indexInC.
	/// </summary>
	private void ChangeChampionship(int indexCR, int previousIndex)
	{
		onlyInPaidVersion = persistentData.championships[indexCR].onlyInPaidVersion;
		persistentData.selectedChampionship = indexCR;
		SelectChampionshipRace();
	}
	
	/// <summary>
	/// The TrackIndex component on a race sprite carries the position that RenderChampionshipRaces
	/// gave it. A null sender keeps the current race.
	/// </summary>
	private void OnSelectChampionshipRaceClick(GameObject sender)
	{
		if(sender != null)
		{
			indexInC = sender.GetComponent<TrackIndex>().indexInChampionship;
		}
		SelectChampionshipRace();
	}
	
	/// <summary>
	/// Shows race indexInC of championship indexCR. It maps the race to its global track index and
	/// stores both as selected. Lock and paid-only state come from the championship, not from the
	/// track.
	/// </summary>
	private void SelectChampionshipRace()
	{
		persistentData.selectedTrackInChampionship = indexInC;
		indexT = persistentData.championships[indexCR].tracks[indexInC].index;
		if(persistentData.championships[indexCR].locked)
		{
			costText = "Locked";
		}
		else
		{
			costText = "Available";
		}
		
		lockerSprite.gameObject.SetActive(persistentData.championships[indexCR].locked);
		
		if(persistentData.championships[indexCR].onlyInPaidVersion && !persistentData.paidVersion)
		{
			costText = "Available only in Full Version";
			nextButton.spriteName = "buyIcon";
			lockerSprite.color = Color.clear;
		}
		else
		{
			nextButton.spriteName = "SelectSelectOnly";
			lockerSprite.color = Color.white;
		}
		paidOnlySprite.gameObject.SetActive(persistentData.championships[indexCR].onlyInPaidVersion && !persistentData.paidVersion);
		
		selectionNameLabel.text = persistentData.tracks[indexT].name + "\n" + costText;
		
		
		if(selectionNameLabelChampionship != null)
		{
			// One line each for the gold, silver and bronze point thresholds of the chosen race.
			selectionNameLabelChampionship.text = persistentData.championships[indexCR].tracks[indexInC].minimumPointsForGold + " pts\n";
			selectionNameLabelChampionship.text += persistentData.championships[indexCR].tracks[indexInC].minimumPointsForSilver + " pts\n";
			selectionNameLabelChampionship.text += persistentData.championships[indexCR].tracks[indexInC].minimumPointsForBronze + " pts\n";
		}
		
		if(bestResultLabel != null)
		{
			bestResultLabel.text = "Best Result: " + persistentData.championships[indexCR].tracks[indexInC].maxPoints + " pts";
		}
		
		persistentData.selectedTrack = indexT;

		// Redraws the race cards so the chosen one is highlighted.
		RenderChampionshipRaces(indexCR);
	}
	#endregion
	#endregion
	
	#region CUSTOMIZATIONS PANEL CALLBACK
	private void OnSelectDrag()
	{
		drag =  true;
	}
	
	/// <summary>
	/// A press clears drag. Two or more touches count as a drag, so a pinch does not end in a buy
	/// or a launch.
	/// </summary>
	private void OnSelectPress()
	{
		drag = false;
		
		if(Input.touchCount > 1)
		{
			drag = true;
		}
	}

	/// <summary>
	/// Handles releasing on the select area. In track and career modes, a playable choice moves on
	/// to car selection. In the car and customization modes, an unowned item opens the buy panel
	/// and an owned selection launches the race. The drag flag is always cleared at the end.
	/// </summary>
	private void OnSelectRelease()
	{
		if(lockerSprite != null)
		{
			if(mode == Mode.trackSelection || mode == Mode.careerSelection)
			{
				if(onlyInPaidVersion && !persistentData.paidVersion)
				{
					ShowBuyPanelFreeVersion();
				}
				else if(lockerSprite.gameObject.activeSelf)
				{
					lockedPanel.SetActive(true);
					
					UILabel lockedPanelLabel =lockedPanel.GetComponentInChildren<UILabel>();
					lockedPanelLabel.text = "Locked\n\n";
					// Career mode names the selected championship and the one before it.
					// Single-race mode names firstLockedChamp and the one before it.
					if(careerMode)
					{
						lockedPanelLabel.text += "You need the " + persistentData.championships[persistentData.selectedChampionship].minCupForPrevChampToUnlock + " Cup in " 
							+ persistentData.championships[persistentData.selectedChampionship - 1].name + " Championship\n";
					
						lockedPanelLabel.text += "to unlock " + persistentData.championships[persistentData.selectedChampionship].name + " Championship";
					}
					else
					{
						lockedPanelLabel.text += "You need the " + persistentData.championships[firstLockedChamp].minCupForPrevChampToUnlock + " Cup in " 
							+ persistentData.championships[firstLockedChamp - 1].name + " Championship\n";
					
						lockedPanelLabel.text += "to unlock " + persistentData.tracks[persistentData.selectedTrack].name + " track";
					}
				}
				else
				{	
					nextButton.spriteName = "GO_button";
					EnableCarSelection();
				}
			}
			else if(mode != Mode.intro && !drag)
			{
				if(onlyInPaidVersion && !persistentData.paidVersion)
				{
					ShowBuyPanelFreeVersion();
				}
				else if(lockerSprite.gameObject.activeSelf)
				{
					ShowBuyPanel();
				}
				else
				{
					// Saves the selections and hands the race settings to PersistentData before
					// the scene changes.
					SaveVehiclesPrefs();
					persistentData.tracks[indexT].freerideMode = freerideMode;
					persistentData.careerMode = careerMode;
					persistentData.inGame = true;
					
					// SHOW LOADING SCREEN
					nextLevelLoading = true;
					// Random.Range with integers excludes the maximum, so any loading image can be
					// chosen.
					int randomIndex = UnityEngine.Random.Range(0, persistentData.loadingImages.Length);
					persistentData.guiSplashTexture.texture = Resources.Load(persistentData.loadingImages[randomIndex], typeof(Texture)) as Texture;
					
					// ENABLE LOADING TEXTURE
					persistentData.guiLoadingTexture.gameObject.SetActive(true);
					
					// DESTROY OBJECT
					DestroyImmediate(currentVehicle);
					currentVehicle = null;
					
					// DESTROY UI ROOT
					uiRoot.gameObject.SetActive(false);
					// The car and the UI root are destroyed before LoadLevel, and the now unused
					// assets are released.
					DestroyImmediate(uiRoot);
					uiRoot = null;
					
					// UNLOAD UNUSED ASSETS
					Resources.UnloadUnusedAssets();
					
					// LOAD LEVEL		
					Application.LoadLevel(persistentData.tracks[indexT].levelIndex);
				}
			}
		}
		drag = false;
	}
	#endregion
	
	#region SAVING UNLOCKABLES
	/// <summary>
	/// Saves the selected vehicle and, for each vehicle, its body colour, selected rim and each
	/// owned rim's selected colour position. Rim colour keys use the rim's catalogue index, so they
	/// survive ownedRims being rebuilt.
	/// </summary>
	private void SaveVehiclesPrefs()
	{
		
		PlayerPrefsObscured.SetInt("selectedVehicle", persistentData.selectedVehicle);
		
		for(int i = 0; i < persistentData.vehicles.Length; i++)
		{
			PlayerPrefsObscured.SetInt("vehicle_" + i + "_selectedBodyColor", persistentData.vehicles[i].selectedBodyColor);
			// The selected rim is kept by its catalogue index too, since ownedRims is rebuilt in
			// catalogue order on load.
			PlayerPrefsObscured.SetInt("vehicle_" + i + "_selectedRim", persistentData.vehicles[i].ownedRims[persistentData.vehicles[i].selectedRim].indexRim);
			
			for(int j = 0; j < persistentData.vehicles[i].ownedRims.Length; j++)
			{
				PlayerPrefsObscured.SetInt("vehicle_" + i + "_indexRim_" + persistentData.vehicles[i].ownedRims[j].indexRim + "_selectedRimColor", persistentData.vehicles[i].ownedRims[j].selectedRimColor);
			}
		}
		
		PlayerPrefsObscured.Save();
	}
	#endregion
	
	#region BUY PANEL
	/// <summary>
	/// Runs only when ShowBuyPanel allowed the purchase; otherwise it just closes the panel. It
	/// deducts cost, saves the cash, marks the item owned and selected for the current mode, saves
	/// that, and switches the button to go.
	/// </summary>
	private void OnBuyClick()
	{
		if(canBuy)
		{
			if(cashSound != null)
			{
				cashSound.Play();
			}
			
			persistentData.cash -= cost;
			cashLabel.text = "Cash: " + persistentData.cash + "$";
			itemLabel.text = "Available";
			PlayerPrefsObscured.SetInt("cash", persistentData.cash);
			
			if(mode == Mode.carSelection)
			{
				persistentData.vehicles[indexC].owned = true;
				persistentData.selectedVehicle = indexC;
				PlayerPrefsObscured.SetString("vehicle_" + indexC + string.Empty, "true");
				selectionNameLabel.text = persistentData.vehicles[indexC].name + "\nAvailable";
			}
			else if(mode == Mode.bodyColorSelection)
			{
				persistentData.vehicles[indexC].bodyColors[indexBodyColor].owned = true;
				persistentData.vehicles[indexC].selectedBodyColor = indexBodyColor;
				
			    PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexBodyColor_" + indexBodyColor + string.Empty, "true");
				selectionNameLabel.text = persistentData.vehicles[indexC].bodyColors[indexBodyColor].name + "\nAvailable";
			}
			else if(mode == Mode.rimSelection)
			{	
                // A newly bought rim owns only its default colour. It is appended to ownedRims and
                // selected, and its colour list is saved under its catalogue index.
                var newOwnedRim = new OwnedRim();
                newOwnedRim.indexRim = indexRim;
                newOwnedRim.indexColors = persistentData.rims[indexRim].indexColor + string.Empty;
                indexRimColor = persistentData.rims[indexRim].indexColor; // SET INDEX COLOR TO FIRST COLOR AVAILABLE TO THIS RIM
                persistentData.vehicles[indexC].ownedRims = AddItemToArray(persistentData.vehicles[indexC].ownedRims,newOwnedRim);
                persistentData.vehicles[indexC].selectedRim = persistentData.vehicles[indexC].ownedRims.Length-1;
				
                PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexRim_" + newOwnedRim.indexRim + string.Empty, newOwnedRim.indexColors);

				changeRimColorButton.gameObject.SetActive(true);
				selectionNameLabel.text = persistentData.rims[indexRim].name + "\nAvailable";
			}
			else if(mode == Mode.rimColorSelection)
			{
				// The bought colour is appended to the rim's list and selected as the last entry.
				// For example, "3" plus colour 6 becomes "3,6" with selectedRimColor 1.
				persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].indexColors = 
				persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].indexColors + "," + indexRimColor;
				persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].selectedRimColor = 
				persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].indexColors.Split(new Char [] {','}).Length-1;
                
				PlayerPrefsObscured.SetString("vehicle_" + indexC + "_indexRim_" + indexRim, persistentData.vehicles[indexC].ownedRims[persistentData.vehicles[indexC].selectedRim].indexColors);
				selectionNameLabel.text = persistentData.rimColors[indexRimColor].name + "\nAvailable";
			}
			PlayerPrefsObscured.Save();
			
			nextButton.spriteName = "GO_button";
			lockerSprite.gameObject.SetActive(false);
			buyPanel.SetActive(false);
		}
		else
		{
			buyPanel.SetActive(false);
		}
	}
	
	/// <summary>
	/// Fills the purchase dialog for the current mode. A purchase is allowed when cost is no more
	/// than cash: cost 500 with 400 cash is refused, and 400 with 400 is allowed.
	/// </summary>
	private void ShowBuyPanel()
	{
		buyPanel.SetActive(true);
		
		string item = "this item";
		if(mode == Mode.carSelection)
		{
			item = "this vehicle";
		}
		else if(mode == Mode.bodyColorSelection)
		{
			item = "this body color";
		}
		else if(mode == Mode.rimSelection)
		{
			item = "these rims";
		}
		else if(mode == Mode.rimColorSelection)
		{
			item = "this rim color";
		}
		
		if(cost <= persistentData.cash)
		{
			canBuy = true;
			buyLabel.text = "Please confirm the purchase of " + item + "\n\n";
		}
		else
		{
			canBuy = false;
			buyLabel.text = "You don't have enough cash to buy " + item + "\n\n";
		}
		
		buyLabel.text += "Your current cash: " + persistentData.cash + "$" + "\n" + "Item cost: " + cost + "$";
	}
	
	/// <summary>
	/// Paid-only items in the free version open this panel instead of the buy panel.
	/// </summary>
	private void ShowBuyPanelFreeVersion()
	{
		buyPanelFreeVersion.SetActive(true);
	}
	
	#endregion
	
	#region START BUTTONS
	private void OnRaceClick()
	{
		// Entering single-race mode hides the career button, and OnCareerClick hides the race
		// button, so only the chosen path stays.
		careerMode = false;
		if(careerButton != null)
		{
			careerButton.SetActive(false);
		}
        InitialMenu.SetActive(false);
        selectMenu.SetActive(true);
        leftArrow.SetActive(true);
        rightArrow.SetActive(true);
        selectionNameLabel.gameObject.SetActive(true);
		EnableTrackSelection();
	}
	
	private void OnCareerClick()
	{
		careerMode = true;
		if(raceButton != null)
		{
			raceButton.SetActive(false);
		}
        InitialMenu.SetActive(false);
        selectMenu.SetActive(true);
        leftArrow.SetActive(true);
        rightArrow.SetActive(true);
        selectionNameLabel.gameObject.SetActive(true);
		EnableCareerSelection();
	}
	#endregion
	
	#region ENABLE SELECTION METHODS
	/// <summary>
	/// Switches to car selection. previousIndexC is set to indexC so that OnChangeVehicleClick does
	/// not respawn the model already shown. The orbit camera is enabled, and the locker and
	/// paid-only sprites move under the car.
	/// </summary>
	private void EnableCarSelection()
	{
		// SHOW CAR SELECCION BUTTON
		CarSelectionButton.SetActive(true);

		// SHOW HIDE PANELS
		tracksPanel.SetActive(false);
		careerPanel.SetActive(false);
		customizationsMenu.SetActive(true);
		
		selectLabel.gameObject.SetActive(true);
		itemLabel.gameObject.SetActive(true);

		previousIndexC = indexC;
		OnChangeVehicleClick();
		
		// ACTIVATE BUTTONS
		if(carSpecsButton != null)
		{
			carSpecsButton.SetActive(true);
		}
		if(carDropButton != null)
		{
			carDropButton.SetActive(true);
		}
		
		// Set again after OnChangeVehicleClick so that car selection is the final mode.
		mode = Mode.carSelection;
		orbitCamera.enabled = true;
		
		// DISABLE SEQUENCE
		if(introSequence != null && introSequence.IsPlaying)
		{
			introSequence.Pause();
		}
		
		lockerSprite.transform.localPosition = new Vector3(0.0f, -110.0f, 0.0f);
		lockerSprite.transform.localScale = lockerSpriteScale;
		paidOnlySprite.transform.localPosition = new Vector3(0.0f, -112.0f, 0.0f);
	}
	
	/// <summary>
	/// Switches to single-race track selection. previousIndexT = -1 marks that no track was shown
	/// before. The locker returns to the panel centre, and the mode goes back to race.
	/// </summary>
	private void EnableTrackSelection()
	{	
		// CHANGE MODE CONTROLs
		nextButton.spriteName = "SelectSelectOnly";
		CarSelectionButton.SetActive(false);
		
		// SHOW HIDE PANELS
		tracksPanel.SetActive(true);
		customizationsMenu.SetActive(false);
		selectLabel.gameObject.SetActive(false);
		itemLabel.gameObject.SetActive(false);
		cashLabel.text = "Cash: " + persistentData.cash + "$";
		
		previousIndexT = -1;
		ChangeTrack(indexT, previousIndexT);
		
		// HIDE STUFF
		if(carSpecsValues != null)
		{
			carSpecsValues.transform.parent.parent.gameObject.SetActive(false);
		}
		
		// HIDE BUTTONS
		if(carSpecsButton != null)
		{
			carSpecsButton.SetActive(false);
		}
		if(carDropButton != null)
		{
			carDropButton.SetActive(false);
		}
		mode = Mode.trackSelection;
		ResetOrbitCamera();
		freerideMode = false;
		raceMode = true;
		
		lockerSprite.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		lockerSprite.transform.localScale = lockerSpriteScale;
		paidOnlySprite.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
	}
	
	/// <summary>
	/// Switches to career selection. The grid must be fetched before LoadChampionshipClones,
	/// because that lookup searches it.
	/// </summary>
	private void EnableCareerSelection()
	{	
		// CHANGE MODE CONTROLS
		nextButton.spriteName = "SelectSelectOnly";
		CarSelectionButton.SetActive(false);
		
		// SHOW CAREER PANEL AND HIDE OTHERS
		careerPanel.SetActive(true);
		customizationsMenu.SetActive(false);
		selectLabel.gameObject.SetActive(false);
		itemLabel.gameObject.SetActive(false);
		cashLabel.text = "Cash: " + persistentData.cash + "$";

		// GRAB COMPONENTS
		championshipGrid = careerPanel.GetComponentInChildren<UIGrid>();
		
		
		LoadChampionshipClones();
		
		// UPDATE VALUES
		previousIndexCR = -1;
		ChangeChampionship(indexCR, previousIndexCR);
		
		// HIDE STUFF
		if(carSpecsValues != null)
		{
			carSpecsValues.transform.parent.parent.gameObject.SetActive(false);
		}
		
		// HIDE BUTTONS
		if(carSpecsButton != null)
		{
			carSpecsButton.SetActive(false);
		}
		if(carDropButton != null)
		{
			carDropButton.SetActive(false);
		}
		
		// SWITCH TO NEW MODE
		mode = Mode.careerSelection;
		
		// RESET ORBIT CAMERA VALUES
		ResetOrbitCamera();
		freerideMode = false;
		raceMode = true;
		
		// In career mode the locker is moved over the championship card and scaled to it.
		lockerSprite.transform.localPosition = new Vector3(-150.0f, -65.0f, 0.0f);
		lockerSprite.transform.localScale = new Vector3(196.5f, 249, 1);
		paidOnlySprite.transform.localPosition = new Vector3(-170.0f, -70.0f, 0.0f);
	}
	#endregion
	
	#region RENDER CHAMPIONSHIP RACES
	/// <summary>
	/// Draws the championship title, a card for each race with its track sprite and medal, and the
	/// championship cup. The chosen race is full white and the others are dimmed to 0.35 grey.
	/// </summary>
	private void RenderChampionshipRaces(int index)
	{
		championshipName.text = persistentData.championships[index].name + " Championship";
		Championship.Track tempTrack;
		HideChampionshipClones();

		// There are only 4 race clones, so a championship may hold at most 4 tracks; the ones it
		// does not use stay hidden.
		for(i = 0; i <persistentData.championships[index].tracks.Length; i++)
		{
			tempTrack = persistentData.championships[index].tracks[i];

			championshipClones[i].SetActive(true);

			UISprite sprite = FindChildByName(championshipClones[i].transform,"trackSprite").GetComponent<UISprite>();

			sprite.spriteName = persistentData.tracks[tempTrack.index].spriteName;
			
			if(i == indexInC)
			{
				sprite.color = Color.white;
			}
			else
			{
				sprite.color = new Color(0.35f,0.35f,0.35f);
			}

			// The card stores its race position for OnSelectChampionshipRaceClick.
			FindChildByName(championshipClones[i].transform,"trackSprite").GetComponent<TrackIndex>().indexInChampionship = i;
			// Medal and cup sprites are named after the enum value, such as "medal_" plus the
			// medal.
			FindChildByName(championshipClones[i].transform,"medalSprite").GetComponent<UISprite>().spriteName = "medal_" + tempTrack.medal;
			
		}
		
		if(championshipGrid != null)
		{
			championshipGrid.repositionNow = true;
		}
		
		FindChildByName(careerPanel.transform,"cupSprite").GetComponent<UISprite>().spriteName = "cup_" + persistentData.championships[index].cup;
	}
	#endregion

	#region LOAD SAVED DATA
	/// <summary>
	/// Restores ownership and customizations for every vehicle, then spawns the saved selected car.
	/// The index fields double as loop counters here. Ownership flags are only ever set to true.
	/// </summary>
	private void LoadVehiclesProfile()
	{
		for(indexC = 0; indexC < persistentData.vehicles.Length; indexC++)
		{	
			if(PlayerPrefsObscured.GetString("vehicle_" + indexC + string.Empty, string.Empty) == "true")
			{
				persistentData.vehicles[indexC].owned = true;
			}
		
			for(indexBodyColor = 0; indexBodyColor < persistentData.vehicles[indexC].bodyColors.Length; indexBodyColor++)
			{
				if(PlayerPrefsObscured.GetString("vehicle_" + indexC + "_indexBodyColor_" + indexBodyColor + string.Empty, string.Empty) == "true")
				{
					persistentData.vehicles[indexC].bodyColors[indexBodyColor].owned = true;
				}
			}
			
			persistentData.vehicles[indexC].selectedBodyColor = PlayerPrefsObscured.GetInt("vehicle_" + indexC + "_selectedBodyColor", 0);
			persistentData.vehicles[indexC].selectedRim = 0;

			// For each catalogue rim with a stored colour list, the matching owned entry is
			// updated, or a new one is appended. With ownedRims [rim 0] and stored rims 3 and 5,
			// the result is [0, 3, 5].
			for(indexRim = 0; indexRim < persistentData.rims.Length; indexRim++)
			{
				if(PlayerPrefsObscured.GetString("vehicle_" + indexC + "_indexRim_" + indexRim + string.Empty, string.Empty) != string.Empty)
				{
					bool exist = false;
					for(i = 0; i <  persistentData.vehicles[indexC].ownedRims.Length; i++)
					{
						if(persistentData.vehicles[indexC].ownedRims[i].indexRim == indexRim)
						{
							exist = true;
							persistentData.vehicles[indexC].ownedRims[i].indexColors = PlayerPrefsObscured.GetString("vehicle_" + indexC + "_indexRim_" + indexRim + string.Empty, string.Empty);
							persistentData.vehicles[indexC].ownedRims[i].selectedRimColor = PlayerPrefsObscured.GetInt("vehicle_" + indexC + "_indexRim_" + indexRim + "_selectedRimColor", 0);
						}
					}
					
					if(!exist)
					{
						var newOwnedRim = new OwnedRim();
		                newOwnedRim.indexRim = indexRim;
		                newOwnedRim.indexColors = PlayerPrefsObscured.GetString("vehicle_" + indexC + "_indexRim_" + indexRim + string.Empty, string.Empty);
						newOwnedRim.selectedRimColor = PlayerPrefsObscured.GetInt("vehicle_" + indexC + "_indexRim_" + indexRim + "_selectedRimColor", 0);
		                persistentData.vehicles[indexC].ownedRims = AddItemToArray(persistentData.vehicles[indexC].ownedRims, newOwnedRim);
					}
				}
			}
			
			// The stored selected rim is a catalogue index: select its place in ownedRims.
			for(i = 0; i < persistentData.vehicles[indexC].ownedRims.Length; i++)
			{
				// Continuing that example, a stored selected rim of 5 sets selectedRim to 2. With
				// no match, selectedRim stays 0.
				if(persistentData.vehicles[indexC].ownedRims[i].indexRim == PlayerPrefsObscured.GetInt("vehicle_" + indexC + "_selectedRim", 0))
				{
					persistentData.vehicles[indexC].selectedRim = i;
				}
			}
		}
		
		// The saved vehicle becomes both the shown and the selected one. previousIndexC = -1
		// forces ChangeVehicle to spawn it.
		indexC =  persistentData.selectedVehicle = PlayerPrefsObscured.GetInt("selectedVehicle", 0);
		previousIndexC = -1;
		ChangeVehicle();
	}
	
	/// <summary>
	/// Sets every race medal and cup to gold in memory; nothing is saved.
	/// </summary>
	private void MakeAllChampGold()
	{
		for(i = 0; i < persistentData.championships.Length; i++)
		{
			for(j = 0; j < persistentData.championships[i].tracks.Length; j++)
			{
				persistentData.championships[i].tracks[j].medal = Championship.Medal.gold;
			}
			persistentData.championships[i].cup = Championship.Medal.gold;
		}
	}
	
	/// <summary>
	/// Loads the player name, points and cash into the labels. It then works out medals, cups and
	/// championship locks, and builds the championship, car and track cards with their unlocked
	/// counts.
	/// </summary>
	private void LoadPlayerProfile()
	{
		string playerNameTemp = persistentData.playerName;
		playerName.text = playerNameTemp;
		welcomePlayerName.text = playerNameTemp;
		if(PlayerPrefs.GetString("playerName") != string.Empty)
		{
			playerNameTemp = persistentData.playerName = PlayerPrefs.GetString("playerName");
			playerName.text = playerNameTemp;
			welcomePlayerName.text = playerNameTemp;
		}
		
		if(flagProfile != null && countryDetection.done && countryDetection.countryCode != string.Empty)
		{
			flagProfile.spriteName = countryDetection.countryCode;
		}
		
		persistentData.totalPoints = PlayerPrefsObscured.GetInt("totalPoints", 0);
		totalPoints.text = string.Empty + persistentData.totalPoints;
		
		// A stored cash of 0 is treated as "not stored", so the PersistentData value is kept.
		if(PlayerPrefsObscured.GetInt("cash", 0) != 0)
		{
			persistentData.cash = PlayerPrefsObscured.GetInt("cash", 0);
		}
		cash.text = string.Empty + persistentData.cash + "$";
		cashLabel.text = "Cash: " + persistentData.cash + "$";
		
		int championshipsUnlocked = 0;
		int medalsObtained = 0;
		firstLockedChamp = 0;

		if(champClones == null)
		{
			champClones = new GameObject[persistentData.championships.Length];
		}
		
		for(i = 0; i <persistentData.championships.Length; i++)
		{
			
			if(champClones[i] == null)
			{
				champClones[i] = Instantiate(referenceEntryChamp, Vector3.zero, Quaternion.identity) as GameObject;
				champClones[i].transform.name = "referenceEntry" + (i + 1);
				champClones[i].transform.parent = referenceEntryChamp.transform.parent;
				champClones[i].transform.localScale = Vector3.one;
			}
			
			
			medalsObtained = 0;
			for(j = 0; j < persistentData.championships[i].tracks.Length; j++)
			{
				Championship.Track tempTrack = persistentData.championships[i].tracks[j];
				// Each race's best points decide its medal, worth 3, 2 or 1 towards the
				// championship.
				tempTrack.maxPoints = PlayerPrefsObscured.GetInt("maxPoints_" + i + "_" + j, 0);

				if(tempTrack.maxPoints >= tempTrack.minimumPointsForGold)
				{
					tempTrack.medal = Championship.Medal.gold;
					medalsObtained+=3;
				}
				else if(tempTrack.maxPoints >= tempTrack.minimumPointsForSilver)
				{
					tempTrack.medal = Championship.Medal.silver;
					medalsObtained+=2;
				}
				else if(tempTrack.maxPoints >= tempTrack.minimumPointsForBronze)
				{
					tempTrack.medal = Championship.Medal.bronze;
					medalsObtained++;
				}
			}

			if(medalsObtained < 4)
			{
				persistentData.championships[i].cup = Championship.Medal.none;
			}

			// The cup comes from the medal total: under 4 none, 4 to 7 bronze, 8 to 10 silver,
			// over 10 gold. For example, gold, gold, silver and bronze give 9, which is silver.
			if(medalsObtained < 8 && medalsObtained >=4)
			{
				persistentData.championships[i].cup = Championship.Medal.bronze;
			}
			else if(medalsObtained >= 8 && medalsObtained <= 10)
			{
				persistentData.championships[i].cup = Championship.Medal.silver;
			}
			else if(medalsObtained > 10)
			{
				persistentData.championships[i].cup = Championship.Medal.gold;
			}
			
			if(i >= 1)
			{
				// A championship after the first is locked while the previous cup is below the cup
				// it requires. Its tracks are locked only if no earlier unlock set their
				// stateChanged.
				if(persistentData.championships[i].minCupForPrevChampToUnlock > persistentData.championships[i-1].cup)
				{
					if(firstLockedChamp == 0)
					{
						firstLockedChamp = i;
					}
					persistentData.championships[i].locked = true;
					PlayerPrefsObscured.SetString("championship_" + i + "_locked", "true");
					foreach(Championship.Track tempTrack in persistentData.championships[i].tracks)	
					{
						if(!persistentData.tracks[tempTrack.index].stateChanged)
						{
							persistentData.tracks[tempTrack.index].locked = true;
						}
					}
				}
				else
				{
					// The congratulations message appears unless the stored flag is already
					// "false", so it shows once, when the championship first becomes unlocked.
					if(PlayerPrefsObscured.GetString("championship_" + i + "_locked", string.Empty) != "false")
					{
						lockedPanel.SetActive(true);
						
						UILabel lockedPanelLabel =lockedPanel.GetComponentInChildren<UILabel>();
						lockedPanelLabel.text = "Congratulations!\n\n";
						lockedPanelLabel.text += "You have just unlocked a new Championship:\n";
						lockedPanelLabel.text += persistentData.championships[i].name + " Championship";
					}
					
					persistentData.championships[i].locked = false;
					PlayerPrefsObscured.SetString("championship_" + i + "_locked", "false");
					foreach(Championship.Track tempTrack in persistentData.championships[i].tracks)	
					{
						persistentData.tracks[tempTrack.index].locked = false;
						// stateChanged stops a later locked championship that shares this track
						// from locking it again.
						persistentData.tracks[tempTrack.index].stateChanged = true;
					}
				}
			}
			else
			{
				// The first championship and its tracks are always unlocked.
				foreach(Championship.Track tempTrack in persistentData.championships[i].tracks)	
				{
					persistentData.tracks[tempTrack.index].locked = false;
					persistentData.tracks[tempTrack.index].stateChanged = true;
				}
			}
			
			FindChildByName(champClones[i].transform,"champ").GetComponent<UISprite>().spriteName = "cup_" + persistentData.championships[i].cup;
			FindChildByName(champClones[i].transform,"locker").SetActive(persistentData.championships[i].locked);
			if(!persistentData.championships[i].locked)
			{
				championshipsUnlocked++;
			}
		}
		
		PlayerPrefsObscured.Save();
		
		// Each reference entry is destroyed after its cards are cloned, so only the clones remain
		// for the grid to lay out.
		if(referenceEntryChamp != null)
		{
			DestroyImmediate(referenceEntryChamp);
		}
		
		if(champsGrid != null)
		{
			champsGrid.repositionNow = true;
		}
		
		champsUnlockedLabel.text = championshipsUnlocked + "/" + persistentData.championships.Length;
		
		int vehiclesUnlocked = 0;
		
		i = 0;
		
		if(carClones == null)
		{
			carClones = new GameObject[persistentData.vehicles.Length];
		}
		
		foreach(Vehicle tempVehicle in persistentData.vehicles)
		{
			
			if(carClones[i] == null)
			{
				carClones[i] = Instantiate(referenceEntryCar, Vector3.zero, Quaternion.identity) as GameObject;
				carClones[i].transform.name = "referenceEntry" + (i + 1);
				carClones[i].transform.parent = referenceEntryCar.transform.parent;
				carClones[i].transform.localScale = Vector3.one;
			}
				
			UISprite spriteCar = FindChildByName(carClones[i].transform,"car").GetComponent<UISprite>(); 
			spriteCar.spriteName = "CarIcon_" + tempVehicle.name;
			if(!tempVehicle.owned)
			{
				// Unowned cars are drawn at 0.25 grey with the locker shown.
				spriteCar.color = new Color(0.25f, 0.25f, 0.25f);
			}
			else
			{
				spriteCar.color = Color.white;
			}
			spriteCar.MakePixelPerfect();
			UISprite spriteLocker = FindChildByName(carClones[i].transform,"locker").GetComponent<UISprite>();
			spriteLocker.gameObject.SetActive(!tempVehicle.owned);
			if(tempVehicle.owned)
			{
				vehiclesUnlocked++;
			}
			i++;
		}
		
		if(referenceEntryCar != null)
		{
			DestroyImmediate(referenceEntryCar);
		}
		
		if(carsGrid != null)
		{
			carsGrid.repositionNow = true;
		}
		
		vehiclesUnlockedLabel.text = vehiclesUnlocked + "/" + persistentData.vehicles.Length;
		
		int tracksUnlocked = 0;
		i = 0;
		
		if(trackClones == null)
		{
			trackClones = new GameObject[persistentData.tracks.Length];
		}
		
		foreach(Track tempTrack in persistentData.tracks)
		{
			if(trackClones[i] == null)
			{
				trackClones[i] = Instantiate(referenceEntryTrack, Vector3.zero, Quaternion.identity) as GameObject;
				trackClones[i].transform.name = "referenceEntry" + (i + 1);
				trackClones[i].transform.parent = referenceEntryTrack.transform.parent;
				trackClones[i].transform.localScale = Vector3.one;
			}
				
			UISprite sprite = FindChildByName(trackClones[i].transform,"track").GetComponent<UISprite>(); 
			
			sprite.spriteName = tempTrack.spriteName;
			if(tempTrack.locked)
			{
				sprite.color = new Color(0.25f, 0.25f, 0.25f);
			}
			else
			{
				sprite.color = Color.white;
			}

			// Locked tracks are dimmed the same way and show the locker.
			FindChildByName(trackClones[i].transform,"locker").SetActive(tempTrack.locked);

			if(!tempTrack.locked)
			{
				tracksUnlocked++;
			}
	
			i++;
		}
		
		if(referenceEntryTrack != null)
		{
			DestroyImmediate(referenceEntryTrack);
		}
		
		if(tracksGrid != null)
		{
			tracksGrid.repositionNow = true;
		}
		tracksUnlockedLabel.text = tracksUnlocked + "/" + persistentData.tracks.Length;
	}
	
	/// <summary>
	/// Saves the name edited in the profile label and mirrors it to the welcome label. An empty
	/// name is ignored. SaveWelcomePlayerProfile does the same in the other direction.
	/// </summary>
	private void SavePlayerProfile()
	{
		if(playerName.text != string.Empty)
		{
			string playerNameTemp = playerName.text;
			welcomePlayerName.text = playerNameTemp;
			persistentData.playerName = playerNameTemp;
			PlayerPrefs.SetString("playerName", persistentData.playerName + string.Empty);
			PlayerPrefs.Save();
		}
	}
	
	private void SaveWelcomePlayerProfile()
	{
		if(welcomePlayerName.text != string.Empty)
		{
			string playerNameTemp = welcomePlayerName.text;
			playerName.text = playerNameTemp;
			persistentData.playerName = playerNameTemp;
			PlayerPrefs.SetString("playerName", persistentData.playerName + string.Empty);
			PlayerPrefs.Save();
		}
	}
	#endregion

	#region CAR CALLBACK
	private void OnCarDrop()
	{
		DropCar();
	}
	
	/// <summary>
	/// Lets the spawned car fall: its body is made non-kinematic and it is placed 0.1 units above
	/// the spawn point along spawnPosition's up. Cover models of paid-only cars in the free version
	/// are left where they are.
	/// </summary>
	private void DropCar()
	{
		if(currentVehicle.rigidbody != null)
		{
			if(!persistentData.vehicles[indexC].onlyInPaidVersion || persistentData.paidVersion)
			{
				currentVehicle.rigidbody.isKinematic = false;
				currentVehicle.transform.position = spawnPosition.transform.position + (0.1f * spawnPosition.transform.up);
			}
		}
	}
	#endregion
	
	#region GO BACK CALLBACK
	/// <summary>
	/// In track or career selection, a locked choice resets to index 0, the selections are saved,
	/// and Init(false) returns to the intro. In the car modes, a locked item being previewed
	/// reverts to the saved selections, the intro sequence resumes, and the menu goes back to
	/// career or track selection.
	/// </summary>
	private void OnGoBack()
	{
		if(mode == Mode.trackSelection)
		{
			if(lockerSprite.gameObject.activeSelf)
			{
				indexT = previousIndexT = 0;
				persistentData.selectedTrack = indexT;
			}

			// Leaving track selection always puts the selected track back in race mode and resets
			// both checkboxes.
			persistentData.tracks[indexT].freerideMode = freerideMode = false;
			freerideChk.isChecked = false;
			raceChk.isChecked = true;
			SaveVehiclesPrefs();
			Init(false);
		}
		else if(mode == Mode.careerSelection)
		{
			if(lockerSprite.gameObject.activeSelf)
			{
				indexCR = previousIndexCR = 0;
				persistentData.selectedChampionship = indexCR;
			}
			
			SaveVehiclesPrefs();
			Init(false);
		}
		else
		{
			if(lockerSprite.gameObject.activeSelf)
			{
				UpdateSelections(true);
			}
			
			// ENABLE SEQUENCE
			if(introSequence != null && !introSequence.IsPlaying)
			{
				introSequence.Play();
			}
			
			if(careerMode)
			{
				EnableCareerSelection();
			}
			else
			{ 
				EnableTrackSelection();
			}
		}
	}
	#endregion
	
	#region FACEBOOK CLICK
	IEnumerator OnFacebookClick()
	{
		Application.OpenURL("https://www.facebook.com/YOUR_PAGE_ID");
		
		// The 500 cash reward is paid 2 seconds after the page opens. The "facebook500" flag is
		// read after the wait, so a second tap within it does not pay the reward again.
		yield return new WaitForSeconds(2.0f);
		if(!bool.Parse(PlayerPrefs.GetString ("facebook500","false")))
		{
			facebook500.gameObject.SetActive(false);
			persistentData.cash += 500;
            PlayerPrefsObscured.SetInt("cash", persistentData.cash);
			PlayerPrefsObscured.Save();
			PlayerPrefs.SetString("facebook500","true");
			PlayerPrefs.Save();
			cashLabel.text = "Cash: " + persistentData.cash + "$";
		}
	}
	#endregion
	
	#region FULL VERSION CLICK
	private void OnFullVersionClick()
	{
        Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_FULL_VERSION_PACKAGE_ID");
	}
	#endregion
	
	#region RATE MY APP CLICK
	private void OnRateClick()
	{
		// Sends the rate request to the UniRate instance by message name.
		UniRate.Instance.SendMessage("UniRateUserWantToRate");
	}
	#endregion
	
	#region ADMOB METHODS
	/// <summary>
	/// Banner calls are skipped in the paid version.
	/// </summary>
	private void ShowAdMobBanner()
	{
		if(!persistentData.paidVersion)
		{
			persistentData.ShowBanner();
		}
	}
	private void HideAdMobBanner()
	{
		if(!persistentData.paidVersion)
		{
			persistentData.HideBanner();
		}
	}
	#endregion
}

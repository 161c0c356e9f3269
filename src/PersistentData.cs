/*
 * Holds game state that must outlive scene changes: selections, money, vehicle and track
 * catalogues, options and UI textures. Awake marks it to survive scene loads and sets the splash
 * texture. Start then fills in first-run values and loads the menu scene. Other components find it
 * with FindObjectOfType and read or write its fields directly. It also wraps ad banner calls and
 * swaps rim meshes, rim reflection settings and body textures on a given vehicle.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PersistentData : MonoBehaviour {
	
	public bool paidVersion;
	public string appId;
	
	public int selectedVehicle;
	public int selectedTrack;
	public int selectedChampionship;
	public int selectedTrackInChampionship;
	
	public string playerName = string.Empty;
	/// <summary>
	/// Stored as ObscuredInt and cast to int where it is compared, as Start does.
	/// </summary>
	public ObscuredInt totalPoints = 0;
	public ObscuredInt cash = 7777777;
	
	public int minScoreForLeaderboard = 100000;
	
	public Vehicle[] vehicles;
	
	public Cubemap garageRimCubemap;
	public Cubemap raceRimCubemap;
	public Rim[] rims;
	public RimColor[] rimColors;
	
	public Track[] tracks;
	public Championship[] championships;
	
	public bool careerMode;
	public bool garageMode;
	
	////// OPTIONS /////////
	public float steerSensivity = 0.5f;
	public float difficulty = 0.5f;
	public bool UnitKmh = true;
	/// <summary>
	/// OptionsManager never touches this flag; it loads and saves only the world flag.
	/// </summary>
	public bool leaderboardOnlineCountry;
	public bool leaderboardOnlineWorld = true;
	public bool autoSubmitScore = true;	
	public bool transmissionManual;
	public bool throttleSlider = true;
	public bool steerTilt = true;
	public bool steerAssist = true;
	public bool textureLowQuality = true;
	public bool antiAlias;
	public bool shadows;
	public bool slowMotionEffect = true;
	/////////////////////
	/////// AUDIO ///////
	public float musicVolume;
	public float soundsVolume;
	public bool inGameMusic;
	//////////////
	[HideInInspector]
	public bool submitScore;
	[HideInInspector]
	public bool inGame;
	[HideInInspector]
	public bool shouldPromptLater;

	[HideInInspector]
	public int activeCameraIndex;

	public  bool showLeaderBoardOnLevelLoad;
	
	/// <summary>
	/// In megabytes. OptionsManager doubles it and compares the result with system plus graphics
	/// memory to pick the default texture quality.
	/// </summary>
	public int memoryThreshold = 500;

	public int menuLevelIndex;
	
	public GUITexture guiLoadingTexture;
	public GUITexture guiSavingTexture;
	public GUITexture guiSplashTexture;
	public string splashScreen;
	public string[] loadingImages;
	
	[HideInInspector]
	public int randomIndex;
	
	[HideInInspector]
	public BodyWithSubstace body;
	
	[HideInInspector]
	public Material substanceWheel;
	
	[HideInInspector]
	public WheelWithSubstaceLeft[] wheelsWithSubstaceLeft;
	
	[HideInInspector]
	public WheelWithSubstaceRight[] wheelsWithSubstaceRight;
	
	void Awake()
	{
		// Keeps this object alive across Application.LoadLevel, including the menu load in Start.
		DontDestroyOnLoad(gameObject);
		
		// splashScreen is a path under a Resources folder. A path that fails to load leaves the
		// texture null.
		guiSplashTexture.texture = Resources.Load(splashScreen, typeof(Texture)) as Texture;
	}
	
	
	public void RequestBanner()
	{
		// Each banner call checks bannerView first. Requesting twice makes one banner, and showing
		// or hiding before any request does nothing.
		if (GoogleMobileAdsUnity.bannerView == null)
		{
			GoogleMobileAdsUnity.RequestBanner();
		}
	}
	
	public void DestroyBanner()
	{
		if (GoogleMobileAdsUnity.bannerView != null)
		{
			GoogleMobileAdsUnity.DestroyBanner();
			// Clearing the reference lets the next RequestBanner create a new banner.
			GoogleMobileAdsUnity.bannerView = null;
		}
	}
	
	public void ShowBanner()
	{
		if (GoogleMobileAdsUnity.bannerView != null)
		{
			GoogleMobileAdsUnity.ShowBanner();
		}
	}
	
	public void HideBanner()
	{
		if (GoogleMobileAdsUnity.bannerView != null)
		{
			GoogleMobileAdsUnity.HideBanner();
		}
	}
	
	void Start()
	{
		// A balance of zero is topped up to 500 at every start.
		if((int)cash == 0)
		{
			cash = 500;
		}
		
		// Uses plain PlayerPrefs rather than the obscured store. A name of "Drifter_" plus up to
		// seven digits is made only when none is saved.
		if(PlayerPrefs.GetString("playerName") == string.Empty)
		{
			playerName = "Drifter_" + (UnityEngine.Random.Range(0,9999999));
			PlayerPrefs.SetString("playerName", playerName + string.Empty);
		}
		
		// Start runs after every Awake, so the menu loads only once this object is already set to
		// persist.
		Application.LoadLevel(menuLevelIndex);
	}
	
	
	public void ChangeRim(GameObject vehicle, int indexRim){
		
		Debug.Log("selectedRim: " + indexRim);

		// Each wheel's mesh is loaded from a Resources path. Each wheel's renderer is pointed at
		// the rim's material asset itself, which ChangeRimColor later edits.
		wheelsWithSubstaceLeft = vehicle.GetComponentsInChildren<WheelWithSubstaceLeft>();
		if(wheelsWithSubstaceLeft.Length != 0)
		{
			foreach (WheelWithSubstaceLeft wheel in wheelsWithSubstaceLeft)
			{
				wheel.gameObject.GetComponentInChildren<MeshRenderer>().sharedMaterial = rims[indexRim].rimMaterial;
				wheel.gameObject.GetComponentInChildren<MeshFilter>().mesh = Resources.Load(rims[indexRim].rightRimMeshPath, typeof(Mesh)) as Mesh;
			}
		}
		
		wheelsWithSubstaceRight = vehicle.GetComponentsInChildren<WheelWithSubstaceRight>();
		if(wheelsWithSubstaceRight.Length != 0)
		{
			foreach (WheelWithSubstaceRight wheel in wheelsWithSubstaceRight)
			{
				wheel.gameObject.GetComponentInChildren<MeshRenderer>().sharedMaterial = rims[indexRim].rimMaterial;
				wheel.gameObject.GetComponentInChildren<MeshFilter>().mesh = Resources.Load(rims[indexRim].leftRimMeshPath, typeof(Mesh)) as Mesh;
			}
		}

		// Remembers the material so ChangeRimColor knows what to tint. UnloadUnusedAssets then
		// frees meshes that nothing references any more.
		substanceWheel = rims[indexRim].rimMaterial;
		Resources.UnloadUnusedAssets();

	}
	
	public void ChangeRimColor(int indexRimColor){
		
		Debug.Log("selectedRimColor: " + indexRimColor);
		
		// Does nothing until ChangeRim has run at least once.
		if(substanceWheel)
		{
			// The reflection color is the RGB inverse of the chosen color: red (1,0,0) gives
			// (0,1,1).
			Color reflectionColor = new Color(1f - rimColors[indexRimColor].rimColor.r,
			                                  1f - rimColors[indexRimColor].rimColor.g,
			                                  1f - rimColors[indexRimColor].rimColor.b);
				
			substanceWheel.SetFloat("_Shininess", 1.0f);
			
			// Garage and race use different cubemaps and fresnel values, so this must be called
			// again after garageMode changes.
			if(garageMode)
			{
				substanceWheel.SetFloat("_Fresnel", 0.0f);
				substanceWheel.SetTexture("_SpecCubeIBL", garageRimCubemap);
			}else
			{
				substanceWheel.SetFloat("_Fresnel", 0.5f);
				substanceWheel.SetTexture("_SpecCubeIBL", raceRimCubemap);
			}
			
			substanceWheel.SetColor("_SpecColor", reflectionColor);
		}
	}
	
	public void ChangeBodyColor(GameObject vehicle, int indexBodyColor, int indexC)
	{
		Debug.Log("selectedBodyColor: " + indexBodyColor);
		
		body = vehicle.GetComponentInChildren<BodyWithSubstace>();
		
		if(body)
		{
			// indexC picks the vehicle and indexBodyColor picks its body color. The texture goes
			// onto the shared material, so every renderer using that material changes too.
			body.gameObject.renderer.sharedMaterial.SetTexture("_MainTex", Resources.Load(vehicles[indexC].bodyColors[indexBodyColor].texturePath, typeof(Texture)) as Texture);
			
			Resources.UnloadUnusedAssets();
		}
	}
}

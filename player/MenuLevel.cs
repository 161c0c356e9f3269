/*
 * Builds the menu scene from code. Build creates OptionsManager, then the MenuManager object held
 * in the static field manager, then the showroom, camera and audio. Under UIRoot it creates the
 * panels and widgets screen by screen, storing each one in the MenuManager or OptionsManager field
 * that reads it. Each helper below creates one named child object and attaches an NGUI component.
 * Button and Slider take their target from manager, so Build assigns it before calling them.
 * Panels created inactive are shown and hidden by Opener buttons, and clicks reach MenuManager
 * through UIButtonMessage.
 */
using UnityEngine;
using WellFired;

/// <summary>
/// Level 1, "Menu": the garage and main menu as the scene held it. MenuManager with every panel,
/// widget and reference it reads or finds by name, the buttons wired to its handlers with
/// UIButtonMessage, the showroom camera (OrbitCamera), the spawn position and the menu music.
/// </summary>
public static class MenuLevel
{
	/// <summary>
	/// Each Build sets this first, and Button and Slider read it as their target. A call to them
	/// before it is set gets null, or the manager from an earlier Build.
	/// </summary>
	static GameObject manager;

	public static void Build()
	{
		// The options screen wakes first: it loads the stored options before any other script reads them
		OptionsManager optionsManager = new GameObject("OptionsManager").AddComponent<OptionsManager>();
		manager = new GameObject("MenuManager");
		MenuManager menu = manager.AddComponent<MenuManager>();

		GameObject showroom = new GameObject("Showroom");
		// MenuManager and the orbit camera are handed this same SpawnPosition object.
		menu.spawnPosition = Node("SpawnPosition", showroom);

		GameObject cameraObject = new GameObject("MainCamera");
		cameraObject.tag = "MainCamera";
		// The camera starts at (0, 4, -12) with the MainCamera tag.
		cameraObject.transform.position = new Vector3(0, 4, -12);
		cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<AudioListener>();
		OrbitCamera orbit = cameraObject.AddComponent<OrbitCamera>();
		// The orbit camera keeps a minimum distance of 2.5 from the spawn position.
		orbit.spawnPosition = menu.spawnPosition;
		orbit.minimumDistance = 2.5f;

		// Music loads each clip through Resources and overwrites its length: 8 seconds for the
		// intro, 30 for the loop and 1 for the cash sound.
		menu.menuMusicIntro = Music("MenuMusicIntro", "Audio/MenuIntro", 8);
		menu.menuMusicLoop = Music("MenuMusicLoop", "Audio/MenuLoop", 30);
		menu.cashSound = Music("CashSound", "Audio/Cash", 1);
		menu.introSequence = new GameObject("IntroSequence").AddComponent<USSequencer>();

		GameObject root = new GameObject("UIRoot");
		root.AddComponent<UIRoot>();
		// These labels and sprites sit directly under UIRoot, outside every panel, so hiding any
		// panel built here leaves them in place.
		menu.cashLabel = Label("CashLabel", root);
		menu.selectLabel = Label("SelectLabel", root);
		menu.itemLabel = Label("ItemLabel", root);
		menu.selectionNameLabel = Label("SelectionName", root);
		menu.lockerSprite = Sprite("Locker", root, "locker");
		menu.paidOnlySprite = Sprite("PaidOnly", root, "paidOnly");

		// MAIN MENU
		GameObject initial = menu.InitialMenu = Node("InitialMenu", root);
		menu.raceButton = Button("RaceButton", initial, "OnRaceClick");
		menu.careerButton = Button("CareerButton", initial, "OnCareerClick");
		menu.welcomePlayerName = Label("WelcomePlayerName", initial);
		// The welcome OK button is stored in no field; its only link to MenuManager is the
		// SaveWelcomePlayerProfile message.
		Button("WelcomeOkButton", initial, "SaveWelcomePlayerProfile");
		menu.flagWelcome = Sprite("FlagWelcome", initial, "XX");
		menu.facebook500 = Sprite("Facebook500", Button("FacebookButton", initial, "OnFacebookClick"), "facebook500");
		Button("FullVersionButton", initial, "OnFullVersionClick");
		Button("RateButton", initial, "OnRateClick");
		// The profile and options panels start inactive; the buttons on the main menu open them
		// with state true.
		GameObject profile = Node("ProfilePanel", root, false);
		Opener("ProfileButton", initial, profile, true);
		GameObject options = Node("OptionsPanel", root, false);
		Opener("OptionsButton", initial, options, true);

		// PROFILE: name, flag, totals and the car, track and championship cards
		menu.playerName = Label("PlayerName", profile);
		// This OK button does two things: its UIButtonActivate hides the profile panel, and a
		// click also sends SavePlayerProfile to MenuManager.
		Message(Opener("ProfileOkButton", profile, profile, false), manager, "SavePlayerProfile", UIButtonMessage.Trigger.OnClick);
		menu.flagProfile = Sprite("FlagProfile", profile, "XX");
		menu.totalPoints = Label("TotalPoints", profile);
		menu.cash = Label("Cash", profile);
		menu.vehiclesUnlockedLabel = Label("VehiclesUnlocked", profile);
		menu.tracksUnlockedLabel = Label("TracksUnlocked", profile);
		menu.champsUnlockedLabel = Label("ChampsUnlocked", profile);
		menu.carsGrid = Grid("CarsGrid", profile, UIGrid.Arrangement.Horizontal);
		// Each grid gets one reference card named "referenceEntry" holding a picture sprite and a
		// locker sprite, and MenuManager receives the card through these fields.
		menu.referenceEntryCar = Card(menu.carsGrid, "car");
		menu.tracksGrid = Grid("TracksGrid", profile, UIGrid.Arrangement.Horizontal);
		menu.referenceEntryTrack = Card(menu.tracksGrid, "track");
		menu.champsGrid = Grid("ChampsGrid", profile, UIGrid.Arrangement.Horizontal);
		menu.referenceEntryChamp = Card(menu.champsGrid, "champ");
		GameObject countries = Grid("Countries", profile, UIGrid.Arrangement.Vertical).gameObject;
		// The same CountryData instance also names the leaderboard's countries further down.
		CountryData countryData = new CountryData();
		// For each of the eight country codes there is a flag button and a label. The button's
		// sprite is the code and it sends OnFlagClick; the label shows the name CountryData gives
		// for that code.
		foreach (string code in new string[] { "DE", "ES", "FR", "GB", "IT", "JP", "US", "BR" })
		{
			GameObject entry = Node("Country_" + code, countries);
			Button("Flag_" + code, entry, "OnFlagClick").AddComponent<UISprite>().spriteName = code;
			Label("Name_" + code, entry, countryData.GetCountryName(code));
		}
		Opener("ProfileCloseButton", profile, profile, false);

		// OPTIONS: OptionsManager's sliders and checkbox pairs; the volume sliders preview, cancel puts
		// the saved volumes back, OK (pointed at OptionsManager by SetOkButtonOptionsMenu) saves
		optionsManager.steerSensivitySld = Slider("SteerSensivitySlider", options, null);
		optionsManager.difficultySld = Slider("DifficultySlider", options, null);
		// All sliders send to manager. Only the two volume sliders name a handler; the steering
		// and difficulty sliders above have none.
		optionsManager.musicVolumeSld = Slider("MusicVolumeSlider", options, "OnSliderMusicVolumeChange");
		optionsManager.soundsVolumeSld = Slider("SoundsVolumeSlider", options, "OnSliderSoundsVolumeChange");
		// Each option is a pair of unchecked checkboxes under a group named after the option, e.g.
		// "Units" holds "UnitKmhCheckbox" and "UnitMphCheckbox". The out arguments write straight
		// into OptionsManager's fields.
		Pair(options, "Units", "UnitKmh", "UnitMph", out optionsManager.UnitKmhChk, out optionsManager.UnitMphChk);
		Pair(options, "Leaderboard", "LeaderboardLocal", "LeaderboardOnline", out optionsManager.leaderboardLocalChk, out optionsManager.leaderboardOnlineChk);
		Pair(options, "AutoSubmitScore", "AutoSubmitScoreOn", "AutoSubmitScoreOff", out optionsManager.autoSubmitScoreOnChk, out optionsManager.autoSubmitScoreOffChk);
		Pair(options, "Transmission", "TransmissionAutomatic", "TransmissionManual", out optionsManager.transmissionAutomaticChk, out optionsManager.transmissionManualChk);
		Pair(options, "Throttle", "ThrottleButton", "ThrottleSlider", out optionsManager.throttleButtonChk, out optionsManager.throttleSliderChk);
		Pair(options, "Steer", "SteerButtons", "SteerTilt", out optionsManager.steerButtonsChk, out optionsManager.steerTiltChk);
		Pair(options, "SteerAssist", "SteerAssistOn", "SteerAssistOff", out optionsManager.steerAssistOnChk, out optionsManager.steerAssistOffChk);
		Pair(options, "Music", "MusicOn", "MusicOff", out optionsManager.musicOnChk, out optionsManager.musicOffChk);
		Pair(options, "TextureQuality", "TextureHighQuality", "TextureLowQuality", out optionsManager.textureHighQualityChk, out optionsManager.textureLowQualityChk);
		Pair(options, "AntiAlias", "AntiAliasOn", "AntiAliasOff", out optionsManager.antiAliasOnChk, out optionsManager.antiAliasOffChk);
		Pair(options, "SlowMotion", "SlowMotionOn", "SlowMotionOff", out optionsManager.slowMotionOnChk, out optionsManager.slowMotionOffChk);
		Pair(options, "Shadows", "ShadowsOn", "ShadowsOff", out optionsManager.shadowsOnChk, out optionsManager.shadowsOffChk);
		// The cancel button hides the options panel and sends OnCancelVolumeChange to MenuManager.
		Message(Opener("OptionsCancelButton", options, options, false), manager, "OnCancelVolumeChange", UIButtonMessage.Trigger.OnClick);
		GameObject optionsOk = Opener("OptionsOkButton", options, options, false);
		Message(optionsOk, null, "SaveOptions", UIButtonMessage.Trigger.OnClick);
		optionsOk.AddComponent<SetOkButtonOptionsMenu>();

		// SELECTION: arrows, the select (next) button, back, and the car buttons
		GameObject select = menu.selectMenu = Node("SelectMenu", root);
		menu.leftArrow = Button("LeftArrow", select, "OnLeftClick");
		menu.rightArrow = Button("RightArrow", select, "OnRightClick");
		GameObject next = Node("SelectButton", select);
		menu.nextButton = next.AddComponent<UISprite>();
		// The select button sends press and release to both MenuManager and the camera object,
		// using four UIButtonMessage components in all. Its drags go to MenuManager's OnSelectDrag
		// through UIButtonDragMessage.
		Message(next, manager, "OnSelectPress", UIButtonMessage.Trigger.OnPress);
		Message(next, manager, "OnSelectRelease", UIButtonMessage.Trigger.OnRelease);
		Message(next, cameraObject, "OnSelectPress", UIButtonMessage.Trigger.OnPress);
		Message(next, cameraObject, "OnSelectRelease", UIButtonMessage.Trigger.OnRelease);
		UIButtonDragMessage drag = next.AddComponent<UIButtonDragMessage>();
		drag.target = manager;
		drag.functionName = "OnSelectDrag";
		Button("BackButton", select, "OnGoBack");
		menu.CarSelectionButton = Button("CarSelectionButton", select, "OnChangeVehicleClick");
		menu.carDropButton = Button("CarDropButton", select, "OnCarDrop");
		// Unlike the message panels, the specs panel starts active. CarSpecsButton shows it and
		// SpecsCloseButton hides it.
		GameObject specs = Node("SpecsPanel", root);
		menu.carSpecsValues = Label("CarSpecsValues", Node("SpecsBackground", specs));
		Opener("SpecsCloseButton", specs, specs, false);
		menu.carSpecsButton = Opener("CarSpecsButton", select, specs, true);

		GameObject customizations = menu.customizationsMenu = Node("CustomizationsMenu", root);
		Button("BodyColorButton", customizations, "OnChangeBodyColorClick");
		Button("RimButton", customizations, "OnChangeRimClick");
		menu.changeRimColorButton = Button("RimColorButton", customizations, "OnChangeRimColorClick");

		// QUICK RACE: the track card and the free ride or race choice
		menu.tracksPanel = Node("TracksPanel", root);
		menu.trackSprite = Sprite("TrackSprite", menu.tracksPanel, "");
		GameObject modes = Node("ModeOptions", menu.tracksPanel);
		// Race starts checked and free ride unchecked, both under ModeOptions as their radio root.
		menu.freerideChk = Checkbox("FreerideCheckbox", modes, modes, false);
		menu.raceChk = Checkbox("RaceCheckbox", modes, modes, true);

		// CAREER: the championship's race cards with medals, its cup, thresholds and best result
		menu.careerPanel = Node("CareerPanel", root);
		menu.championshipName = Label("ChampionshipName", menu.careerPanel);
		menu.championshipGrid = Grid("ChampionshipGrid", menu.careerPanel, UIGrid.Arrangement.Horizontal);
		// Four race cards are built, as many as the Pro Cup's stages in BootLevel's data. Card i
		// is named "referenceEntry" + i and holds a trackSprite button with a sprite and a
		// TrackIndex, which sends OnSelectChampionshipRaceClick. It also holds a medalSprite
		// starting at "medal_none".
		for (int i = 1; i <= 4; i++)
		{
			GameObject race = Node("referenceEntry" + i, menu.championshipGrid.gameObject);
			GameObject card = Button("trackSprite", race, "OnSelectChampionshipRaceClick");
			card.AddComponent<UISprite>();
			card.AddComponent<TrackIndex>();
			Sprite("medalSprite", race, "medal_none");
		}
		// The cup sprite is stored in no field, unlike the labels around it.
		Sprite("cupSprite", menu.careerPanel, "cup_none");
		menu.selectionNameLabelChampionship = Label("MedalPoints", menu.careerPanel);
		menu.bestResultLabel = Label("BestResult", menu.careerPanel);

		// MESSAGE PANELS
		menu.lockedPanel = Node("LockedPanel", root, false);
		// Each message panel here starts inactive and has a button that hides it again. The buy
		// and free-version panels also have a button that messages MenuManager.
		Label("LockedMessage", menu.lockedPanel);
		Opener("LockedOkButton", menu.lockedPanel, menu.lockedPanel, false);
		menu.buyPanel = Node("BuyPanel", root, false);
		menu.buyLabel = Label("BuyLabel", menu.buyPanel);
		Button("BuyButton", menu.buyPanel, "OnBuyClick");
		Opener("BuyCancelButton", menu.buyPanel, menu.buyPanel, false);
		menu.buyPanelFreeVersion = Node("BuyPanelFreeVersion", root, false);
		Label("FreeVersionMessage", menu.buyPanelFreeVersion, "Available only in Full Version");
		Button("GetFullVersionButton", menu.buyPanelFreeVersion, "OnFullVersionClick");
		Opener("FreeVersionCloseButton", menu.buyPanelFreeVersion, menu.buyPanelFreeVersion, false);
		menu.exitPanel = Node("ExitPanel", root, false);
		Button("ExitButton", menu.exitPanel, "ExitApplication");
		Opener("ExitCancelButton", menu.exitPanel, menu.exitPanel, false);

		// LEADERBOARD: the widgets MenuManager reads; the main menu's button opens it, its arrows
		// browse tracks and pages, its flags pick the country, and closing it brings the banner back
		menu.LeaderboardPanel = Node("LeaderboardPanel", root, false);
		// Rows are cloned from the one referenceEntry template, which holds five labels plus a car
		// sprite and a flag sprite.
		GameObject rows = Grid("LeaderboardGrid", menu.LeaderboardPanel, UIGrid.Arrangement.Vertical).gameObject;
		GameObject row = Node("referenceEntry", rows);
		foreach (string name in new string[] { "labelRank", "labelUsername", "labelTime", "labelPoints", "labelDate" })
			Label(name, row);
		Sprite("spriteCar", row, "");
		Sprite("SpriteFlag", row, "XX");
		GameObject sources = Node("LeaderboardSources", menu.LeaderboardPanel);
		// World starts checked among the three leaderboard sources, which share one radio root.
		menu.leaderboardLocalChk = Checkbox("LocalCheckbox", sources, sources, false);
		menu.leaderboardOnlineWorldChk = Checkbox("WorldCheckbox", sources, sources, true);
		menu.leaderboardOnlineCountryChk = Checkbox("CountryCheckbox", sources, sources, false);
		menu.flagWorld = Sprite("FlagWorld", menu.LeaderboardPanel, "World");
		menu.flagCountry = Sprite("FlagCountry", menu.LeaderboardPanel, "XX");
		menu.leadTrackNamePosition = Node("TrackNamePosition", menu.LeaderboardPanel);
		// The track name position sits 250 units above the leaderboard panel's origin.
		menu.leadTrackNamePosition.transform.localPosition = new Vector3(0, 250, 0);
		menu.LoadingLabel = Label("LoadingLabel", menu.LeaderboardPanel, "Loading...");
		menu.leaderboardError = Node("LeaderboardError", root, false);
		Label("LeaderboardErrorMessage", menu.leaderboardError, "The leaderboard could not be reached");
		Opener("LeaderboardErrorCloseButton", menu.leaderboardError, menu.leaderboardError, false);
		// Because it is created after the leaderboard panel, this button is the last child of the
		// main menu.
		Button("LeaderboardButton", initial, "ShowAndRenderLeaderboard");
		Button("LeadLeftArrow", menu.LeaderboardPanel, "OnLeftTrackClick");
		Button("LeadRightArrow", menu.LeaderboardPanel, "OnRightTrackClick");
		Button("PreviousPageButton", menu.LeaderboardPanel, "OnPreviousPageLeadTrackClick");
		Button("NextPageButton", menu.LeaderboardPanel, "OnNextPageLeadTrackClick");
		// One click on the close button sends two messages to MenuManager: CloseLeaderboardPanel
		// and ShowAdMobBanner.
		Message(Button("LeaderboardCloseButton", menu.LeaderboardPanel, "CloseLeaderboardPanel"), manager, "ShowAdMobBanner", UIButtonMessage.Trigger.OnClick);
		GameObject leadCountries = Node("LeaderboardCountries", menu.LeaderboardPanel);
		// These country nodes carry a "Lead" prefix, so their names differ from the profile
		// panel's country nodes.
		foreach (string code in new string[] { "DE", "ES", "FR", "GB", "IT", "JP", "US", "BR" })
		{
			GameObject entry = Node("LeadCountry_" + code, leadCountries);
			Button("LeadFlag_" + code, entry, "OnFlagClick").AddComponent<UISprite>().spriteName = code;
			Label("LeadName_" + code, entry, countryData.GetCountryName(code));
		}
		menu.SubmitScorePanel = Node("SubmitScorePanel", root, false);
		Label("SubmitScoreMessage", menu.SubmitScorePanel, "Submit your score to the leaderboard?");
		// Submit hides the panel and sends SubmitScore; cancel only hides it.
		Message(Opener("SubmitButton", menu.SubmitScorePanel, menu.SubmitScorePanel, false), manager, "SubmitScore", UIButtonMessage.Trigger.OnClick);
		Opener("SubmitCancelButton", menu.SubmitScorePanel, menu.SubmitScorePanel, false);
	}

	/// <summary>
	/// The node is parented before SetActive. Passing false deactivates only this node: its
	/// children stay active themselves but are inactive in the hierarchy until it is shown.
	/// </summary>
	static GameObject Node(string name, GameObject parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	internal static UILabel Label(string name, GameObject parent, string text = "")
	{
		UILabel label = Node(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	internal static UISprite Sprite(string name, GameObject parent, string spriteName)
	{
		UISprite sprite = Node(name, parent).AddComponent<UISprite>();
		sprite.spriteName = spriteName;
		return sprite;
	}

	internal static void Message(GameObject go, GameObject target, string function, UIButtonMessage.Trigger trigger)
	{
		// The target may be null, as for the options OK button. The trigger chooses click, press
		// or release.
		UIButtonMessage message = go.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		message.trigger = trigger;
	}

	/// <summary>A button whose click sends function to MenuManager.</summary>
	static GameObject Button(string name, GameObject parent, string function)
	{
		GameObject go = Node(name, parent);
		Message(go, manager, function, UIButtonMessage.Trigger.OnClick);
		return go;
	}

	/// <summary>A button whose click shows (or hides) a panel.</summary>
	static GameObject Opener(string name, GameObject parent, GameObject panel, bool state)
	{
		// With state true the button shows the panel, and with false it hides it. A panel's own
		// close button passes the panel itself with false.
		UIButtonActivate activate = Node(name, parent).AddComponent<UIButtonActivate>();
		activate.target = panel;
		activate.state = state;
		return activate.gameObject;
	}

	static UIGrid Grid(string name, GameObject parent, UIGrid.Arrangement arrangement)
	{
		UIGrid grid = Node(name, parent).AddComponent<UIGrid>();
		grid.arrangement = arrangement;
		return grid;
	}

	/// <summary>The reference card of a grid: its picture and its locker, cloned per item.</summary>
	static GameObject Card(UIGrid grid, string picture)
	{
		// The picture sprite is named after picture ("car", "track" or "champ") and has an empty
		// sprite name, while the locker sprite uses "locker".
		GameObject card = Node("referenceEntry", grid.gameObject);
		Sprite(picture, card, "");
		Sprite("locker", card, "locker");
		return card;
	}

	static UICheckbox Checkbox(string name, GameObject parent, GameObject radioRoot, bool isChecked)
	{
		// Checkboxes given the same radio root object form one group.
		UICheckbox checkbox = Node(name, parent).AddComponent<UICheckbox>();
		checkbox.radioButtonRoot = radioRoot.transform;
		checkbox.isChecked = isChecked;
		return checkbox;
	}

	/// <summary>An option's two checkboxes under one radio root, so checking one clears the other.</summary>
	static void Pair(GameObject panel, string option, string first, string second, out UICheckbox firstCheckbox, out UICheckbox secondCheckbox)
	{
		GameObject group = Node(option, panel);
		firstCheckbox = Checkbox(first + "Checkbox", group, group, false);
		secondCheckbox = Checkbox(second + "Checkbox", group, group, false);
	}

	static UISlider Slider(string name, GameObject parent, string function)
	{
		// eventReceiver is always manager; a null function leaves the slider with no handler name.
		UISlider slider = Node(name, parent).AddComponent<UISlider>();
		slider.eventReceiver = manager;
		slider.functionName = function;
		return slider;
	}

	static AudioSource Music(string name, string clip, float seconds)
	{
		// Each sound gets its own root object, named after the field it fills.
		AudioSource source = new GameObject(name).AddComponent<AudioSource>();
		source.clip = (AudioClip)Resources.Load(clip, typeof(AudioClip));
		source.clip.length = seconds;
		return source;
	}
}

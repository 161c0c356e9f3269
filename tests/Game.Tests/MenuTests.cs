/*
 * Plays the Menu level the way a user would, through typed commands. It covers the profile, garage
 * purchases and customisation, track and championship choice, options, outside links and the
 * showroom camera. It also checks how medals, cups and unlocks follow from saved points. Prefs are
 * seeded before Open. Reopen shuts down and relaunches from Boot with a new command runner, so a
 * test can check what was kept. Cash, total points and per-race best scores (keys
 * maxPoints_<championship>_<race>) are read through PlayerPrefsObscured.
 */
using System.IO;
using System.Linq;
using CodeStage.AntiCheat;
using UnityEngine;
using Xunit;

/// <summary>The Menu level (MenuManager's garage, race and career screens), driven by the typed commands.</summary>
public class MenuTests : GameTest
{
	Commands commands = new Commands(new StringWriter());
	MenuManager menu;
	PersistentData data;

	/// <summary>Boot hands on to the menu.</summary>
	void Open()
	{
		UnityHost.RunFrames(1);
		menu = Find<MenuManager>();
		data = Find<PersistentData>();
	}

	void Reopen()
	{
		UnityHost.Shutdown();
		Restart("Boot");
		commands = new Commands(new StringWriter());
		Open();
	}

	void Run(params string[] lines)
	{
		foreach (string line in lines)
			commands.Run(line);
	}

	/// <summary>An active object by name, or by a path from the first active object of the path's first name.</summary>
	static GameObject Active(string name)
	{
		// The name is split at the first slash only: "A/B/C" finds object A, then its descendant
		// "B/C". The result is null when either part is missing or the target is inactive.
		string[] path = name.Split(new char[] { '/' }, 2);
		GameObject go = GameObject.Find(path[0]);
		Transform t = go != null && path.Length > 1 ? go.transform.Find(path[1]) : go != null ? go.transform : null;
		return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
	}
	static string Label(string name) { return Active(name).GetComponent<UILabel>().text; }
	/// <summary>
	/// The front-left wheel model's mesh name tells which rim mesh the car shows.
	/// </summary>
	string Wheel(string car) { return Active(car + "_Garage(Clone)/WheelFL/Model").GetComponent<MeshFilter>().mesh.name; }
	/// <summary>
	/// Follows vehicle 0's selected slot in its owned rims to a rim index, then reads that rim
	/// material's spec colour.
	/// </summary>
	Color RimReflection() { return data.rims[data.vehicles[0].ownedRims[data.vehicles[0].selectedRim].indexRim].rimMaterial.colors["_SpecColor"]; }

	[Fact]
	public void StartShowsTheProfileTheCardsAndTheSavedCar()
	{
		PlayerPrefs.SetString("playerName", "Ayrton");
		PlayerPrefs.SetString("CountryCode", "DE");
		PlayerPrefsObscured.SetInt("totalPoints", 32500);
		PlayerPrefsObscured.SetInt("cash", 2300);
		PlayerPrefsObscured.SetInt("maxPoints_0_0", 20000);
		SaveOwnedCustomisedRoadster();
		Open();

		Assert.Equal("Ayrton", Label("WelcomePlayerName"));
		Assert.Equal("Ayrton", menu.playerName.text);
		Assert.Equal("32500", menu.totalPoints.text);
		Assert.Equal("2300$", menu.cash.text);
		Assert.Equal("Cash: 2300$", Label("CashLabel"));
		// With 20000 points in Rookie race 0 and nothing else, Pro Cup stays locked (locker
		// shown), which gives one of two championships and four of five tracks.
		Assert.Equal("2/3", menu.vehiclesUnlockedLabel.text);
		Assert.Equal("4/5", menu.tracksUnlockedLabel.text);
		Assert.Equal("1/2", menu.champsUnlockedLabel.text);
		Assert.False(menu.lockedPanel.activeSelf);
		Transform champs = menu.champsGrid.transform;
		Assert.Equal("cup_none", champs.Find("referenceEntry1/champ").GetComponent<UISprite>().spriteName);
		Assert.True(champs.Find("referenceEntry2/locker").gameObject.activeSelf);
		Assert.True(menu.tracksGrid.transform.Find("referenceEntry5/locker").gameObject.activeSelf);
		Assert.False(menu.carsGrid.transform.Find("referenceEntry2/locker").gameObject.activeSelf);
		// 20000 points in championship 0, race 0 earn a gold medal for that race.
		Assert.Equal(Championship.Medal.gold, data.championships[0].tracks[0].medal);

		GameObject car = Active("roadster_Garage(Clone)");
		Assert.Same(menu.spawnPosition.transform.parent, car.transform.parent);
		Assert.Equal("Cars/roadster/BodyBlue", car.GetComponentInChildren<BodyWithSubstace>().renderer.sharedMaterial.textures["_MainTex"].name);
		Assert.Equal("Rims/MeshRight", Wheel("roadster"));
		Assert.Contains("220 HP at 7000 RPM", menu.carSpecsValues.text);
		Assert.True(GoogleMobileAdsUnity.bannerView.shown);

		// The intro plays first with the loop muted. The loop is unmuted between 45 and 55 frames
		// later.
		Assert.True(menu.menuMusicIntro.isPlaying);
		Assert.True(menu.menuMusicLoop.mute);
		UnityHost.RunFrames(45);
		Assert.True(menu.menuMusicLoop.mute);
		UnityHost.RunFrames(10);
		Assert.False(menu.menuMusicLoop.mute);
		Assert.True(menu.menuMusicLoop.isPlaying);
		Assert.Equal("DE", menu.flagWelcome.spriteName);
		Assert.Empty(UnityHost.errors);
	}

	[Fact]
	public void QuickRaceBrowsesTracksAndLoadsTheChosenOne()
	{
		Open();
		Run("click RaceButton", "click LeftArrow");
		// Left from the starting track wraps to the locked Mountain Pass, and selecting it
		// explains which cup unlocks it.
		Assert.Equal("Mountain Pass\nLocked", Label("SelectionName"));
		Assert.NotNull(Active("Locker"));
		Run("click SelectButton");
		Assert.Equal("Locked\n\nYou need the bronze Cup in Rookie Cup Championship\nto unlock Mountain Pass track", Label("LockedMessage"));
		Run("click LockedOkButton", "click LeftArrow", "click SelectButton");
		Assert.Equal("Canyon Reverse\nAvailable only in Full Version", Label("SelectionName"));
		Assert.NotNull(Active("BuyPanelFreeVersion"));
		Run("click FreeVersionCloseButton", "click RightArrow", "click RightArrow", "click RightArrow");
		Assert.Equal("Harbour\nAvailable", Label("SelectionName"));

		Run("check FreerideCheckbox on", "click SelectButton");
		Assert.Equal("Select Car", Label("SelectLabel"));
		// The loading image shows until the race level, loaded at the end of the frame, takes over.
		Active("SelectButton").SendMessage("OnPress", true);
		// A press followed by a release counts as a click. The loading texture is put up at once,
		// before the level changes.
		Active("SelectButton").SendMessage("OnPress", false);
		Assert.StartsWith("Textures/Loading", data.guiSplashTexture.texture.name);
		UnityHost.RunFrames(1);
		// Level 3 is the race level. Freeride was checked, so the chosen track is in freeride mode
		// and not in career.
		Assert.Equal(3, Application.loadedLevel);
		Assert.True(data.tracks[1].freerideMode);
		Assert.False(data.careerMode);
	}

	[Fact]
	public void CareerPicksARaceOfAnUnlockedChampionship()
	{
		Open();
		// Picks race 2 of the championship. Its medal points are gold 25000, silver 18750 (75%)
		// and bronze 12500 (50%).
		Run("click CareerButton", "click ChampionshipGrid/referenceEntry2/trackSprite");
		Assert.Equal("Canyon\nAvailable", Label("SelectionName"));
		Assert.Equal("25000 pts\n18750 pts\n12500 pts\n", Label("MedalPoints"));
		Assert.Equal("Best Result: 0 pts", Label("BestResult"));
		Run("click RightArrow", "click SelectButton");
		Assert.Equal("Locked\n\nYou need the bronze Cup in Rookie Cup Championship\nto unlock Pro Cup Championship", Label("LockedMessage"));
		// Browsing right shows the locked Pro Cup entry, and going back left hides it again.
		Assert.NotNull(Active("ChampionshipGrid/referenceEntry4"));

		Run("click LockedOkButton", "click LeftArrow");
		Assert.Null(Active("ChampionshipGrid/referenceEntry4"));
		Assert.Equal("Rookie Cup Championship", Label("ChampionshipName"));
		// The first Select confirms the championship and the second the car, which loads the race
		// level in career mode.
		Run("click SelectButton", "click SelectButton");
		Assert.Equal(3, Application.loadedLevel);
		Assert.True(data.careerMode);
	}

	[Fact]
	public void CarsAreBrowsedAndBoughtWithEnoughCash()
	{
		PlayerPrefsObscured.SetInt("cash", 1900);
		Open();
		Run("click RaceButton", "click SelectButton", "click RightArrow");
		Assert.Equal("Roadster (Buy for 2000$)", Label("ItemLabel"));
		// Spec lines are torque, gears, differential, mass and turbo. With UnitKmh false, Nm
		// becomes ft lb and kg becomes lbs.
		Assert.Contains("240 Nm at 5000 RPM\n5\nLimited slip\n1050 Kg\nNo", menu.carSpecsValues.text);
		Run("click SelectButton", "click BuyButton");
		Assert.StartsWith("You don't have enough cash to buy this vehicle", menu.buyLabel.text);
		Assert.Equal(1900, (int)data.cash);
		Assert.False(data.vehicles[1].owned);

		data.UnitKmh = false;
		Run("click RightArrow");
		Assert.Equal("GT (Available only in Full Version)", Label("ItemLabel"));
		Assert.Contains("442 ft lb at 3200 RPM\n6\nLimited slip\n3080 lbs\nYes", menu.carSpecsValues.text);
		Run("click SelectButton");
		Assert.NotNull(Active("BuyPanelFreeVersion"));

		Run("click FreeVersionCloseButton", "click LeftArrow", "click CarDropButton");
		// The drop button places the car at a height of 0.1.
		Assert.Equal(0.1f, menu.currentVehicle.transform.position.y, 3);
		// The Facebook reward of 500 lifts cash from 1900 to 2400, so the 2000 Roadster leaves
		// 400, which is kept after a relaunch.
		Run("click BackButton", "click BackButton", "click FacebookButton", "frames 100", "click RaceButton", "click SelectButton", "click RightArrow", "click SelectButton", "click BuyButton");
		Assert.Equal(400, (int)data.cash);
		Assert.Equal("Roadster\nAvailable", Label("SelectionName"));

		Reopen();
		Assert.Equal(400, (int)data.cash);
		Assert.True(data.vehicles[1].owned);
	}

	[Fact]
	public void CustomisationIsPreviewedBoughtAndKept()
	{
		PlayerPrefsObscured.SetInt("cash", 1000);
		Open();
		// Customising a car that is not owned shows the locked message instead.
		Run("click RaceButton", "click SelectButton", "click RightArrow", "click BodyColorButton");
		Assert.StartsWith("Locked\n\nBuy this car before applying any customization to it", Label("LockedMessage"));

		Run("click LockedOkButton", "click LeftArrow", "click RimButton", "click RightArrow");
		// Previewing the next rim puts its spoke mesh on the owned coupe before anything is
		// bought.
		Assert.Equal("Rims/SpokeRight", Wheel("coupe"));
		Run("click SelectButton", "click BuyButton", "click RimColorButton", "click RightArrow");
		Assert.Equal("Gold (Buy for 300$)", Label("ItemLabel"));
		// Previewing Gold sets the spec green to 0.16, the complement of gold's green. Back
		// restores the owned colour (0, 1, 1). Cash going from 1000 to 600 shows the rim cost 400.
		Assert.Equal(0.16f, data.rims[1].rimMaterial.colors["_SpecColor"].g, 3);
		Run("click BackButton");
		Assert.Equal(new Color(0, 1, 1), data.rims[1].rimMaterial.colors["_SpecColor"]);
		Assert.Equal(600, (int)data.cash);

		Run("click BackButton");
		Reopen();
		Assert.Equal("Rims/SpokeRight", Wheel("coupe"));
		Assert.Equal(new Color(0, 1, 1), RimReflection());
		Assert.Equal(600, (int)data.cash);
	}

	[Fact]
	public void ProfileNameIsSavedAndAFlagSetsTheCountry()
	{
		Open();
		Run("click ProfileButton", "type PlayerName Max", "click ProfileOkButton");
		Assert.Equal("Max", Label("WelcomePlayerName"));
		// Confirming an empty name keeps the saved name. The welcome field also saves a name.
		Run("click ProfileButton", "type PlayerName", "click ProfileOkButton");
		Assert.Equal("Max", PlayerPrefs.GetString("playerName"));
		Run("type WelcomePlayerName Ayrton", "click WelcomeOkButton");
		Assert.Equal("Ayrton", PlayerPrefs.GetString("playerName"));

		// A flag sets the country code, the names looked up by CountryDetection and the profile
		// flag sprite.
		Run("click ProfileButton", "click Flag_JP");
		CountryDetection country = Find<CountryDetection>();
		Assert.Equal("Japan", country.countryName);
		Assert.Equal("Asia", country.continentName);
		Assert.Equal("JP", menu.flagProfile.spriteName);
		Assert.Equal("JP", PlayerPrefs.GetString("CountryCode"));
		Reopen();
		Assert.Equal("Ayrton", menu.playerName.text);
	}

	[Fact]
	public void VolumeSlidersPreviewAndCancelRestores()
	{
		Open();
		// The music slider sets both music sources and the sounds slider sets the listener volume.
		// Cancel restores the saved values.
		Run("click OptionsButton", "slide MusicVolumeSlider 0.3", "slide SoundsVolumeSlider 0.5");
		Assert.Equal(0.3f, menu.menuMusicLoop.volume, 3);
		Assert.Equal(0.3f, menu.menuMusicIntro.volume, 3);
		Assert.Equal(0.5f, AudioListener.volume, 3);
		Run("click OptionsCancelButton");
		Assert.Equal(data.musicVolume, menu.menuMusicLoop.volume);
		Assert.Equal(data.soundsVolume, AudioListener.volume);
	}

	[Fact]
	public void FacebookPaysOnceAndTheOtherButtonsOpenTheirPages()
	{
		Open();
		// The page opens at once, but the 500 reward arrives between 98 and 100 frames after the
		// click. A second click adds nothing, and the Facebook500 badge stays gone after a
		// relaunch.
		Run("click FacebookButton", "frames 98");
		Assert.Contains("OpenURL: https://www.facebook.com/YOUR_PAGE_ID", UnityHost.log);
		Assert.Equal(500, (int)data.cash);
		Run("frames 2", "click FacebookButton", "frames 150");
		Assert.Equal(1000, (int)data.cash);
		Assert.Null(Active("Facebook500"));
		Run("click FullVersionButton", "click RateButton");
		Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=YOUR_FULL_VERSION_PACKAGE_ID", UnityHost.log);
		Assert.Contains(UnityHost.log, l => l.StartsWith("OpenURL: https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID"));

		// Escape opens the exit prompt, and its button asks the host to quit.
		Run("key Escape", "frames 1", "click ExitButton");
		Assert.True(UnityHost.quitRequested);
		Reopen();
		Assert.Equal(1000, (int)data.cash);
		Assert.Null(Active("Facebook500"));
	}

	[Fact]
	public void ShowroomCameraFliesInOrbitsHomesAndZooms()
	{
		Open();
		OrbitCamera orbit = Camera.main.GetComponent<OrbitCamera>();
		Run("click RaceButton", "click SelectButton", "frames 300");
		// After 300 frames the camera sits at the length of (0, 1.5, −3.8) from the origin, about
		// 4.09. It then orbits by itself, gaining more than 3° of yaw in 50 frames.
		Assert.Equal(new Vector3(0, 1.5f, -3.8f).magnitude, orbit.transform.position.magnitude, 2);
		float yaw = orbit.transform.eulerAngles.y;
		Run("frames 50");
		Assert.True(orbit.transform.eulerAngles.y > yaw + 3);

		// Dragging 40 units turns the yaw by about 40°. A press that becomes a drag is not a
		// click, so the buy panel stays closed.
		Run("press SelectButton", "frames 30");
		yaw = orbit.transform.eulerAngles.y;
		Run("drag SelectButton 40 0", "frames 60", "release SelectButton");
		Assert.InRange(orbit.transform.eulerAngles.y, yaw + 39, yaw + 41);
		Assert.False(menu.buyPanel.activeSelf);

		// Opening the rim screen swings the camera to stopAngle. Scrolling clamps the distance to
		// the minimum or maximum.
		Run("click RimButton", "frames 150");
		Assert.InRange(orbit.transform.eulerAngles.y, orbit.stopAngle - 1, orbit.stopAngle + 1);
		Run("axis Mouse ScrollWheel -1", "frames 5");
		Assert.Equal(orbit.minimumDistance, orbit.distance);
		Run("axis Mouse ScrollWheel 1", "frames 5");
		Assert.Equal(orbit.maximumDistance, orbit.distance);
	}

	[Fact]
	public void BuyingWithCashEqualToTheCostLeavesNothing()
	{
		PlayerPrefsObscured.SetInt("cash", 2000);
		Open();
		// Cash equal to the price is enough: 2000 − 2000 leaves 0 and the car is owned.
		Run("click RaceButton", "click SelectButton", "click RightArrow", "click SelectButton", "click BuyButton");
		Assert.True(data.vehicles[1].owned);
		Assert.Equal(0, (int)data.cash);
	}

	[Fact]
	public void CupComesFromTheMedalPointsOfItsRaces()
	{
		// Each row replaces all four race bests of championship 1 before a relaunch, and cups
		// holds the cup expected for that row. The last row leaves 20000 in race 0, which earns a
		// bronze medal.
		int[][] points = { new[] { 40000, 45000, 37500, 30000 }, new[] { 40000, 45000, 50000, 30000 }, new[] { 30000, 33750, 0, 0 }, new[] { 20000, 22500, 25000, 0 } };
		Championship.Medal[] cups = { Championship.Medal.silver, Championship.Medal.gold, Championship.Medal.bronze, Championship.Medal.none };
		for (int c = 0; c < points.Length; c++)
		{
			for (int j = 0; j < 4; j++)
				PlayerPrefsObscured.SetInt("maxPoints_1_" + j, points[c][j]);
			Reopen();
			Assert.Equal(cups[c], data.championships[1].cup);
		}
		Assert.Equal(Championship.Medal.bronze, data.championships[1].tracks[0].medal);
	}

	[Fact]
	public void AChampionshipUnlocksWithThePreviousCupAndCongratulatesOnce()
	{
		Open();
		Assert.True(data.championships[1].locked);
		Assert.True(data.tracks[4].locked);
		Assert.False(data.tracks[2].locked);

		// 20000 and 12500 points in Rookie races 0 and 1 unlock Pro Cup and track 4. The
		// congratulation shows on the launch that unlocks it and not on the next one.
		PlayerPrefsObscured.SetInt("maxPoints_0_0", 20000);
		PlayerPrefsObscured.SetInt("maxPoints_0_1", 12500);
		Reopen();
		Assert.False(data.championships[1].locked);
		Assert.False(data.tracks[4].locked);
		Assert.Equal("Congratulations!\n\nYou have just unlocked a new Championship:\nPro Cup Championship", Label("LockedMessage"));
		Reopen();
		Assert.False(menu.lockedPanel.activeSelf);
	}

	[Fact]
	public void BackPutsBackWhatWasOnlyPreviewed()
	{
		Open();
		// Back after previewing another car brings the owned coupe back and removes the previewed
		// roadster.
		Run("click RaceButton", "click SelectButton", "click RightArrow", "click BackButton");
		Assert.NotNull(Active("coupe_Garage(Clone)"));
		Assert.Null(Active("roadster_Garage(Clone)"));
		// Back after previewing rims restores the classic rim and leaves selectedRim at 0.
		Run("click SelectButton", "click RimButton", "click RightArrow", "click RightArrow", "click BackButton");
		Assert.Equal("Rims/ClassicRight", Wheel("coupe"));
		Assert.Equal(0, data.vehicles[0].selectedRim);
	}

	[Fact]
	public void BackToTheMainMenuListensToEachCheckboxOnce()
	{
		Open();
		Run("click RaceButton", "click BackButton", "click CareerButton", "click BackButton");
		// Going back to the main menu twice must not add the checkbox handlers a second time.
		Assert.Single(menu.leaderboardLocalChk.onStateChange.GetInvocationList());
		Assert.Single(menu.freerideChk.onStateChange.GetInvocationList());
	}

	[Fact]
	public void TheSelectedRimIsKeptWhenRimsWereBoughtOutOfOrder()
	{
		PlayerPrefsObscured.SetInt("cash", 2000);
		Open();
		// Two rims are bought by moving left, so they are owned in a different order than their
		// rim indexes. The spoke rim must stay shown, and still be shown after a relaunch.
		Run("click RaceButton", "click SelectButton", "click RimButton", "click LeftArrow", "click SelectButton", "click BuyButton");
		Run("click LeftArrow", "click SelectButton", "click BuyButton", "click BackButton", "click BackButton");
		Assert.Equal("Rims/SpokeRight", Wheel("coupe"));
		Reopen();
		Assert.Equal("Rims/SpokeRight", Wheel("coupe"));
	}
}

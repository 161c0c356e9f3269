/*
 * Drives the menu's leaderboard and submit-score panels with typed commands (click, check, send,
 * frames) and reads the rendered rows back as text. Local scores live in numbered PlayerPrefs
 * slots (playerName0, trackPoints0, ...). World and country scores go through a storage service
 * whose data sits in a file under dataFolder. MenuManager also keeps a static cache of local
 * scores, which must be emptied whenever a run starts. The constructor seeds the name and country,
 * Open runs the Boot-to-menu frame and fetches the components, and NewRun simulates a relaunch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The Menu level's leaderboard panel and submit panel, driven by the typed commands.</summary>
public class LeaderboardTests : GameTest
{
	/// <summary>
	/// Command output is collected in a StringWriter that no test reads.
	/// </summary>
	Commands commands = new Commands(new StringWriter());
	MenuManager menu;
	PersistentData data;

	public LeaderboardTests()
	{
		// xUnit builds a new instance for each test, so this runs before every test. Without it,
		// the static cache would carry scores over from an earlier test.
		ClearScoreCache();
		PlayerPrefs.SetString("playerName", "Ayrton");
		PlayerPrefs.SetString("CountryCode", "FR");
	}

	/// <summary>A run of the program starts with MenuManager's static score cache empty.</summary>
	static void ClearScoreCache()
	{
		((IList)typeof(MenuManager).GetField("playersLocalScore", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
	}

	void Open()
	{
		UnityHost.RunFrames(1);
		menu = Find<MenuManager>();
		data = Find<PersistentData>();
	}

	void NewRun()
	{
		UnityHost.Shutdown();
		// The cache is static and outlives Shutdown, so it is cleared before Restart, or the
		// relaunch would still show old scores.
		ClearScoreCache();
		Restart("Boot");
		Open();
	}

	void Run(params string[] lines)
	{
		foreach (string line in lines)
			commands.Run(line);
	}

	/// <summary>Submits a score for the leaderboard's track, as the submit button does.</summary>
	void Submit(int points)
	{
		// SubmitScore is sent by name and reads the track's points, so the points are set first.
		data.tracks[1].points = points;
		Run("send MenuManager SubmitScore");
	}

	/// <summary>Rank, name, car icon, time, points, flag and date of row n, or null when it is hidden.</summary>
	string Row(int n)
	{
		// Rows are the grid children referenceEntry1, referenceEntry2, ... A row that is inactive
		// in the hierarchy means there is no score at that rank.
		Transform row = menu.LeaderboardPanel.transform.Find("LeaderboardGrid/referenceEntry" + n);
		if (!row.gameObject.activeInHierarchy)
			return null;
		List<string> seen = new List<string>();
		foreach (string part in new string[] { "labelRank", "labelUsername", "spriteCar", "labelTime", "labelPoints", "SpriteFlag", "labelDate" })
		{
			Transform t = row.Find(part);
			// Each part is either a label, which gives its text, or a sprite, which gives its
			// sprite name.
			seen.Add(t.GetComponent<UILabel>() != null ? t.GetComponent<UILabel>().text : t.GetComponent<UISprite>().spriteName);
		}
		return string.Join(" ", seen);
	}

	/// <summary>
	/// Dates are shown as month-day-year, so a score saved during the test shows today's date in
	/// that form.
	/// </summary>
	static string Today() { return DateTime.Now.ToString("MM-dd-yyyy"); }

	[Fact]
	public void LocalScoresAreStoredInRankOrderShownAndKeptAcrossRuns()
	{
		// Slot 0 holds an older score of 5000 on harbour. Submitting 7000 must put the new score
		// in slot 0 and move the old one to slot 1, keeping the slots in rank order.
		PlayerPrefs.SetString("playerName0", "Ana");
		PlayerPrefs.SetString("trackName0", "harbour");
		PlayerPrefs.SetString("trackTime0", "01:50");
		PlayerPrefs.SetInt("trackPoints0", 5000);
		PlayerPrefs.SetInt("selectedVehicle0", 2);
		PlayerPrefs.SetString("countryCode0", "");
		PlayerPrefs.SetString("createTime0", "01-02-2025");
		Open();
		// Turning the online-world flag off makes the submit store the score locally.
		data.leaderboardOnlineWorld = false;
		data.selectedVehicle = 1;
		data.tracks[1].time = "01:23";
		Submit(7000);
		Assert.Equal("Ayrton", PlayerPrefs.GetString("playerName0"));
		Assert.Equal("Ana", PlayerPrefs.GetString("playerName1"));

		// After a relaunch the rows come from PlayerPrefs alone. The empty saved country shows as
		// XX, vehicle 2 shows the GT icon and vehicle 1 the Roadster icon.
		NewRun();
		Run("click LeaderboardButton", "check LocalCheckbox on");
		Assert.Equal("Harbour", menu.selectionNameLabel.text);
		Assert.Equal("1 Ayrton CarIcon_Roadster 01:23 7000 FR " + Today(), Row(1));
		Assert.Equal("2 Ana CarIcon_GT 01:50 5000 XX 01-02-2025", Row(2));
		Assert.Null(Row(3));
	}

	[Fact]
	public void WorldScoresAreStoredOnlineAndRankedFromThePageStart()
	{
		Open();
		data.tracks[1].time = "01:05";
		// Eleven scores from 100 to 1100 are submitted. Page one ranks them highest first, and the
		// next page starts at rank 11 with the score of 100.
		for (int points = 100; points <= 1100; points += 100)
			Submit(points);
		Run("click LeaderboardButton");
		// Opening the leaderboard hides the banner, and closing it shows the banner again.
		Assert.False(GoogleMobileAdsUnity.bannerView.shown);
		Assert.Equal("1 Ayrton CarIcon_Coupe 01:05 1100 FR " + Today(), Row(1));
		Run("click NextPageButton");
		Assert.Equal("11 Ayrton CarIcon_Coupe 01:05 100 FR " + Today(), Row(1));
		Assert.Null(Row(2));

		// A document that carries its own creation date shows that date.
		com.shephertz.app42.paas.sdk.csharp.App42API.BuildStorageService().InsertJSONDocument("LEADERBOARD", "leaderboard",
			new Dictionary<string, object> { { "playerName", "Old" }, { "trackId", "canyon" }, { "trackTime", "03:00" }, { "score", 5 }, { "vehicle", 2 }, { "createdAt", "07/04/2024 10:00:00" } },
			new UnitySavingCallBack(menu));
		// Moving to another track and back, then Previous, reloads from the first page. The
		// inserted document shows its own creation time, reformatted with dashes.
		Run("click LeadRightArrow", "click PreviousPageButton");
		Assert.Equal("1 Old CarIcon_GT 03:00 5 XX 07-04-2024", Row(1));
		Run("click LeaderboardCloseButton");
		Assert.False(menu.LeaderboardPanel.activeSelf);
		Assert.True(GoogleMobileAdsUnity.bannerView.shown);
	}

	[Fact]
	public void TheCountryBoardShowsThePlayersCountryAndAFlagReloadsIt()
	{
		Open();
		// The first score is stored under FR. Clicking the DE flag changes the saved country, so
		// the next score is stored under DE.
		Submit(5000);
		Run("click LeaderboardButton", "click LeadFlag_DE");
		Assert.Equal("DE", PlayerPrefs.GetString("CountryCode"));
		Submit(9000);
		// The country board lists only scores of the selected country. Clicking a flag reloads it
		// for that country: one row for DE, then one row for FR.
		Run("check CountryCheckbox on");
		Assert.Equal("1 Ayrton CarIcon_Coupe 02:00 9000 DE " + Today(), Row(1));
		Assert.Null(Row(2));
		Run("click LeadFlag_FR");
		Assert.Equal("1 Ayrton CarIcon_Coupe 02:00 5000 FR " + Today(), Row(1));
		Assert.Null(Row(2));
	}

	[Fact]
	public void AScoreFromARaceIsSubmittedAtOnceOrFromTheSubmitPanel()
	{
		Open();
		// These flags make the return to level 1 deal with the race score. With autoSubmitScore
		// "false" the submit panel opens instead of the leaderboard. With "true" the score is sent
		// at once and no panel shows. Both values are stored as strings in the obscured prefs.
		data.submitScore = true;
		data.showLeaderBoardOnLevelLoad = true;
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("autoSubmitScore", "false");
		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("leaderboardOnline", "false");
		data.selectedTrack = 2;
		data.tracks[2].points = 4200;
		// Open's frame lets the requested level load finish, and it refetches the menu components
		// of the new level.
		Application.LoadLevel(1);
		Open();
		Assert.True(menu.SubmitScorePanel.activeSelf);
		Assert.False(menu.LeaderboardPanel.activeSelf);
		Run("click SubmitButton");
		Assert.False(menu.SubmitScorePanel.activeSelf);
		Assert.Equal("Canyon", menu.selectionNameLabel.text);
		Assert.Equal("1 Ayrton CarIcon_Coupe 02:00 4200 FR " + Today(), Row(1));

		CodeStage.AntiCheat.PlayerPrefsObscured.SetString("autoSubmitScore", "true");
		data.tracks[2].points = 4300;
		Application.LoadLevel(1);
		Open();
		Assert.False(menu.SubmitScorePanel.activeSelf);
		Assert.StartsWith("1 Ayrton CarIcon_Coupe 02:00 4300", Row(1));
		Assert.StartsWith("2 Ayrton CarIcon_Coupe 02:00 4200", Row(2));
	}

	[Fact]
	public void AFailingLoadOrSaveShowsTheErrorAndEndsTheRequest()
	{
		// A directory placed at the storage file's path makes both reading and writing throw. Each
		// must show the error panel, clear the loading or saving flag, hide the saving image and
		// re-enable the local checkbox.
		Directory.CreateDirectory(Path.Combine(dataFolder, "App42_LEADERBOARD_leaderboard.json"));
		Open();
		Run("click LeaderboardButton");
		Assert.True(menu.leaderboardError.activeSelf);
		Assert.False(menu.loading);
		Assert.True(menu.leaderboardLocalChk.enabled);
		Run("click LeaderboardErrorCloseButton", "send MenuManager SubmitScore");
		Assert.True(menu.leaderboardError.activeSelf);
		Assert.False(menu.saving);
		Assert.False(data.guiSavingTexture.gameObject.activeSelf);

		// While loading is true, a check of the local checkbox is refused and it stays unchecked.
		// Once loading ends, the same check sticks.
		menu.loading = true;
		Run("frames 1", "check LocalCheckbox on");
		Assert.False(menu.leaderboardLocalChk.isChecked);
		menu.loading = false;
		Run("frames 1", "check LocalCheckbox on");
		Assert.True(menu.leaderboardLocalChk.isChecked);
	}

	[Fact]
	public void PagesMoveByTenAndStepBackAndTracksWrapPastTrackZero()
	{
		// Twelve local harbour scores from 1200 down to 100, already in rank order.
		for (int i = 0; i < 12; i++)
		{
			PlayerPrefs.SetString("playerName" + i, "P" + i);
			PlayerPrefs.SetString("trackName" + i, "harbour");
			PlayerPrefs.SetInt("trackPoints" + i, 1200 - i * 100);
		}
		Open();
		// Previous on the first page stays on page one; it does not move before rank 1.
		Run("click LeaderboardButton", "check LocalCheckbox on", "click PreviousPageButton");
		Assert.StartsWith("1 P0", Row(1));
		Assert.StartsWith("10 P9", Row(10));
		// Two clicks on Next only reach page two (ranks 11 and 12), so paging stops at the last
		// page with scores. One Previous goes back to page one.
		Run("click NextPageButton", "click NextPageButton");
		Assert.StartsWith("11 P10", Row(1));
		Assert.StartsWith("12 P11", Row(2));
		Assert.Null(Row(3));
		Run("click PreviousPageButton");
		Assert.StartsWith("1 P0", Row(1));

		// Left from Harbour wraps past track zero to Mountain Pass, which has no scores, so row 1
		// is hidden.
		Run("click LeadLeftArrow");
		Assert.Equal("Mountain Pass", menu.selectionNameLabel.text);
		Assert.Null(Row(1));
		Run("click LeadRightArrow");
		Assert.Equal("Harbour", menu.selectionNameLabel.text);
	}
}

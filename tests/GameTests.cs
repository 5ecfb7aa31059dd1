/*
 * These tests drive the game only through Host.Do commands, then check object activity, text
 * fields, saved prefs, engine statics and the captured console output. State lives in statics
 * (Engine, PlayerPrefs, Time, MadLevel, Console), so parallel runs are turned off for the
 * assembly. PlayerPrefs and Time.timeScale also carry over from one test to the next, so a test
 * that depends on Score sets it first. The Level helper clicks Play, selects a level by name and
 * runs one frame, so the gameplay script has started before any assertion.
 */
using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One short test for each thing the game does, then the rules that those rest on. Each test
/// starts from a fresh main menu and goes on through the example host's own commands.
/// </summary>
public class GameTests
{
	/// <summary>
	/// This is the exact line that OpenURL prints for the store page, including the newline
	/// WriteLine adds. Output endings are compared against it.
	/// </summary>
	const string storePage = "open https://play.google.com/store/apps/details?id=com.example.offroad.truck.transport\n";
	readonly StringWriter printed = new StringWriter();

	public GameTests()
	{
		// Every stub print lands in printed, including ads, sounds, opened pages and quit.
		Console.SetOut(printed);
		// Some tests turn the boost flag on, and the static outlives each test instance, so it is
		// reset here.
		GameDataExample.IsBoostPurchased = false;
		Menu();
	}

	string Printed => printed.ToString();
	/// <summary>
	/// These are read at each use, so after a Retry or a load they give the new scene's script. The
	/// cast throws if the current scene's script is of the other type.
	/// </summary>
	static MainMenu menu => (MainMenu)Host.script;
	static GamePlay play => (GamePlay)Host.script;

	static void Do(params string[] lines)
	{
		foreach (var line in lines)
			Host.Do(line);
	}

	static MainMenu Menu()
	{
		Host.Load("MainMenu");
		// One frame runs the menu's Start before any panel is checked.
		Do("frames 1");
		return menu;
	}

	static GamePlay Level(string number)
	{
		Do("click Play", "select Level " + number, "frames 1");
		return play;
	}

	/// <summary>
	/// The result lists the indices of active objects. For example, parking with only spot 2 active
	/// gives [2].
	/// </summary>
	static int[] OnAt(GameObject[] objects) => Enumerable.Range(0, objects.Length).Where(i => objects[i].activeSelf).ToArray();

	[Fact]
	public void TheMenuOpensOnTheMainPanelWithAnEntryAd_ABoostOwnerSeesNoBtn1AndNoAds()
	{
		Assert.Equal((true, false, false, false, true),
			(menu.mainPanel.activeSelf, menu.settings.activeSelf, menu.ratePanel.activeSelf, menu.exitPanel.activeSelf, menu.btn1.activeSelf));
		Assert.Contains("ad entry", Printed);
		GameDataExample.IsBoostPurchased = true;
		// The output is cleared so the owner's menu is judged on its own lines.
		printed.GetStringBuilder().Clear();
		var owner = Menu();
		// These clicks print ads for a player without the boost, so the absence of "ad " shows the
		// boost stops them.
		Do("click MoreGames", "click Play");
		Assert.False(owner.btn1.activeSelf);
		Assert.DoesNotContain("ad ", Printed);
	}

	[Fact]
	public void PlayLoadsLevelSelectWithAClickAndAPlayAd()
	{
		Do("click Play");
		Assert.Equal("MadLevel", Engine.loadedScene);
		Assert.Contains("sound click\nad play\n", Printed);
	}

	[Fact]
	public void ExitOrEscapeShowsTheRatePanel_LaterAsksToExit_NoGoesBack_YesQuits()
	{
		Do("click Exit");
		Assert.True(menu.exit && menu.ratePanel.activeSelf && !menu.mainPanel.activeSelf);
		Do("click Later");
		Assert.True(menu.exitPanel.activeSelf && !menu.ratePanel.activeSelf && !menu.exit);
		Do("click No");
		Assert.True(menu.mainPanel.activeSelf && !menu.exitPanel.activeSelf);
		// Held keys last for one frame, so the frame must follow the hold for Update to see
		// Escape.
		Do("hold Escape", "frames 1");
		Assert.True(menu.exit && menu.ratePanel.activeSelf);
		Do("click Later", "click Yes");
		Assert.True(menu.exitPanel.activeSelf && Engine.quit);
		Assert.EndsWith("quit\n", Printed);
	}

	[Fact]
	public void RateUsShowsTheRatePanel_NowOpensTheStorePage_LaterOrCloseGoBack()
	{
		Do("click RateUs");
		Assert.True(menu.ratePanel.activeSelf && !menu.mainPanel.activeSelf);
		Do("click Later");
		Assert.True(menu.mainPanel.activeSelf && !menu.ratePanel.activeSelf && !menu.exitPanel.activeSelf);
		Do("click RateUs", "click CloseRatePanel");
		Assert.True(menu.mainPanel.activeSelf && !menu.ratePanel.activeSelf);
		Do("click RateUs", "click Now");
		Assert.False(menu.ratePanel.activeSelf);
		Assert.EndsWith("ad rate\n" + storePage, Printed);
	}

	[Fact]
	public void MoreGamesOpensTheMoreAppsPageWithAnAd()
	{
		Do("click MoreGames");
		Assert.EndsWith("ad moregames\nopen " + allAds.MORE_APPS_URL + "\n", Printed);
	}

	[Fact]
	public void SettingsSwitchPanelsAndSaveTheSteeringChoice()
	{
		Do("click Settings");
		Assert.True(menu.settings.activeSelf && !menu.mainPanel.activeSelf);
		Do("click CloseSettingPanel");
		Assert.True(menu.mainPanel.activeSelf && !menu.settings.activeSelf);
		Do("click Settings", "click optTouch");
		Assert.Equal("Touch", PlayerPrefs.GetString("optSteering"));
		Assert.True(menu.mainPanel.activeSelf && !menu.settings.activeSelf);
		Do("click Settings", "click optSteer");
		Assert.Equal("Steer", PlayerPrefs.GetString("optSteering"));
		Assert.True(menu.mainPanel.activeSelf && !menu.settings.activeSelf);
		Do("click Settings", "click ClosePlayPanel");
		Assert.True(menu.mainPanel.activeSelf);
	}

	[Fact]
	public void TriggerAudioMutesAndUnmutesWithItsSprite()
	{
		var image = menu.volumeBtn.GetComponent<Image>();
		Do("click triggerAudio");
		// The "?." keeps a missing sprite as a failed comparison instead of an exception.
		Assert.Equal((0f, "off"), (AudioListener.volume, image.sprite?.name));
		Do("click triggerAudio");
		Assert.Equal((1f, "on"), (AudioListener.volume, image.sprite?.name));
	}

	[Fact]
	public void ChoosingALevelStartsItByItsArgument()
	{
		PlayerPrefs.SetInt("Score", 1200);
		Do("click Play", "select Level 3");
		// Time.timeScale is zeroed before the level's first frame, and the final assertion expects
		// it back at 1. Argument 3 gives parking index 2 as the only spot shown.
		Time.timeScale = 0;
		Do("frames 1");
		Assert.Equal(("GamePlay", "3", "Level 3", "1200"), (Engine.loadedScene, MadLevel.arguments, play.levelNumber.text, play.score.text));
		Assert.Equal([2], OnAt(play.parking));
		Assert.Empty(OnAt(play.oilDrums).Concat(OnAt(play.arrows)));
		Assert.False(play.success.activeSelf || play.fail.activeSelf || play.pause.activeSelf);
		Assert.Contains("ad loading", Printed);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void TheTimeLabelCountsDownFrom350SecondsAndFailsAtZero()
	{
		var play = Level("1");
		Assert.Equal("05:50", play.time.text);
		Do("frames 1 300");
		Assert.Equal("05:49", play.time.text);
		Do("frames 1 60");
		Assert.Equal("00:00", play.time.text);
		Assert.True(play.fail.activeSelf);
	}

	[Fact]
	public void EachEnemyHitTakesAQuarter_YellowAtHalf_RedAtAQuarter_FailAtZero()
	{
		var play = Level("1");
		var bar = play.progressBar;
		Do("enemy", "frames 1");
		Assert.Equal((0.75f, Color.white), (bar.fillAmount, bar.color));
		Do("enemy", "frames 1");
		Assert.Equal((0.5f, Color.yellow), (bar.fillAmount, bar.color));
		Do("enemy", "frames 1");
		Assert.Equal((0.25f, Color.red), (bar.fillAmount, bar.color));
		// The fourth hit empties the bar, and as the failed-signal test shows, the fail screen
		// comes a frame after that.
		Do("enemy", "frames 2");
		Assert.True(play.fail.activeSelf);
	}

	[Fact]
	public void ACrashShowsTheFailScreenWithTheScore_FrozenAndSilent()
	{
		PlayerPrefs.SetInt("Score", 700);
		var play = Level("1");
		Do("crash", "frames 1");
		Assert.True(play.fail.activeSelf);
		Assert.Equal("700", play.failedScore.text);
		Assert.Equal(RigidbodyConstraints.FreezeAll, play.Players.GetComponent<Rigidbody>().constraints);
		Assert.Equal(0, Time.timeScale);
		Assert.False(play.backgroundMusic.activeSelf);
	}

	[Fact]
	public void AnUnloadShowsTwoDrumsAndTheNextSpotUntilTheLastDelivery()
	{
		var play = Level("3");
		var body = play.Players.GetComponent<Rigidbody>();
		// Freezing first lets the test see the unload set the constraints back to None.
		body.constraints = RigidbodyConstraints.FreezeAll;
		// Level 3 starts at spot 2. The first unload shows drums 4 and 5 and moves to spot 3. The
		// second shows 6 and 7, hides every spot and succeeds.
		Do("signal GamePlay.isReadToUnload", "frames 1");
		Assert.Equal([4, 5], OnAt(play.oilDrums));
		Assert.Equal([3], OnAt(play.parking));
		Assert.Null(GameObject.Find("Item[Button](Clone)"));
		Assert.Equal(RigidbodyConstraints.None, body.constraints);
		Assert.False(play.success.activeSelf);
		Do("signal GamePlay.isReadToUnload", "frames 1");
		Assert.Equal([4, 5, 6, 7], OnAt(play.oilDrums));
		Assert.Empty(OnAt(play.parking));
		Assert.True(play.success.activeSelf);
	}

	[Fact]
	public void AParkShowsTheNextSpotAndHidesTheTrucksArrow()
	{
		var play = Level("1");
		Do("signal GamePlay.parked", "frames 2");
		Assert.Equal([1], OnAt(play.parking));
		Assert.False(play.Players.GetComponent<CarParked>().arrow.activeSelf);
	}

	[Fact]
	public void AParkAdds500AndSavesItAtOnce()
	{
		PlayerPrefs.SetInt("Score", 1000);
		var play = Level("1");
		Do("signal GamePlay.isParked", "frames 1");
		// After a single frame, the field and the saved pref both hold 1000 + 500.
		Assert.Equal((1500, 1500), (play.totalScore, PlayerPrefs.GetInt("Score")));
	}

	[Fact]
	public void TheParkedSignalTurnsCollisionsBackOn()
	{
		var body = Level("1").Players.GetComponent<Rigidbody>();
		body.detectCollisions = false;
		// The text "1" goes through Convert.ChangeType to the field's type.
		Do("signal CarParked.parked 1", "frames 1");
		Assert.True(body.detectCollisions);
	}

	[Fact]
	public void TheFailedSignalEmptiesTheBarAndFailsOnTheNextFrame()
	{
		var play = Level("1");
		Do("signal GamePlay.failed", "frames 1");
		Assert.Equal(0f, play.progressBar.fillAmount);
		Assert.False(play.fail.activeSelf);
		Do("frames 1");
		Assert.True(play.fail.activeSelf);
	}

	[Fact]
	public void ACompletedLevelShowsSuccess_IsMarkedCompleted_AndGoesOnTwoSecondsLater()
	{
		PlayerPrefs.SetInt("Score", 900);
		var play = Level("1");
		Do("signal GamePlay.isReadToUnload", "frames 1");
		Assert.True(play.success.activeSelf && play.levelUpSound.activeSelf && !play.backgroundMusic.activeSelf);
		Assert.Equal("900", play.successScore.text);
		Assert.Equal(RigidbodyConstraints.FreezeAll, play.Players.GetComponent<Rigidbody>().constraints);
		Assert.Equal(0, Time.timeScale);
		Assert.True(MadLevelProfile.IsCompleted("Level 1"));
		// 95 frames of 0.02 s make 1.9 s, and the level is still there. The 10 more frames reach
		// 2.1 s, and by then the next level has loaded.
		Do("frames 95");
		Assert.Same(play, Host.script);
		Do("frames 10");
		Assert.Equal(("Level 2", "2"), (MadLevel.currentLevelName, MadLevel.arguments));
		Assert.NotSame(play, Host.script);
	}

	[Fact]
	public void EachResultScreenShowsOneAd_NoneForABoostOwner()
	{
		Level("1");
		Do("signal GamePlay.isReadToUnload", "frames 5", "click Retry", "frames 1", "crash", "frames 5");
		// Split gives one more piece than there are matches, so 2 means each ad appeared exactly
		// once.
		Assert.Equal((2, 2), (Printed.Split("ad success").Length, Printed.Split("ad fail").Length));
		GameDataExample.IsBoostPurchased = true;
		printed.GetStringBuilder().Clear();
		Do("click Retry", "frames 1", "crash", "frames 5");
		Assert.True(play.fail.activeSelf);
		Assert.DoesNotContain("ad ", Printed);
	}

	[Fact]
	public void PauseResumeRetryRestartNextHomeRateAndLevelSelectButtons()
	{
		var play = Level("2");
		Do("click Pause");
		Assert.True(play.pause.activeSelf && Time.timeScale == 0);
		Do("click Resume");
		Assert.True(!play.pause.activeSelf && Time.timeScale == 1);
		Do("click Rate");
		Assert.EndsWith(storePage, Printed);
		foreach (var button in new[] { "Retry", "Restart" })
		{
			Do("click " + button, "frames 1");
			Assert.NotSame(play, Host.script);
			// GameTests.play names the static property, because the local play hides it.
			Assert.Equal("Level 2", GameTests.play.levelNumber.text);
		}
		Do("click Next");
		Assert.Equal("MadLevel", Engine.loadedScene);
		// Select loads the level inside Engine.Run at once, so Home is clicked on the new GamePlay
		// without a frame in between.
		Do("select Level 2", "click Home");
		Assert.Equal("MainMenu", Engine.loadedScene);
		// The frame starts the menu again before Play is clicked.
		Do("frames 1", "click Play", "select Level 2", "click LoadLevelSelectScreen");
		Assert.Equal("MadLevel", Engine.loadedScene);
	}

	[Fact]
	public void TheArrowTurnsToTheCurrentSpotEveryFrame()
	{
		var play = Level("3");
		var arrow = play.Players.GetComponent<CarParked>().arrow.transform;
		// Build never moves the arrow, so it sits at the origin. Spot 2 is at (-35, 0, 40), so
		// forward is that vector normalized.
		Assert.Equal((play.parking[2].transform.position - arrow.position).normalized, arrow.forward);
		Do("signal GamePlay.isReadToUnload", "frames 1");
		Assert.Equal((play.parking[3].transform.position - arrow.position).normalized, arrow.forward);
	}

	/// <summary>
	/// For 125.4 s the fraction is dropped, giving 2 min 5 s. 3725 s is 1 h 2 min 5 s, the only
	/// case that shows hours.
	/// </summary>
	[Theory]
	[InlineData(125.4f, "02:05")]
	[InlineData(3725f, "01:02:05")]
	[InlineData(7f, "00:07")]
	public void TheTimeLabelShowsHoursOnlyFromAnHourUp(float seconds, string label) =>
		Assert.Equal(label, Level("1").convertToHHMMSS(seconds));

	/// <summary>
	/// The columns are the level, then first spot, first drum index, deliveries, and the spot after
	/// one park. For example, level 4 starts at spot 3 and moves to spot 7.
	/// </summary>
	[Theory]
	[InlineData("2", 1, 3, 1, 3)]
	[InlineData("4", 3, 7, 2, 7)]
	public void TheLevelTableGivesTheFirstSpotDrumsDeliveriesAndTheSpotAfterAPark(string level, int spot, int drum, int deliveries, int parkedSpot)
	{
		var play = Level(level);
		Assert.Equal((spot, drum, deliveries), (play.parkIndex, play.drum, play.count));
		Do("signal GamePlay.parked", "frames 1");
		Assert.Equal(parkedSpot, play.parkIndex);
		Assert.True(play.parking[parkedSpot].activeSelf && !play.parking[parkedSpot - 1].activeSelf);
	}

	[Fact]
	public void AnUnknownLevelArgumentCompletesAtOnce()
	{
		// "13" names no level. It is set directly, and the scene loads without MadLevel, so level
		// and count stay 0 and the level succeeds on its first frame.
		MadLevel.arguments = "13";
		Host.Load("GamePlay");
		Do("frames 1");
		Assert.Equal((0, 0), (play.level, play.count));
		Assert.True(play.success.activeSelf);
	}

	[Fact]
	public void TheLastLevelOfTheGroupGoesBackToLevelSelect()
	{
		Level("12");
		// Two unloads complete level 12. 105 frames make 2.1 s, which passes the delay before
		// moving on, and with no further level in its group the game returns to level select.
		Do("signal GamePlay.isReadToUnload", "frames 1", "signal GamePlay.isReadToUnload", "frames 105");
		Assert.Equal("MadLevel", Engine.loadedScene);
	}
}

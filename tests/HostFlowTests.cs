// The menu -> map -> round -> result flow, through the host's commands on a fresh database.
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class HostFlowTests
{
	/// <summary>
	/// Tapping a level's text label on the map starts that level.
	/// </summary>
	const string Level1 = "World/Level1/Text";

	static bool Active(string path)
	{
		GameObject go = Scene.Find(path);
		return go != null && go.activeInHierarchy;
	}

	/// <summary>Waits (up to a limit) until the object at path is active or, with active false, gone.</summary>
	static void WaitFor(TestGame g, string path, bool active = true, Action eachSecond = null)
	{
		// At most 300 one-second steps; eachSecond runs before each step, and the final assert
		// fails the test on time-out.
		for (int i = 0; i < 300 && Active(path) != active; i++)
		{
			eachSecond?.Invoke();
			g.Do("wait 1");
		}
		Assert.Equal(active, Active(path));
	}

	[Fact]
	public void MenuMirrorsSettingsSavesSfxAndStartHidesIt()
	{
		using TestGame g = new TestGame("UPDATE GameSettings SET music = 'False'");
		// Music is seeded off, so the menu's Music toggle must start off while Sfx keeps its
		// default on.
		string menu = g.Show("Canvas/MainMenu");
		Assert.Contains("Sfx [toggle on]", menu);
		Assert.Contains("Music [toggle off]", menu);

		g.Do("click Canvas/MainMenu/Sfx");
		// The click writes the new sfx value straight to the database.
		Assert.Equal("False", g.Value("SELECT sfx FROM GameSettings"));

		g.Do("click Canvas/MainMenu/Start");
		g.Do("wait 1");
		// A second after Start the menu is gone and the map is shown.
		Assert.DoesNotContain("MainMenu", g.Show());
		Assert.Contains("LevelSelection", g.Show());
	}

	[Fact]
	public void MapShowsOnlyLevelOneUnlockedAndLockedLevelsDoNothing()
	{
		using TestGame g = new TestGame();
		g.Do("click Canvas/MainMenu/Start");
		// On a fresh database only level 1 plays Unlocking; levels 2 to 6 stay Locked.
		Assert.Contains("anim=Unlocking", g.Show("World/Level1/Armature"));
		for (int i = 2; i <= 6; i++)
		{
			Assert.Contains("anim=Locked", g.Show("World/Level" + i + "/Armature"));
		}

		g.Do("click World/Level2/Text");
		// Tapping a locked level leaves the map open and starts no round.
		Assert.True(Active("Canvas/LevelSelection"));
		Assert.False(Active("Game"));
	}

	[Fact]
	public void MapScrollsToTheLastOpenLevelAndEachNextTapStepsThreeNodes()
	{
		using TestGame g = new TestGame("UPDATE Node SET locked = 'False'");
		// All nodes are unlocked, so the map opens scrolled to the last open level.
		g.Do("click Canvas/MainMenu/Start");
		RectTransform content = g.Get<RectTransform>("LevelSelection/Scroll View/Viewport/Content");
		string map = g.Show("Canvas/LevelSelection");
		Assert.Contains("Previous [button]", map);
		Assert.Contains("Bonus [button]", map);
		g.Do("wait 1");
		Assert.Equal(-1800f, content.anchoredPosition.x);

		// A second tap during the scroll goes on from its end, unless that end is the last step.
		void TapNext(bool twice)
		{
			g.Do("click Canvas/LevelSelection/Next");
			g.Do("wait 0.2");
			if (twice)
				g.Do("click Canvas/LevelSelection/Next");
			g.Do("wait 1");
		}
		TapNext(true);
		// Each step moves the content 1350 left: two taps from −1800 reach −4500.
		Assert.Equal(-4500f, content.anchoredPosition.x);
		TapNext(false);
		TapNext(true);
		// One tap gives −5850; of the next two only the first counts, stopping at −7200, the last
		// step, where Next turns off.
		Assert.Equal(-7200f, content.anchoredPosition.x);
		Assert.Contains("Next [button off]", g.Show("Canvas/LevelSelection"));
	}

	[Fact]
	public void LevelOneStartsARoundWithItsTitle()
	{
		using TestGame g = new TestGame();
		g.Do("click Canvas/MainMenu/Start");
		g.Do("click " + Level1);
		// The round's info panel shows level 1's title and description.
		Assert.Contains("Title \"Meadow\"", g.Show("Canvas/RoundInfo"));
		Assert.Contains("Description \"Hold the fence against the first larvae\"", g.Show("Canvas/RoundInfo"));
		Assert.False(Active("Canvas/LevelSelection"));
		Assert.True(Active("MainChar(Clone)"));
		// Starting the round raised no exceptions.
		Assert.Empty(UnityStandIn.Engine.Exceptions);
	}

	[Fact]
	public void PausePopupResumesReplaysOpensSettingsAndLeaves()
	{
		// A returning player: level 1 is cleared, so the pause popup's level selection is on.
		using TestGame g = new TestGame("UPDATE Node SET cleared = 'True', starRating = 3, playCount = 1 WHERE id = 1");
		g.Do("click Canvas/MainMenu/Start");
		g.Do("click " + Level1);
		g.Do("click Canvas/Hud/Panel/Pause");
		g.Do("wait 1");
		Assert.Contains("Resume [button]", g.Show("Canvas/PausePopup"));
		g.Do("click Canvas/PausePopup/Resume");
		// Resume closes the popup and the round goes on.
		WaitFor(g, "Canvas/PausePopup", false);
		Assert.True(Active("MainChar(Clone)"));

		g.Do("click Canvas/Hud/Panel/Pause");
		g.Do("wait 1");
		g.Do("click Canvas/PausePopup/Settings");
		// Settings opens the main menu over the pause popup; its Start then only closes the menu.
		Assert.True(Active("Canvas/MainMenu") && Active("Canvas/PausePopup"));
		g.Do("click Canvas/MainMenu/Start");
		WaitFor(g, "Canvas/MainMenu", false);

		g.Do("click Canvas/PausePopup/Replay");
		WaitFor(g, "Canvas/PausePopup", false);
		// Replay closes the popup and starts the round over, with its info panel again.
		Assert.True(Active("Canvas/RoundInfo") && Active("MainChar(Clone)"));

		g.Do("click Canvas/Hud/Panel/Pause");
		g.Do("wait 1");
		g.Do("click Canvas/PausePopup/LevelSelection");
		WaitFor(g, "Canvas/LevelSelection");
		// Level selection ends the round: the player and Game are both gone.
		Assert.False(Active("MainChar(Clone)") || Active("Game"));
	}

	/// <summary>Plays level 1 from the map, tapping every enemy each second until the map is back.</summary>
	static void WinLevelOne(TestGame g)
	{
		g.Do("click Canvas/MainMenu/Start");
		g.Do("click " + Level1);
		// Taps half a unit above each enemy's position every second until the map comes back.
		WaitFor(g, "Canvas/LevelSelection", true, () =>
		{
			foreach (EnemyCharacter enemy in UnityEngine.Object.FindObjectsOfType<EnemyCharacter>())
			{
				Vector3 p = enemy.transform.position;
				// InvariantCulture keeps a decimal point in the command whatever the locale.
				g.Do(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y + 0.5f));
			}
		});
		g.Do("wait 1");
	}

	[Fact]
	public void WonRoundAddsCoinsAndStarsAndUnlocksLevelTwo()
	{
		using TestGame g = new TestGame();
		WinLevelOne(g);
		int coins = int.Parse(g.Value("SELECT coins FROM GameSettings"));
		// Above the seeded 500, so the win paid coins.
		Assert.True(coins > 500);
		Assert.Equal("True", g.Value("SELECT cleared FROM Node WHERE id = 1"));
		Assert.NotEqual("0", g.Value("SELECT starRating FROM Node WHERE id = 1"));
		Assert.Equal("False", g.Value("SELECT locked FROM Node WHERE id = 2"));
		// The map plays Unlock on level 2 and shows the saved coin total.
		Assert.Contains("anim=Unlock", g.Show("World/Level2/Armature"));
		Assert.Contains("Coins \"" + coins + "\"", g.Show("Canvas/LevelSelection"));
	}

	[Fact]
	public void LostRoundOffersReviveForPotionsNoLosesYesGoesOn()
	{
		using TestGame g = new TestGame();
		g.Do("click Canvas/MainMenu/Start");
		g.Do("click " + Level1);
		// Nobody shoots, so the enemies win and the revive popup opens.
		WaitFor(g, "Canvas/RevivePopup");
		g.Do("wait 1");
		// A revive costs 1 potion.
		Assert.Contains("Cost \"1\"", g.Show("Canvas/RevivePopup"));
		g.Do("click Canvas/RevivePopup/No");
		WaitFor(g, "Canvas/LevelSelection");
		// Declining spends nothing: potions stay 5 and coins 500, while the play is counted and
		// level 1 stays uncleared.
		Assert.Equal("5", g.Value("SELECT potions FROM GameSettings"));
		Assert.Equal("500", g.Value("SELECT coins FROM GameSettings"));
		Assert.Equal("1", g.Value("SELECT playCount FROM Node WHERE id = 1"));
		Assert.Equal("False", g.Value("SELECT cleared FROM Node WHERE id = 1"));

		// Waits for the popup to close before starting level 1 again.
		WaitFor(g, "Canvas/RevivePopup", false);
		g.Do("click " + Level1);
		// The round's music stays on after the game-over tune's lead-in would have ended.
		g.Do("wait 3");
		Assert.Equal("normal", Scene.Find("SoundManager").GetComponent<AudioSource>().clip.name);
		WaitFor(g, "Canvas/RevivePopup");
		g.Do("wait 1");
		g.Do("click Canvas/RevivePopup/Yes");
		// Accepting the revive spends one potion, 5 to 4, and the player is back.
		Assert.Equal("4", g.Value("SELECT potions FROM GameSettings"));
		Assert.True(Active("MainChar(Clone)"));
	}

	[Fact]
	public void AReplayWonForFewerStarsKeepsTheStoredStars()
	{
		// Full health is not above 100, so this bonus gives 2 stars.
		using TestGame g = new TestGame("UPDATE Tutorial SET completed = 'True'; UPDATE Node SET cleared = 'True', starRating = 3, playCount = 1,"
			+ " bonus = '{\"data\": {\"100\": {\"min\": 40, \"max\": 60}, \"0\": {\"min\": 5, \"max\": 15}}}' WHERE id = 1");
		WinLevelOne(g);
		// The replay is counted, but the stored 3 stars are kept over the 2 won.
		Assert.Equal("2", g.Value("SELECT playCount FROM Node WHERE id = 1"));
		Assert.Equal("3", g.Value("SELECT starRating FROM Node WHERE id = 1"));
	}
}

// Shooting, quivers, weapon switch, thrown secondaries, drops, multikill, hints 2 and 3.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class WeaponsTests
{
	/// <summary>
	/// Marking every tutorial step completed keeps hints from appearing and taking input during a
	/// round.
	/// </summary>
	const string NoHints = "UPDATE Tutorial SET completed = 'True'";

	/// <summary>A round of level 1 on a fresh database changed by sql.</summary>
	static TestGame Round(string sql = NoHints)
	{
		TestGame g = TestGame.Round(sql);
		// The half-second wait lets the round finish starting before the test spawns enemies or
		// taps.
		g.Do("wait 0.5");
		return g;
	}

	/// <summary>A Minion at x with that health, standing unless given a speed.</summary>
	static EnemyCharacter Enemy(float x, double health, double speed = 0)
	{
		EnemyCharacter enemy = Object.Instantiate(Scene.Prefabs["Minion"].GetComponent<EnemyCharacter>(), new Vector3(x, 0, 0), Quaternion.identity);
		// Speed defaults to 0, so the Minion stays at x on the ground line (y = 0) and its
		// position can be predicted.
		enemy.Initialize(1, "Minion", health, false, speed, 1, 5, -2, false, 10, 1);
		enemy.Create(0, 0, 0, "", true);
		return enemy;
	}

	static double Health(EnemyCharacter enemy)
	{
		// Health is read from the private field by reflection because the test needs the exact
		// remaining value.
		return (double)typeof(EnemyCharacter).GetField("health", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(enemy);
	}

	static int Live<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>().Length;
	}

	[Fact]
	public void TapInFrontFiresFivePelletsForOneQuiverStepHurtsAndReloads()
	{
		using TestGame g = Round();
		EnemyCharacter enemy = Enemy(2, 500);
		g.Do("tap 2 0.8");
		// One tap spawns five pellets but uses only one quiver step, so the HUD reads 4/5.
		Assert.Equal(5, Live<Bullet>());
		Assert.Contains("Shotgun \"4/5\"", g.Show("Hud/Quiver"));
		Assert.Contains("anim=Shotgun_Shoot", g.Show("MainChar(Clone)"));
		g.Do("wait 0.5");
		Assert.Equal(0, Live<Bullet>());
		// All pellets are gone within half a second. Together they took 100 off the enemy's 500.
		Assert.Equal(400, Health(enemy));
		g.Do("wait 1.5");
		// Two seconds after the shot, the quiver is full again at 5/5.
		Assert.Contains("Shotgun \"5/5\"", g.Show("Hud/Quiver"));
	}

	[Fact]
	public void OnlyTapsWithin90DegreesOfFacingFire()
	{
		using TestGame g = Round();
		g.Do("tap -5.4 4");  // straight up from the hand: 90 degrees
		Assert.Equal(5, Live<Bullet>());
		g.Do("wait 2");
		g.Do("tap -5.5 4");  // a little behind, up
		g.Do("tap -8 -1");   // behind, down
		// The first volley has expired during the two-second wait, so zero bullets means neither
		// of the later taps fired. The full quiver confirms the reload finished and that neither
		// tap used a step.
		Assert.Equal(0, Live<Bullet>());
		Assert.Contains("Shotgun \"5/5\"", g.Show("Hud/Quiver"));
	}

	[Fact]
	public void EmptyHandgunFallsBackToTheShotgun()
	{
		using TestGame g = Round(NoHints + "; UPDATE Weapons SET counts = 1 WHERE name = 'Handgun'");
		g.Do("click Hud/Weapons/Primary2");
		// The quiver cannot hold more than the remaining count, so one Handgun round shows as 1/8.
		Assert.Contains("Handgun \"1/8\"", g.Show("Hud/Quiver"));
		g.Do("tap 2 1");
		Assert.Equal("0", g.Value("SELECT counts FROM Weapons WHERE name = 'Handgun'"));
		g.Do("wait 1");
		// Once the last round is fired the count is 0. Within a second the current weapon returns
		// to the Shotgun and the Handgun button turns off.
		Assert.Equal("Shotgun", g.Value("SELECT current_weapon FROM Player"));
		Assert.Contains("Shotgun \"5/5\"", g.Show("Hud/Quiver"));
		Assert.Contains("Primary2 [button off]", g.Show("Hud/Weapons"));
	}

	[Fact]
	public void QuiverRefillIsCappedByCount()
	{
		using TestGame g = Round(NoHints + "; UPDATE Weapons SET counts = 3 WHERE name = 'Handgun'");
		g.Do("click Hud/Weapons/Primary2");
		Assert.Contains("Handgun \"3/8\"", g.Show("Hud/Quiver"));
		g.Do("tap 2 1");
		g.Do("wait 2");
		// One shot leaves 2 rounds, and the refill stops at that count, so the quiver reads 2/8
		// rather than 8/8.
		Assert.Contains("Handgun \"2/8\"", g.Show("Hud/Quiver"));
		Assert.Contains("Handgun x2", g.Show("Hud/Weapons"));
	}

	[Fact]
	public void TappingTheOtherPrimarySwitchesQuiverAnimationAndSavedWeapon()
	{
		using TestGame g = Round();
		g.Do("click Hud/Weapons/Primary2");
		string quiver = g.Show("Hud/Quiver");
		Assert.Contains("Handgun \"8/8\"", quiver);
		Assert.DoesNotContain("Shotgun", quiver);
		Assert.Contains("anim=Handgun_Idle", g.Show("MainChar(Clone)"));
		Assert.Equal("Handgun", g.Value("SELECT current_weapon FROM Player"));
	}

	[Fact]
	public void ThrownBeeBlastsEnemiesInRangeShakesTheSceneryAndMakesAMultikill()
	{
		using TestGame g = Round();
		// Both 40-health Minions at x = 1 and x = 1.5 are inside the blast, while the one at x = 5
		// is outside it and keeps its full 500.
		EnemyCharacter near = Enemy(1, 40), next = Enemy(1.5f, 40), far = Enemy(5, 500);
		g.Do("drag Hud/Weapons/Secondary1 1 0");
		// Throwing takes one Bee from the stored count, leaving 2.
		Assert.Equal("2", g.Value("SELECT counts FROM Weapons WHERE name = 'Kamikaze Bee'"));
		Assert.Contains("Kamikaze Bee x2", g.Show("Hud/Weapons"));
		g.Do("wait 0.6");
		Assert.True(Health(near) <= 0 && Health(next) <= 0);
		Assert.Equal(500, Health(far));
		Assert.Contains("anim=Kamikazi_Drop", g.Show("Game/Front"));
		Assert.Contains("anim=Multikill_Text", g.Show("Multikill(Clone)"));
		Assert.Equal(0, Live<KamikazeBee>());
	}

	[Fact]
	public void PenguinFreezesEnemiesAndHalvesTheMusicPitchUntilTheFreezeEnds()
	{
		using TestGame g = Round();
		AudioSource music = Scene.Find("SoundManager").GetComponent<AudioSource>();
		EnemyCharacter walker = Enemy(4, 500, 1.5);
		g.Do("drag Hud/Weapons/Secondary3 2 0");
		float x = walker.transform.position.x;
		// The pitch drops to half as soon as the Penguin is thrown.
		Assert.Equal(0.5f, music.pitch);
		g.Do("wait 4");
		// After four seconds the walker has not moved. By 5.5 seconds the freeze has ended, the
		// pitch is back to 1, and the walker has moved toward lower x.
		Assert.Equal(x, walker.transform.position.x);
		g.Do("wait 1.5");
		Assert.Equal(1f, music.pitch);
		Assert.True(walker.transform.position.x < x);
		Assert.Equal("1", g.Value("SELECT counts FROM Weapons WHERE name = 'Penguin'"));
	}

	[Fact]
	public void SecondaryWithoutAmmoIsNotThrown()
	{
		using TestGame g = Round(NoHints + "; UPDATE Weapons SET counts = 0 WHERE name = 'Molotov'");
		g.Do("drag Hud/Weapons/Secondary2 1 0");
		// With a count of 0 no drag starts, nothing is thrown, and the count does not go below
		// zero.
		Assert.Null(g.Get<WeaponsUI>("Hud/Weapons").currentDrag);
		Assert.Equal(0, Live<KamikazeBee>());
		Assert.Equal("0", g.Value("SELECT counts FROM Weapons WHERE name = 'Molotov'"));
	}

	/// <summary>Places a drop and returns where it floats.</summary>
	static string Drop(TestGame g, string name, int count, int time = 0)
	{
		g.Get<WeaponsUI>("Hud/Weapons").GenerateGiveAwayWeaponHolder(name, count, time);
		Vector3 p = Object.FindObjectsOfType<GiveAwayWeaponHolder>().Last().transform.position;
		// The invariant culture always writes decimals with a dot, whatever the machine's locale.
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y);
	}

	[Fact]
	public void TappedDropsApplyAndUntappedOnesDisappear()
	{
		using TestGame g = Round();
		g.Do(Drop(g, "Handgun", 10));
		// Starting from 30 Handgun rounds, the tapped drop of 10 makes 40.
		Assert.Equal("40", g.Value("SELECT counts FROM Weapons WHERE name = 'Handgun'"));
		Assert.Contains("Handgun x40", g.Show("Hud/Weapons"));
		g.Do(Drop(g, "Coin", 30));
		g.Do(Drop(g, "Potions", 2));
		g.Do(Drop(g, "Health", 20));
		g.Do(Drop(g, "Beaver", 1));
		g.Do("wait 1");
		// Each value is a starting value plus a drop: health 100 + 20 = 120, coins 500 + 30 = 530,
		// potions 5 + 2 = 7.
		Assert.Equal(120, Object.FindObjectOfType<MainChar>().TotalHealth);
		Assert.Contains("Coins \"530\"", g.Show("Hud/Panel"));
		Assert.Equal("7", g.Value("SELECT potions FROM GameSettings"));
		// ToLower accepts either spelling of the boolean stored in the column.
		Assert.Equal("true", g.Value("SELECT unlocked FROM Npc WHERE name = 'Beaver'").ToLower());
		g.Do("wait 1");
		Assert.Equal(0, Live<GiveAwayWeaponHolder>());

		// This drop is never tapped. Its time value of 5 removes it within the six-second wait,
		// and the coins stay at 530.
		Drop(g, "Coin", 30, 5);
		g.Do("wait 6");
		Assert.Equal(0, Live<GiveAwayWeaponHolder>());
		Assert.Contains("Coins \"530\"", g.Show("Hud/Panel"));
	}

	[Fact]
	public void TwoKillsFromOneBlastMakeAMultikill()
	{
		using TestGame g = Round();
		Enemy(2, 40);
		Enemy(2.5f, 40);
		g.Do("tap 2.2 0.8");
		g.Do("wait 0.5");
		Assert.Contains("anim=Multikill_Text", g.Show("Multikill(Clone)"));
		Assert.Contains("\"+20\"", g.Show("MessagePool"));
		g.Do("wait 0.5");
		// Each kill is worth 10 coins and the multikill adds the +20 bonus: 500 + 2 × 10 + 20 =
		// 540.
		Assert.Contains("Coins \"540\"", g.Show("Hud/Panel"));
	}

	[Fact]
	public void KillsFromTwoShotsMakeNoMultikill()
	{
		using TestGame g = Round();
		Enemy(8.5f, 40);
		Enemy(4.2f, 40);
		g.Do("tap 8.5 0.8");
		g.Do("wait 0.4");
		g.Do("tap 4.2 0.8");
		g.Do("wait 1.5");
		// The two shots are 0.4 seconds apart, so each kill counts alone and the total is 500 + 2
		// × 10 = 520, with no bonus.
		Assert.Contains("Coins \"520\"", g.Show("Hud/Panel"));
	}

	[Fact]
	public void HintTwoShowsTheSecondaryIconThenHintThreeUntilASwitch()
	{
		using TestGame g = Round("UPDATE Tutorial SET completed = 'True' WHERE step <> 2 AND step <> 3");
		g.Do("wait 2.5");
		string hint = g.Show("Tutorial/Hint2");
		Assert.Contains("anim=Tap", hint);
		Assert.Contains("Icon(Clone)", hint);
		g.Do("wait 3");
		// Hint two completes on its own about three seconds after it appears. Hint three then
		// stays until the player taps the other primary, which marks step 3 done and removes the
		// hint.
		Assert.Equal("true", g.Value("SELECT completed FROM Tutorial WHERE step = 2"));
		Assert.Contains("Tap here to switch your gun", g.Show("Tutorial/Hint3"));
		g.Do("click Hud/Weapons/Primary2");
		Assert.Equal("true", g.Value("SELECT completed FROM Tutorial WHERE step = 3"));
		Assert.DoesNotContain("Hint3", g.Show("Tutorial"));
	}

	[Fact]
	public void AReplayDuringHintTwoEndsTheTutorialMode()
	{
		using TestGame g = Round("UPDATE Tutorial SET completed = 'True' WHERE step <> 2");
		bool ended = false;
		TutorialEvent onEnd = started => ended = true;
		// END is a static event, so the handler is removed in finally to keep it from running
		// during later tests.
		TutorialHandler.END += onEnd;
		try
		{
			g.Do("click Canvas/Hud/Panel/Pause");
			g.Do("wait 1");
			// Choosing Replay from the pause popup while hint two is showing must raise END.
			g.Do("click Canvas/PausePopup/Replay");
			g.Do("wait 1");
			Assert.True(ended);
		}
		finally
		{
			TutorialHandler.END -= onEnd;
		}
	}
}

// Enemies and waves, through the host's scene.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityStandIn;
using Xunit;

[Collection("Game")]
public class EnemiesTests
{
	/// <summary>
	/// Marks every tutorial step completed and unlocks every node, so any level can start without
	/// hints.
	/// </summary>
	const string Done = "UPDATE Tutorial SET completed = 'True'; UPDATE Node SET locked = 'False';";
	// Level 6 as one minion (wave 3) and the boss 5 s later.
	const string Short6 = "DELETE FROM Level WHERE level = 6 AND id NOT IN (42, 43);";

	/// <summary>
	/// Starts the given level with the tutorial done plus any extra setup SQL.
	/// </summary>
	static TestGame Round(int level = 1, string sql = "") => TestGame.Round(Done + sql, level);

	static EnemyCharacter[] Enemies()
	{
		// The enemies alive at the call, in the order of Engine.Roots.
		return Engine.Roots.Select(r => r.GetComponent<EnemyCharacter>()).Where(e => e != null).ToArray();
	}

	/// <summary>
	/// Reads a field by name, public or not, walking up the base types because DeclaredOnly finds a
	/// private field only on the type that declares it; gives null if none has it.
	/// </summary>
	static object Field(object o, string name)
	{
		for (Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) return f.GetValue(o);
		}
		return null;
	}

	/// <summary>
	/// Gives null once the player is destroyed, which is how a lost round shows below.
	/// </summary>
	static MainChar Player() { return UnityEngine.Object.FindObjectOfType<MainChar>(); }

	/// <summary>Runs the game in steps of 0.1 s until cond holds (at most s seconds).</summary>
	static bool Until(TestGame g, Func<bool> cond, float s = 30)
	{
		// Checks cond before every step and once more at the end so the caller gets its final
		// value; s = 30 allows up to 300 steps.
		for (float t = 0; t < s && !cond(); t += 0.1f) g.Do("wait 0.1");
		return cond();
	}

	/// <summary>
	/// Deals 1000 damage with no weapon to each enemy alive at the call.
	/// </summary>
	static void KillAll() { foreach (EnemyCharacter e in Enemies()) e.TakeDamage(1000, null); }

	[Fact]
	public void WavesSpawnOverTimeWalkInStopAndAttack()
	{
		using TestGame g = Round();
		int attacks = 0;
		EnemyCharacterEvent count = e => attacks++;
		EnemyCharacter.EnemyAttack += count;
		try
		{
			// The enemy bar moves left while waves are still spawning and stands still once all
			// have spawned.
			RectTransform bar = g.Get<RectTransform>("Hud/Panel/EnemyBar");
			float start = bar.anchoredPosition.x;
			g.Do("wait 2");
			Assert.Single(Enemies());
			Assert.True(bar.anchoredPosition.x < start);
			g.Do("wait 8");
			Assert.Equal(4, Enemies().Length);
			Assert.True(EnemyManager.Instance.AllSpawned);
			float stopped = bar.anchoredPosition.x;
			g.Do("wait 1");
			Assert.Equal(stopped, bar.anchoredPosition.x);
			EnemyCharacter first = Enemies()[0];
			// The first minion stops at x = −2 and attacks.
			Assert.Equal(-2f, first.transform.position.x);
			Assert.Contains("anim=Attack", g.Show(first.name));
			Assert.True(attacks > 0);
			// Each attack takes 5 from the player's 100 health, so health is 100 − 5 × attacks.
			Assert.Equal(100 - 5.0 * attacks, (double)Field(Player(), "totalHealth"));
		}
		finally { EnemyCharacter.EnemyAttack -= count; }
	}

	[Fact]
	public void ShootingLowersHealthAndAKillPaysDropsAndRemoves()
	{
		using TestGame g = Round();
		// Primary2 selects the Handgun; the taps below aim at the second enemy's x at a height of
		// 0.8.
		g.Do("click Hud/Weapons/Primary2");
		Assert.True(Until(g, () => Enemies().Length == 2));
		EnemyCharacter second = Enemies()[1];
		Vector3 p = second.transform.position;
		g.Do("tap " + p.x + " 0.8");
		g.Do("wait 1");
		// One hit leaves 15 health; the second brings it to 0 and starts the Death animation.
		Assert.Equal(15.0, (double)Field(second, "health"));
		p = second.transform.position;
		g.Do("tap " + p.x + " 0.8");
		string log = g.Do("wait 0.5");
		Assert.Equal(0.0, (double)Field(second, "health"));
		Assert.Equal("Death", ((DragonBones.Animation)Field(second, "animator")).lastAnimationName);
		// The kill drops coins, shown in the step's log, and pays 10 into the round's coins.
		Assert.Contains("Drop Coin x30", log);
		Assert.Equal(10, Player().RoundCoins);
		g.Do("wait 2");
		// Two seconds later the enemy is destroyed; the check relies on a destroyed object
		// comparing equal to null.
		Assert.True(second == null);
	}

	[Fact]
	public void LarvaRiderLosesItsShellWithABlastAndVersionedMinionIsSmaller()
	{
		using TestGame g = Round(2);
		Assert.True(Until(g, () => Enemies().Any(e => e is LarvaRiderCharacter)));
		EnemyCharacter rider = Enemies().First(e => e is LarvaRiderCharacter);
		Assert.Contains("anim=Ride_Walk", g.Show(rider.name));
		// 41 damage drops the rider low enough to lose its shell: a blast appears, then it jumps,
		// then runs.
		rider.TakeDamage(41, null);
		Assert.True(Until(g, () => g.Show().Contains("LarvaBlast(Clone)"), 2));
		Assert.Contains("anim=Jump", g.Show(rider.name));
		Assert.True(Until(g, () => g.Show(rider.name).Contains("anim=Run"), 2));
		float x = rider.transform.position.x;
		g.Do("wait 0.5");
		// Running, it moves left, and the blast is gone by then.
		Assert.True(rider.transform.position.x < x);
		Assert.DoesNotContain("LarvaBlast", g.Show());
		// A versioned minion is drawn at 0.8 scale.
		Assert.True(Until(g, () => Enemies().Any(e => e.transform.localScale.x == 0.8f)));
	}

	[Fact]
	public void FinalWaveAndBossPlayKamikazeAndClearingEveryEnemyWins()
	{
		using TestGame g = Round(6, Short6);
		// The shortened level 6 first sends one minion with the Kamikazi_Drop effect in front.
		Assert.True(Until(g, () => Enemies().Length == 1 && g.Show("Game/Front").Contains("Kamikazi_Drop")));
		KillAll();
		// Killing it does not finish the spawning while the boss is still due.
		Assert.False(EnemyManager.Instance.AllSpawned);
		Assert.True(Until(g, () => Enemies().Any(e => e.name.StartsWith("Boss")) && g.Show("Game/Front").Contains("Kamikazi_Drop")));
		KillAll();
		// Once the boss dies too, node 6 is saved as cleared.
		Assert.True(Until(g, () => g.Value("SELECT cleared FROM Node WHERE id = 6") == "True"));
		Assert.Empty(Enemies());
	}

	// Minions stop at 8: the first attack comes about 2.5 s in and takes the 5 health.
	const string Deadly = "UPDATE Player SET total_health = 5; UPDATE Enemy SET stop_at = 8;";

	[Fact]
	public void WithoutPotionsTheRoundIsLost()
	{
		using TestGame g = Round(1, Deadly + "UPDATE GameSettings SET potions = 0;");
		// With no potions no revive is offered: the player is removed, the map returns, the play
		// is counted and the node stays uncleared.
		Assert.True(Until(g, () => Player() == null, 15));
		Assert.True(Scene.Find("Canvas/LevelSelection").activeInHierarchy);
		Assert.Equal("1", g.Value("SELECT playCount FROM Node WHERE id = 1"));
		Assert.Equal("False", g.Value("SELECT cleared FROM Node WHERE id = 1"));
		Assert.Empty(Enemies());
	}

	[Fact]
	public void ReviveClearsTheFieldAndTheWavesGoOn()
	{
		using TestGame g = Round(1, Deadly);
		Assert.True(Until(g, () => g.Show("Canvas/RevivePopup").Contains("Yes [button]"), 15));
		// Enemies still due when the revive popup opens.
		int due = EnemyManager.Instance.LevelData.Count;
		g.Do("wait 2");
		// No wave leaves the queue while the popup is up.
		Assert.Equal(due, EnemyManager.Instance.LevelData.Count);
		EnemyCharacter old = Enemies().Single();
		g.Do("click Canvas/RevivePopup/Yes");
		// Reviving kills the one enemy on the field, counted as the player's kill.
		Assert.True(Until(g, () => Player().EnemyKilled == 1, 2));
		Assert.True(old == null);
		Assert.Equal(3, due);
		Assert.True(Until(g, () => Enemies().Length > 0, 5));
		// Spawning then resumes and the queue shrinks.
		Assert.True(EnemyManager.Instance.LevelData.Count < due);
	}

	[Fact]
	public void PauseFreezesResumeGoesOnReplayStartsOverAndTheMapStopsThem()
	{
		using TestGame g = Round(1, "UPDATE Node SET cleared = 'True' WHERE id = 1;");
		// Level 1 is cleared, so the pause popup offers level selection.
		g.Do("wait 2");
		EnemyCharacter first = Enemies()[0];
		g.Do("click Hud/Panel/Pause");
		g.Do("wait 1");
		// Taken a second after pausing; it must not change during 3 more seconds, and no new enemy
		// spawns.
		float x = first.transform.position.x;
		g.Do("wait 3");
		Assert.Equal(x, first.transform.position.x);
		Assert.Single(Enemies());
		g.Do("click Canvas/PausePopup/Resume");
		g.Do("wait 3");
		// After Resume it walks on and the second enemy arrives.
		Assert.True(first.transform.position.x < x);
		Assert.Equal(2, Enemies().Length);

		g.Do("click Hud/Panel/Pause");
		g.Do("wait 1");
		g.Do("click Canvas/PausePopup/Replay");
		// Replay removes the enemies and refills the queue to its 4 waves, then the first spawns
		// again within 2 s.
		Assert.True(Until(g, () => Enemies().Length == 0 && EnemyManager.Instance.LevelData.Count == 4, 2));
		Assert.True(Until(g, () => Enemies().Length == 1, 2));

		g.Do("click Hud/Panel/Pause");
		g.Do("wait 1");
		g.Do("click Canvas/PausePopup/LevelSelection");
		g.Do("wait 5");
		// Leaving to the map ends the round: the map is active and no enemy is left.
		Assert.True(Scene.Find("Canvas/LevelSelection").activeInHierarchy);
		Assert.Empty(Enemies());
	}

	[Fact]
	public void TheCoinPouchComesOnceAndATapPaysItsCoins()
	{
		using TestGame g = Round();
		Assert.True(Until(g, () => Scene.Find("CoinPouch(Clone)") != null, 5));
		// A tap at (2, 3) takes the pouch and pays its 25 coins; 8 s later no other pouch is on
		// the field.
		g.Do("tap 2 3");
		Assert.Equal(25, Player().RoundCoins);
		g.Do("wait 8");
		Assert.True(Scene.Find("CoinPouch(Clone)") == null);
	}

	[Fact]
	public void TheFirstEnemyStopsForHintOneAndInputWaitsTillThen()
	{
		using TestGame g = new TestGame();
		// Without setup SQL the tutorial runs from its first step.
		g.Do("click Canvas/MainMenu/Start");
		g.Do("click World/Level1/Text");
		g.Do("wait 2");
		g.Do("tap 0 1");
		// A tap before hint 1 fires nothing: the shotgun stays at 5/5.
		Assert.Contains("Shotgun \"5/5\"", g.Show("Hud/Quiver"));
		Assert.True(Until(g, () => g.Show("Tutorial").Contains("Hint1 anim=Taptoshoot")));
		EnemyCharacter first = Enemies()[0];
		float x = first.transform.position.x;
		// The first enemy stops between x 3.9 and 4 for hint 1 and stays there for 2 s.
		Assert.InRange(x, 3.9f, 4f);
		g.Do("wait 2");
		Assert.Equal(x, first.transform.position.x);
		// A Handgun hit does not kill it: it walks on and hint 1 stays gone.
		g.Do("click Hud/Weapons/Primary2");
		g.Do("tap " + x + " 0.8");
		g.Do("wait 1");
		// The hit completes tutorial step 1.
		Assert.Equal("true", g.Value("SELECT completed FROM Tutorial WHERE step = 1"));
		Assert.DoesNotContain("Hint1", g.Show("Tutorial"));
		Assert.True(first.transform.position.x < x - 0.5f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheShellComesOffBelowHalfOfTheRowsHealth()
	{
		using TestGame g = new TestGame(Done);
		LarvaRiderCharacter rider = UnityEngine.Object.Instantiate(Scene.Prefabs["LarvaRider"].GetComponent<LarvaRiderCharacter>());
		rider.Initialize(2, "LarvaRider", 60, false, 1, 1, 10, -2, false, 20, 2);
		rider.Create();
		// With health 60 passed to Initialize, 30 damage leaves 50 percent and the shell stays;
		// one more point leaves 29/60, about 48.3, stored as 48, below half, so the jump follows.
		rider.TakeDamage(30, null);
		Assert.Equal(50, (int)Field(rider, "currentPercent"));
		g.Do("wait 1.5");
		Assert.Contains("anim=Ride_Walk", g.Show(rider.name));
		rider.TakeDamage(1, null);
		Assert.Equal(48, (int)Field(rider, "currentPercent"));
		Assert.True(Until(g, () => g.Show(rider.name).Contains("anim=Jump"), 1.5f));
	}

	[Fact]
	public void AReviveWithOnlyTheBossDueSendsTheBoss()
	{
		using TestGame g = Round(6, Deadly + Short6 + "UPDATE Level SET delay = 30 WHERE id = 43;");
		// The boss waits 30 s, so the player dies with only the boss still due.
		Assert.True(Until(g, () => g.Show("Canvas/RevivePopup").Contains("Yes [button]"), 15));
		EnemyManager m = EnemyManager.Instance;
		// Nothing is left in the queue, yet the boss is pending, so spawning is not finished.
		Assert.True(m.LevelData.Count == 0 && m.HasBoss && !m.AllSpawned);
		g.Do("click Canvas/RevivePopup/Yes");
		g.Do("wait 0.5");
		// Within half a second of the revive the boss is sent and spawning is done.
		Assert.True(!m.HasBoss && m.AllSpawned);
		Assert.Equal("Boss(Clone)", Enemies().Single().name);
	}

	[Fact]
	public void AKillOnAClearedLevelPaysCoinsDividedByTheReplayDivider()
	{
		using TestGame g = Round(1, "UPDATE Node SET cleared = 'True' WHERE id = 1; UPDATE GameSettings SET replay_coins_divider = 3;");
		// With a replay divider of 3, a kill on a cleared level pays 3 round coins here.
		Assert.True(Until(g, () => Enemies().Length == 1));
		Enemies()[0].TakeDamage(1000, null);
		Assert.Equal(3, Player().RoundCoins);
	}
}

// The allies, their elixir cards and the card found as a drop, through the host's scene.
using System.Collections.Generic;
using System.Globalization;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

[Collection("Game")]
public class AlliesTests
{
	/// <summary>
	/// Completes every tutorial step but 4, so only hint 4 can still show, and unlocks just Beaver
	/// and Chicken, so the HUD has their two cards and no Pig.
	/// </summary>
	const string Unlock = "UPDATE Tutorial SET completed = 'True' WHERE step <> 4; UPDATE Npc SET unlocked = 'True' WHERE name IN ('Beaver', 'Chicken');";

	static TestGame Round(string sql = Unlock) => TestGame.Round(sql);

	/// <summary>
	/// A missing object counts as inactive, so this reads false both before an ally spawns and
	/// after it is removed.
	/// </summary>
	static bool Active(string path)
	{
		GameObject go = Scene.Find(path);
		return go != null && go.activeInHierarchy;
	}

	/// <summary>
	/// The grey overlay shrinks as a card fills: the expected values below read as 1 minus elixir
	/// over the card's cost, so 1 is an empty card and 0 a full one.
	/// </summary>
	static float Grey(TestGame g, string card)
	{
		return g.Get<Image>("NPCHud/" + card + "/grayScale").fillAmount;
	}

	/// <summary>
	/// Throws when nothing is at path, since the null from Scene.Find is then dereferenced.
	/// </summary>
	static DragonBones.Animation Anim(string path)
	{
		return Scene.Find(path).GetComponent<UnityArmatureComponent>().armature.animation;
	}

	/// <summary>An enemy of that prefab placed on the field at x (at its own height), walking slowly left.</summary>
	static EnemyCharacter Plant(string name, bool canFly, float x, double health = 40)
	{
		EnemyCharacter enemy = Object.Instantiate(Scene.Prefabs[name].GetComponent<EnemyCharacter>());
		enemy.Initialize(0, name, health, canFly, 0.3, 1, 5, -8, false, 0, 1);
		enemy.Create();
		// Set after Create, so only the y that Create gives is kept and x is the one asked for.
		enemy.transform.position = new Vector3(x, enemy.transform.position.y, 0);
		return enemy;
	}

	[Fact]
	public void HudShowsACardPerUnlockedAllyThatFillsOverTimeAndStaysGreyTillFull()
	{
		using TestGame g = Round();
		string hud = g.Show("Canvas/Hud/NPCHud");
		Assert.Contains("Beaver [button off]", hud);
		Assert.Contains("Chicken [button off]", hud);
		Assert.DoesNotContain("Pig", hud);

		g.Do("wait 2.5");
		// At 2.5 s both cards hold 2 elixir: Beaver, cost 4, is 1 − 2/4 = 0.5 grey and Chicken,
		// cost 6, is 1 − 2/6 ≈ 0.67.
		Assert.Equal(0.5f, Grey(g, "Beaver"), 2);
		Assert.Equal(1 - 2f / 6, Grey(g, "Chicken"), 2);

		g.Do("click NPCHud/Beaver");
		// A tap on a card that is not yet full spawns nothing.
		Assert.False(Active("Beaver(Clone)"));
	}

	[Fact]
	public void FullCardSpawnsItsAllyBesideThePlayerAndTakesItsCostOffEveryCard()
	{
		using TestGame g = Round();
		g.Do("wait 6.5");
		g.Do("click NPCHud/Beaver");

		Assert.True(Active("Beaver(Clone)"));
		// The ally appears at x = −5, checked to one decimal place.
		Assert.Equal(-5f, Scene.Find("Beaver(Clone)").transform.position.x, 1);
		// The cards held 6 before the tap: spending Beaver's 4 leaves 2 on both, hence 0.5 and
		// about 0.67.
		Assert.Equal(1 - 2f / 4, Grey(g, "Beaver"), 2);
		Assert.Equal(1 - 2f / 6, Grey(g, "Chicken"), 2);
	}

	[Fact]
	public void BeaverWalksToTheEnemiesBlocksAndKillsThem()
	{
		using TestGame g = Round();
		List<Weapon> kills = new List<Weapon>();
		// A null weapon in the kill event marks a kill made by the ally, not by a player weapon.
		EnemyKilledEvent killed = (enemy, weapon, position) => kills.Add(weapon);
		EnemyCharacter.Enemykilled += killed;
		try
		{
			g.Do("wait 4.5");
			g.Do("click NPCHud/Beaver");
			// Steps a second at a time for at most 15 s, stopping at the first kill.
			for (int i = 0; i < 15 && kills.Count == 0; i++)
			{
				g.Do("wait 1");
			}
			Assert.Equal(new Weapon[] { null }, kills);
			// Right of its −5 spawn point, so it walked toward the enemies.
			Assert.True(Scene.Find("Beaver(Clone)").transform.position.x > -4);
		}
		finally
		{
			EnemyCharacter.Enemykilled -= killed;
		}
	}

	[Fact]
	public void EnemiesHurtTheAllyAndADeadAllyIsRemoved()
	{
		using TestGame g = Round("UPDATE Tutorial SET completed = 'True'; UPDATE Npc SET unlocked = 'True', health = 10, damage = 0 WHERE name = 'Pig';");
		// The Pig gets 10 health and no damage, so it cannot win its fight and must die within the
		// 20 s loop below.
		g.Do("wait 5.5");
		g.Do("click NPCHud/Pig");
		Assert.True(Active("Pig(Clone)"));
		for (int i = 0; i < 20 && Active("Pig(Clone)"); i++)
		{
			g.Do("wait 1");
		}
		Assert.False(Active("Pig(Clone)"));
		// Removing the dead ally raised no exceptions in the engine.
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AllyCardFoundAsADropUnlocksItPausesThePlayerAndShowsTheHud()
	{
		using TestGame g = Round("UPDATE Tutorial SET completed = 'True'");
		// No Npc is unlocked in this setup, so the HUD has no Chicken card before the drop.
		Assert.DoesNotContain("Chicken", g.Show("Canvas/Hud/NPCHud"));
		List<bool> pauses = new List<bool>();
		CardFoundEvent paused = on => pauses.Add(on);
		CardFoundHandler.GAME_PAUSED += paused;
		try
		{
			g.Get<WeaponsUI>("Canvas/Hud/Weapons").GenerateGiveAwayWeaponHolder("Chicken", 1, 0);
			Vector3 at = Scene.Find("GiveAwayWeaponHolder(Clone)").transform.position;
			// InvariantCulture keeps a decimal point in the tap command whatever the machine's
			// locale.
			g.Do(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y));

			Assert.Equal("True", g.Value("SELECT unlocked FROM Npc WHERE name = 'Chicken'"));
			// The drop pauses the player once; the matching unpause comes only after the card
			// goes.
			Assert.Equal(new[] { true }, pauses);
			Assert.Equal("CardFound", Anim("CardFound").lastAnimationName);
			// A time scale of 0 freezes the player's animation while the card shows.
			Assert.Equal(0f, Anim("MainChar(Clone)").timeScale);
			g.Do("tap 2 0.8");
			Assert.Contains("Shotgun \"5/5\"", g.Show("Canvas/Hud/Quiver"));
			Assert.Contains("Chicken [button off]", g.Show("Canvas/Hud/NPCHud"));

			g.Do("wait 1");
			// A second later the card is gone: the pause event fires again with false and the
			// player's animation runs at normal speed.
			Assert.Equal(new[] { true, false }, pauses);
			Assert.Equal(1f, Anim("MainChar(Clone)").timeScale);
		}
		finally
		{
			CardFoundHandler.GAME_PAUSED -= paused;
		}
	}

	[Fact]
	public void TutorialHintFourPointsAtTheFirstFullCardTillItIsTapped()
	{
		using TestGame g = Round();
		g.Do("wait 3");
		// Beaver is not yet full at 3 s, so hint 4 stays hidden; by 4.5 s it is, and the hint sits
		// on the card's position.
		Assert.False(Active("Tutorial/Hint4"));

		g.Do("wait 1.5");
		Assert.True(Active("Tutorial/Hint4"));
		Assert.Equal(Scene.Find("NPCHud/Beaver").transform.position, Scene.Find("Tutorial/Hint4").transform.position);

		g.Do("click NPCHud/Beaver");
		Assert.False(Active("Tutorial/Hint4"));
		// Tapping the card hides the hint and records step 4 as completed.
		Assert.Equal("true", g.Value("SELECT completed FROM Tutorial WHERE step = 4"));
	}

	[Fact]
	public void KillsFillTheCardsOnlyUpToTheFillTimeWhenElixirIsOnEnemies()
	{
		using TestGame g = Round(Unlock + "UPDATE GameSettings SET elixier_on_enemy = 'True', elixir_fill_time = 6;");
		// With elixir earned from enemies, time alone does not fill the cards: Beaver is still
		// fully grey after 3 s.
		g.Do("wait 3");
		Assert.Equal(1f, Grey(g, "Beaver"));

		// Fill(20) overshoots; half a second later the card shows full, holding only the capped 6.
		g.Get<NPCHudUI>("Canvas/Hud/NPCHud").Fill(20);
		g.Do("wait 0.5");
		Assert.Equal(0f, Grey(g, "Beaver"));

		// Capped at 6: one Beaver (cost 4) leaves 2 on every card.
		g.Do("click NPCHud/Beaver");
		Assert.Equal(1 - 2f / 4, Grey(g, "Beaver"), 2);
		Assert.Equal(1 - 2f / 6, Grey(g, "Chicken"), 2);
	}

	[Fact]
	public void BeaverLetsFlyersPassButTheOtherAlliesFightThem()
	{
		using TestGame g = Round();
		// Spawns the allies directly, without tapping their cards.
		NPCManager.Instance.Generate("Beaver");
		NPCManager.Instance.Generate("Pig");
		// A flyer placed at −3.9 is within the allies' reach at once.
		EnemyCharacter flyer = Plant("FlyMinion", true, -3.9f);
		g.Do("wait 0.3");
		// The Pig attacks the flyer while the Beaver stays in its Appear animation and the flyer
		// keeps moving left past it.
		Assert.Equal("Attack", Anim("Pig(Clone)").lastAnimationName);
		Assert.Equal("Appear", Anim("Beaver(Clone)").lastAnimationName);
		Assert.True(flyer.transform.position.x < -3.9f);

		// A ground minion at the same spot makes the Beaver attack.
		Plant("Minion", false, -3.9f);
		g.Do("wait 0.1");
		Assert.Equal("Attack", Anim("Beaver(Clone)").lastAnimationName);
	}

	[Fact]
	public void ChickenAlternatesItsTwoPunches()
	{
		using TestGame g = Round();
		NPCManager.Instance.Generate("Chicken");
		// 1000 health keeps the minion alive through the whole wait, so the Chicken never stops
		// punching.
		Plant("Minion", false, -3.9f, 1000);
		List<string> punches = new List<string>();
		Scene.Find("Chicken(Clone)").GetComponent<UnityArmatureComponent>()
			.AddEventListener(EventObject.LOOP_COMPLETE, (type, e) => punches.Add(e.animationState.name));
		g.Do("wait 2.2");
		Assert.Equal(new[] { "Attack", "Upperpunch", "Attack", "Upperpunch" }, punches.GetRange(0, 4));
	}
}

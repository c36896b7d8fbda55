// The shop (tabs, info panel, unlock/buy/upgrade, popups, in-app packs, equipment), through the host's commands.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using VoxelBusters.NativePlugins;
using Xunit;

[Collection("Game")]
public class ShopTests
{
	/// <summary>
	/// Scene path prefixes for the item list and the info panel. Every info-panel path is built by
	/// appending a child name to Info, so it keeps its trailing slash.
	/// </summary>
	const string Items = "Canvas/Shop/Items/";
	const string Info = "Canvas/Shop/InfoPanel/";

	/// <summary>A fresh game with the shop opened from the map.</summary>
	static TestGame Shop(string sql = null)
	{
		TestGame g = new TestGame(sql);
		g.Do("click Canvas/MainMenu/Start");
		g.Do("click Canvas/LevelSelection/Shop");
		return g;
	}

	static string Text(TestGame g, string path) => g.Get<Text>(Info + path).text;

	/// <summary>
	/// activeInHierarchy is false when the object or any of its parents is inactive, so a button
	/// under a hidden panel also reads as inactive.
	/// </summary>
	static bool Active(string path) => Scene.Find(path).activeInHierarchy;

	/// <summary>Clicks the button n times, returning the sum of the costs its Cost label showed before each click.</summary>
	static int ClickPaying(TestGame g, string button, int n)
	{
		int paid = 0;
		for (int i = 0; i < n; i++)
		{
			// The cost is read before the click because the click can change the label. For
			// example, M29's Buy shows 400 while locked and then the pack price once unlocked, so
			// each click is charged at the price shown for that click.
			paid += int.Parse(Text(g, button + "/Cost"));
			g.Do("click " + Info + button);
		}
		return paid;
	}

	[Fact]
	public void ShopButtonOpensWeaponsTabAndSelectionFillsTheInfoPanel()
	{
		using TestGame g = Shop();
		// Show prints the subtree, and each item appears as "Name [button]", which the Contains
		// checks match against.
		string items = g.Show("Canvas/Shop/Items");
		foreach (string weapon in new[] { "Shotgun", "Handgun", "M29", "Mp5" })
			Assert.Contains(weapon + " [button]", items);
		Assert.DoesNotContain("Molotov", items);

		// The first item is selected: the Shotgun, sold as bigger clips.
		Assert.Equal("Quiver count", Text(g, "QuantityTitle"));
		Assert.Equal("5", Text(g, "Quantity"));
		Assert.Equal("Bigger Clip", Text(g, "Buy/Title"));
		Assert.Equal("100", Text(g, "Buy/Cost"));
		Assert.Equal("150", Text(g, "Upgrade/Cost"));

		g.Do("click " + Items + "M29");
		Assert.Equal("M29", Text(g, "Title"));
		Assert.Equal("Hand cannon", Text(g, "Subtitle"));
		Assert.Equal("12", Text(g, "Quantity"));
		Assert.Equal("Level: 1", Text(g, "Level"));
		Assert.Equal("Unlock", Text(g, "Buy/Title"));
		Assert.Equal("400", Text(g, "Buy/Cost"));
		Assert.False(Active(Info + "Upgrade"));
		// M29 starts at level 1, so only the first of the five level slots plays the enabled
		// animation.
		Assert.Equal("upgrade_slot_enabled", g.Get<Animator>(Info + "Levels/Slot1").stateName);
		Assert.Equal("upgrade_slot_disabled", g.Get<Animator>(Info + "Levels/Slot2").stateName);
		Assert.True(Active(Items + "M29/Lock"));
		Assert.False(Active(Items + "Shotgun/Lock"));

		g.Do("click Canvas/Shop/Ammo");
		items = g.Show("Canvas/Shop/Items");
		Assert.Contains("Kamikaze Bee [button]", items);
		Assert.Contains("Penguin [button]", items);
		Assert.DoesNotContain("Shotgun", items);

		g.Do("click Canvas/Shop/Allies");
		Assert.Contains("Pig [button]", g.Show("Canvas/Shop/Items"));
		Assert.Equal("Beaver", Text(g, "Title"));
		Assert.Equal("Unlock", Text(g, "Buy/Title"));
		Assert.Equal("300", Text(g, "Buy/Cost"));
		// Allies have no quantity, so the label is empty rather than a count.
		Assert.Equal("", Text(g, "Quantity"));
		// Engine.Exceptions collects exceptions raised during the commands, so this catches errors
		// that the asserts above would not show.
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void UnlockBuyAndBiggerClipSpendTheShownCostsAndSave()
	{
		using TestGame g = Shop("UPDATE GameSettings SET coins = 5000");
		g.Do("click " + Items + "M29");
		// Unlocking turns the Buy button into a pack purchase. The next Buy raises M29's count
		// from 12 to 24, which is also what the database holds.
		int paid = ClickPaying(g, "Buy", 1);
		Assert.Equal("True", g.Value("SELECT unlocked FROM Weapons WHERE name = 'M29'"));
		Assert.False(Active(Items + "M29/Lock"));
		Assert.Equal("Buy", Text(g, "Buy/Title"));

		paid += ClickPaying(g, "Buy", 1);
		Assert.Equal("24", Text(g, "Quantity"));
		Assert.Equal("24", g.Value("SELECT counts FROM Weapons WHERE name = 'M29'"));

		g.Do("click " + Items + "Shotgun");
		// Three Bigger Clip purchases take the Shotgun's clip from 5 to 8. At that point the title
		// reads Max and the Buy button is hidden.
		paid += ClickPaying(g, "Buy", 3);
		Assert.Equal("Max", Text(g, "Buy/Title"));
		Assert.False(Active(Info + "Buy"));
		Assert.Equal("8", Text(g, "Quantity"));
		Assert.Equal("8", g.Value("SELECT total_quiver FROM Weapons WHERE id = 1"));

		// 400 is the M29 unlock, 60 is the M29 pack price that ClickPaying read after the unlock,
		// and 3 × 100 is the Shotgun clips. The balance is checked both in memory and in the saved
		// row.
		Assert.Equal(400 + 60 + 3 * 100, paid);
		Assert.Equal(5000 - paid, GameData.Instance.Coins);
		Assert.Equal((5000 - paid).ToString(), g.Value("SELECT coins FROM GameSettings"));
	}

	[Fact]
	public void UpgradeRaisesTheLevelUntilTheSlotsAreFull()
	{
		using TestGame g = Shop("UPDATE GameSettings SET coins = 5000");
		// The Shotgun is selected first and starts at level 1, so four upgrades reach level 5 and
		// fill all five slots. The upgrade price rises by 150 at each step: 150, 300, 450, 600.
		int paid = ClickPaying(g, "Upgrade", 4);
		Assert.Equal("Level: 5", Text(g, "Level"));
		for (int i = 1; i <= 5; i++)
			Assert.Equal("upgrade_slot_enabled", g.Get<Animator>(Info + "Levels/Slot" + i).stateName);
		Assert.False(Active(Info + "Upgrade"));
		// The database stores one less than the displayed level, so "Level: 5" is saved as
		// current_level 4.
		Assert.Equal("4", g.Value("SELECT current_level FROM Weapons WHERE id = 1"));
		Assert.Equal(150 + 300 + 450 + 600, paid);
		Assert.Equal((5000 - paid).ToString(), g.Value("SELECT coins FROM GameSettings"));
	}

	[Fact]
	public void AllyUnlocksAndUpgradesUpToItsCap()
	{
		using TestGame g = Shop("UPDATE GameSettings SET coins = 10000");
		g.Do("click Canvas/Shop/Allies");
		// The Beaver is the first ally and is selected on its own when the tab opens. Unlocking it
		// costs 300, and then six upgrades cost 300 times the current level (1 to 6), bringing it
		// to "Level: 7". As with weapons, that is saved as level 6.
		int paid = ClickPaying(g, "Buy", 1);
		Assert.False(Active(Items + "Beaver/Lock"));
		paid += ClickPaying(g, "Upgrade", 6);
		Assert.Equal("Level: 7", Text(g, "Level"));
		Assert.False(Active(Info + "Upgrade"));
		Assert.True(NPCManager.Instance.isUnlocked("Beaver"));
		Assert.Equal("6", g.Value("SELECT level FROM Npc WHERE name = 'Beaver'"));
		Assert.Equal(300 * (1 + 1 + 2 + 3 + 4 + 5 + 6), paid);
		Assert.Equal((10000 - paid).ToString(), g.Value("SELECT coins FROM GameSettings"));
	}

	[Fact]
	public void WithoutEnoughCoinsThePopupShowsAndItsBuyOpensThePurchaseTab()
	{
		using TestGame g = Shop();
		g.Do("click " + Items + "Mp5");
		g.Do("click " + Info + "Buy");
		// The wait lets the not-enough-coins popup appear before it is checked. The fresh
		// database's 500 coins fall short of the Mp5 unlock, so neither the unlock nor the balance
		// changes.
		g.Do("wait 1");
		Assert.True(Active("Canvas/NotEnoughCoinsPopup"));
		Assert.Equal("False", g.Value("SELECT unlocked FROM Weapons WHERE name = 'Mp5'"));
		Assert.Equal(500, GameData.Instance.Coins);

		g.Do("click Canvas/NotEnoughCoinsPopup/Buy");
		Assert.True(Active("Canvas/Shop/BuyShopPanel"));
		// The popup's Buy replaces the info panel with the purchase tab.
		Assert.False(Active(Info));
	}

	[Fact]
	public void PurchaseTabListsThePacksAndTheStoreAnswersFailed()
	{
		using TestGame g = new TestGame();
		g.Do("click Canvas/MainMenu/Start");
		// The map's AddCoins button opens the purchase tab directly, without going through an
		// item.
		g.Do("click Canvas/LevelSelection/AddCoins");
		string packs = g.Show("Canvas/Shop/BuyShopPanel");
		// Each pack shows a coin amount followed by a potion amount.
		foreach (string quantity in new[] { "2000", "10", "5000", "25", "20000", "100" })
			Assert.Contains("Quantity \"" + quantity + "\"", packs);

		g.Do("click Canvas/Shop/BuyShopPanel/Content/Pack1");
		Assert.True(Active("Canvas/PurchaseConfirmPopup"));
		// By default the store answers a purchase as failed, so the confirmation reads Failed and
		// no coins are added.
		Assert.Equal("Failed", g.Get<Text>("Canvas/PurchaseConfirmPopup/Title").text);
		Assert.Equal(500, GameData.Instance.Coins);
	}

	[Fact]
	public void APaidStoreAnswerGivesThePacksReward()
	{
		using TestGame g = Shop();
		g.Do("click Canvas/Shop/Purchase");
		// TestAnswersPaid is static and shared across the serialized Game collection. Resetting it
		// in finally keeps later tests, such as the Failed one above, on the default answer even
		// when the click throws.
		Billing.TestAnswersPaid = true;
		try
		{
			g.Do("click Canvas/Shop/BuyShopPanel/Content/Pack2");
		}
		finally
		{
			Billing.TestAnswersPaid = false;
		}
		Assert.Equal("Success", g.Get<Text>("Canvas/PurchaseConfirmPopup/Title").text);
		// Potions start at 5 (the drop test adds 2 and gets 7), so 15 means this pack added 10.
		Assert.Equal("15", g.Value("SELECT potions FROM GameSettings"));
	}

	[Fact]
	public void EquippingWritesThePlayerAndNpcTablesAndTheNextRoundUsesThem()
	{
		using TestGame g = Shop("UPDATE Weapons SET unlocked = 'True' WHERE name = 'M29'; UPDATE Npc SET unlocked = 'True' WHERE name = 'Beaver'");
		g.Do("click " + Items + "M29/Equip");
		// M29 goes into the second primary slot, and the Shotgun keeps the first.
		Assert.Equal("M29", g.Value("SELECT primary_weapon_2 FROM Player"));

		g.Do("click Canvas/Shop/Ammo");
		g.Do("click " + Items + "Molotov/Equip");
		// The Molotov is already equipped, so its Equip toggle takes it off and leaves secondary
		// slot 2 as NULL.
		Assert.Null(g.Value("SELECT secondary_weapon_2 FROM Player"));

		g.Do("click Canvas/Shop/Allies");
		Assert.Contains("Equip [toggle on]", g.Show(Items + "Beaver"));
		g.Do("click " + Items + "Beaver/Equip");
		// The seed wrote 'True', but the Equip click writes the column back as lowercase "true",
		// which is what this exact comparison expects.
		Assert.Equal("true", g.Value("SELECT unlocked FROM Npc WHERE name = 'Beaver'"));

		g.Do("click Canvas/Shop/Close");
		Assert.False(Active("Canvas/Shop"));
		g.Do("click World/Level1/Text");
		// The next round reads its loadout from the saved tables. The first five entries are the
		// two primaries followed by the three secondary slots, and the cleared Molotov slot
		// appears as null.
		string[] weapons = Scene.Find("MainChar(Clone)").GetComponent<MainChar>().SelectedWeapons();
		Assert.Equal(new[] { "Shotgun", "M29", "Kamikaze Bee", null, "Penguin" }, weapons.Take(5));
	}

	/// <summary>Reopens the shop (which reloads the weapons), selects the Handgun and names its visible buttons.</summary>
	static string HandgunButtons(TestGame g)
	{
		// Closing and reopening reloads the weapons from the database, so the direct UPDATEs below
		// take effect in the panel.
		g.Do("click Canvas/Shop/Close");
		g.Do("click Canvas/LevelSelection/Shop");
		g.Do("click " + Items + "Handgun");
		return (Active(Info + "Buy") ? "buy" : "") + (Active(Info + "Upgrade") ? "upgrade" : "");
	}

	[Fact]
	public void ButtonsFollowTheCosts()
	{
		using TestGame g = Shop();
		Assert.Equal("buyupgrade", HandgunButtons(g));
		g.Db.ExecuteNonQuery("UPDATE Weapons SET counts = 200 WHERE name = 'Handgun'"); // no more packs
		Assert.Equal("upgrade", HandgunButtons(g));
		g.Db.ExecuteNonQuery("UPDATE Weapons SET current_level = 4 WHERE name = 'Handgun'"); // and max level
		Assert.Equal("", HandgunButtons(g));
		g.Db.ExecuteNonQuery("UPDATE Weapons SET counts = 30 WHERE name = 'Handgun'"); // packs for sale again
		Assert.Equal("buy", HandgunButtons(g));
	}

	[Fact]
	public void AtMostTwoPrimaryWeapons()
	{
		using TestGame g = Shop("UPDATE Weapons SET unlocked = 'True' WHERE is_primary = 'True'");
		g.Do("click " + Items + "M29/Equip");
		g.Do("click " + Items + "Mp5/Equip");
		Assert.Equal("Shotgun", g.Value("SELECT primary_weapon_1 FROM Player"));
		Assert.Equal("Mp5", g.Value("SELECT primary_weapon_2 FROM Player"));
		string items = g.Show("Canvas/Shop/Items");
		// The number of "[toggle on]" markers is the number of pieces after splitting, minus one.
		// With two markers, exactly two primaries are equipped.
		Assert.Equal(2, items.Split("[toggle on]").Length - 1);
		// Carriage returns are removed so the two-line match works whatever line ending Show
		// prints. The equipped M29 was displaced by the Mp5 as the second primary, so its toggle
		// now reads off.
		Assert.Contains("M29 [button]\n    Equip [toggle off]", items.Replace("\r", ""));

		// Taking off the first one leaves the other as the only and current primary.
		g.Do("click " + Items + "Shotgun/Equip");
		Assert.Equal("Mp5", g.Value("SELECT current_weapon FROM Player"));
		Assert.Equal("Mp5", g.Value("SELECT primary_weapon_1 FROM Player"));
		Assert.Null(g.Value("SELECT primary_weapon_2 FROM Player"));
	}

	static string[] Slots(TestGame g) =>
		new[] { 1, 2, 3 }.Select(i => g.Value("SELECT secondary_weapon_" + i + " FROM Player")).ToArray();

	[Fact]
	public void AmmoFillsThreeSlotsInOrder()
	{
		using TestGame g = Shop("UPDATE Player SET secondary_weapon_2 = 'Penguin', secondary_weapon_3 = 'Molotov'");
		g.Do("click Canvas/Shop/Ammo");
		// Slot 1 already holds the Kamikaze Bee and the seed puts the Penguin in slot 2, so both
		// clicks take items off and leave only the Molotov, still in slot 3.
		g.Do("click " + Items + "Kamikaze Bee/Equip");
		g.Do("click " + Items + "Penguin/Equip");
		Assert.Equal(new[] { null, null, "Molotov" }, Slots(g));

		// Equipping writes the list from slot 1 and clears the slots past it.
		g.Do("click " + Items + "Penguin/Equip");
		Assert.Equal(new[] { "Molotov", "Penguin", null }, Slots(g));
		// The Bee is appended after the already-equipped Molotov and Penguin, so it fills the
		// third slot.
		g.Do("click " + Items + "Kamikaze Bee/Equip");
		Assert.Equal(new[] { "Molotov", "Penguin", "Kamikaze Bee" }, Slots(g));
	}
}

// Host: the shop's part of the scene, opened from the map's Shop, AddCoins and AddMilks buttons.
//
//   Canvas/Shop             ShopUI (hidden until opened)
//     Weapons, Ammo, Allies, Purchase, Close (Buttons: the tabs and the close button)
//     Items/<item name>     SlotsButton + Button, one per weapon and ally; children Lock, Equip (Toggle)
//     InfoPanel             ShopInfoPanel; Title, Subtitle, QuantityTitle, Quantity, Level, Description (Text),
//                           Levels/Slot1..Slot5 (Animator), Buy and Upgrade (Button; Title, Cost), Armature, Effect
//     Equipment             EquipmentHandler; Scroll View/Viewport/Content (the equipped items)
//     BuyShopPanel          BuyShopPanel; Content/Pack1..Pack6 (PurchaseSlot + Button, Animator; Cost, Quantity)
// Prefab: EquipButton (Button, Animator), one per equipped item in the equipment list.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
	static readonly string[][] ShopItems = {
		new[] { "Shotgun", "Handgun", "M29", "Mp5" },
		new[] { "Kamikaze Bee", "Molotov", "Penguin" },
		new[] { "Beaver", "Chicken", "Pig" },
	};

	static partial void BuildShop ()
	{
		GameObject shopObject = Make ("Shop", Canvas);
		shopObject.AddComponent<Image> ();
		ShopUI shop = shopObject.AddComponent<ShopUI> ();
		MakeButton ("Weapons", shopObject).onClick.AddListener (() => shop.ShowTab (0));
		MakeButton ("Ammo", shopObject).onClick.AddListener (() => shop.ShowTab (1));
		MakeButton ("Allies", shopObject).onClick.AddListener (() => shop.ShowTab (2));
		MakeButton ("Purchase", shopObject).onClick.AddListener (shop.ShowPurchaseTab);
		MakeButton ("Close", shopObject).onClick.AddListener (shop.Hide);

		// The items
		GameObject items = Make ("Items", shopObject);
		List<SlotsButton> slots = new List<SlotsButton> ();
		for (int categorie = 0; categorie < ShopItems.Length; categorie++) {
			for (int index = 0; index < ShopItems [categorie].Length; index++) {
				Button button = MakeButton (ShopItems [categorie] [index], items);
				GameObject lockObject = Make ("Lock", button.gameObject);
				lockObject.AddComponent<Image> ();
				Toggle equip = MakeToggle ("Equip", button.gameObject, false);
				SlotsButton slot = button.gameObject.AddComponent<SlotsButton> ();
				Set (slot, "itemName", ShopItems [categorie] [index]);
				Set (slot, "categorie", categorie);
				Set (slot, "index", index);
				Set (slot, "lockObject", lockObject);
				Set (slot, "equipToggle", equip);
				button.onClick.AddListener (slot.OnClick);
				equip.onValueChanged.AddListener (slot.OnEquipChanged);
				slots.Add (slot);
			}
		}

		// The info panel
		GameObject panel = Make ("InfoPanel", shopObject);
		ShopInfoPanel info = panel.AddComponent<ShopInfoPanel> ();
		Set (info, "baseRect", panel.GetComponent<RectTransform> ());
		Set (info, "titleText", Label ("Title", panel, ""));
		Set (info, "subTitleText", Label ("Subtitle", panel, ""));
		Set (info, "quantityTitleText", Label ("QuantityTitle", panel, ""));
		Set (info, "quantityText", Label ("Quantity", panel, ""));
		Set (info, "levelText", Label ("Level", panel, ""));
		Set (info, "descriptionText", Label ("Description", panel, ""));
		GameObject levels = Make ("Levels", panel);
		List<Animator> levelSlots = new List<Animator> ();
		for (int i = 1; i <= 5; i++) {
			levelSlots.Add (Make ("Slot" + i, levels).AddComponent<Animator> ());
		}
		Set (info, "slots", levelSlots);
		Button buy = MakeButton ("Buy", panel);
		Button upgrade = MakeButton ("Upgrade", panel);
		Set (info, "buyButton", buy);
		Set (info, "upgradeButton", upgrade);
		Set (info, "buyTitleText", Label ("Title", buy.gameObject, "Buy"));
		Set (info, "buyCostText", Label ("Cost", buy.gameObject, "0"));
		Label ("Title", upgrade.gameObject, "Upgrade");
		Set (info, "upgradeCostText", Label ("Cost", upgrade.gameObject, "0"));
		Set (info, "_shopUI", shop);
		Set (info, "_armatureComponent", Armature ("Armature", panel));
		Set (info, "_effectArmatureComponent", Armature ("Effect", panel));
		buy.onClick.AddListener (info.OnBuyClick);
		upgrade.onClick.AddListener (info.OnUpgradeClick);

		// The equipped items
		GameObject equipment = Make ("Equipment", shopObject);
		Make ("Content", Make ("Viewport", Make ("Scroll View", equipment)));
		EquipmentHandler handler = equipment.AddComponent<EquipmentHandler> ();
		GameObject equipButton = Prefab ("EquipButton");
		equipButton.AddComponent<RectTransform> ();
		equipButton.AddComponent<Image> ();
		equipButton.AddComponent<Animator> ();
		Set (handler, "equipButton", equipButton.AddComponent<Button> ());
		Set (handler, "equipedItems", new List<string> ());

		// The in-app packs
		GameObject packs = Make ("BuyShopPanel", shopObject);
		BuyShopPanel buyShop = packs.AddComponent<BuyShopPanel> ();
		GameObject content = Make ("Content", packs);
		List<PurchaseSlot> purchaseSlots = new List<PurchaseSlot> ();
		for (int i = 1; i <= 6; i++) {
			Button button = MakeButton ("Pack" + i, content);
			PurchaseSlot slot = button.gameObject.AddComponent<PurchaseSlot> ();
			Set (slot, "iconAnim", button.gameObject.AddComponent<Animator> ());
			Set (slot, "button", button);
			Set (slot, "costText", Label ("Cost", button.gameObject, ""));
			Set (slot, "quantityText", Label ("Quantity", button.gameObject, ""));
			purchaseSlots.Add (slot);
		}
		Set (buyShop, "baseRect", packs.GetComponent<RectTransform> ());
		Set (buyShop, "content", content.GetComponent<RectTransform> ());
		Set (buyShop, "slots", purchaseSlots);
		packs.SetActive (false);

		Set (shop, "slots", slots);
		Set (shop, "infoPanel", info);
		Set (shop, "equipmentHandler", handler);
		Set (shop, "buyShopPanel", buyShop);
		shopObject.SetActive (false);

		// The map's buttons and the not-enough-coins popup open it
		Find<Button> ("Canvas/LevelSelection/Shop").onClick.AddListener (shop.Show);
		Find<Button> ("Canvas/LevelSelection/AddCoins").onClick.AddListener (shop.ShowPurchaseTab);
		Find<Button> ("Canvas/LevelSelection/AddMilks").onClick.AddListener (shop.ShowPurchaseTab);
		Set (Find<NotEnoughCoinsPopup> ("Canvas/NotEnoughCoinsPopup"), "shopUI", shop);
	}
}

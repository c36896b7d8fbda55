using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop over the map: category tabs (0 weapons, 1 ammo, 2 allies) list their SlotsButtons
/// beside the info panel and the equipment list; the purchase tab shows the in-app packs.
/// </summary>
public class ShopUI : MonoBehaviour
{
	[SerializeField]
	private List<SlotsButton> slots;

	[SerializeField]
	private ShopInfoPanel infoPanel;

	[SerializeField]
	private EquipmentHandler equipmentHandler;

	[SerializeField]
	private BuyShopPanel buyShopPanel;

	private int categorie;

	/// <summary>
	/// The map's shop button: opens the shop on the weapons tab.
	/// </summary>
	public void Show ()
	{
		Open ();
		ShowTab (0);
	}

	/// <summary>
	/// A category tab: shows its items and equipment and selects its first item.
	/// </summary>
	public void ShowTab (int categorie)
	{
		this.categorie = categorie;

		buyShopPanel.Activate = false;
		buyShopPanel.gameObject.SetActive (false);

		infoPanel.gameObject.SetActive (true);
		infoPanel.Activate = true;
		equipmentHandler.gameObject.SetActive (true);
		equipmentHandler.Resize (categorie);

		SlotsButton first = null;
		foreach (SlotsButton slot in slots) {
			slot.gameObject.SetActive (slot.Categorie == categorie);
			if (slot.Categorie == categorie) {
				slot.Show (equipmentHandler.isEquipped (slot.ItemName));
				if (first == null)
					first = slot;
			}
		}

		if (first != null)
			first.OnClick ();
	}

	/// <summary>
	/// The purchase tab (also the map's add-coins and add-milk buttons and the not-enough-coins
	/// popup): the in-app packs instead of the items.
	/// </summary>
	public void ShowPurchaseTab ()
	{
		Open ();

		foreach (SlotsButton slot in slots)
			slot.gameObject.SetActive (false);

		infoPanel.Activate = false;
		infoPanel.gameObject.SetActive (false);
		equipmentHandler.gameObject.SetActive (false);

		buyShopPanel.gameObject.SetActive (true);
		buyShopPanel.Initialize ();
		buyShopPanel.Activate = true;
	}

	/// <summary>
	/// The close button: the map stays.
	/// </summary>
	public void Hide ()
	{
		gameObject.SetActive (false);
	}

	private void Open ()
	{
		// The shop may open before any round has loaded the data.
		WeaponsManager.Instance.ParseData ();
		NPCManager.Instance.ParseData (1);

		// Activating first wakes the equipment handler, so this handler runs after its own.
		gameObject.SetActive (true);
		SlotsButton.Equipped -= OnEquippedHandler;
		SlotsButton.Equipped += OnEquippedHandler;
	}

	/// <summary>
	/// Equipping one item may unequip another (two primaries, three ammo slots): the toggles follow.
	/// </summary>
	private void OnEquippedHandler (string itemName, bool isEquip)
	{
		foreach (SlotsButton slot in slots) {
			if (slot.Categorie == categorie)
				slot.Show (equipmentHandler.isEquipped (slot.ItemName));
		}
	}

	private void OnDestroy ()
	{
		SlotsButton.Equipped -= OnEquippedHandler;
	}
}

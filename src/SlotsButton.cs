using UnityEngine;
using UnityEngine.UI;

public delegate void SlotsButtonEquipEvent (string itemName, bool isEquip);
public delegate void SlotsButtonSelectEvent (string itemName, int categorie, int index, SlotsButton slot);

/// <summary>
/// One shop item: a tap selects it for the info panel, its toggle equips or unequips it, and a
/// "Lock" child shows while it is locked.
/// </summary>
public class SlotsButton : MonoBehaviour
{
	public static event SlotsButtonEquipEvent Equipped;
	public static event SlotsButtonSelectEvent Selected;

	[SerializeField]
	private string itemName;

	/// <summary>
	/// 0 weapons, 1 ammo, 2 allies.
	/// </summary>
	[SerializeField]
	private int categorie;

	[SerializeField]
	private int index;

	[SerializeField]
	private GameObject lockObject;

	[SerializeField]
	private Toggle equipToggle;

	// Set while Show moves the toggle, so that only the player's taps raise Equipped.
	private bool showing;

	public string ItemName { get { return itemName; } }

	public int Categorie { get { return categorie; } }

	/// <summary>
	/// Shows the item locked or unlocked (from the managers) and its toggle on when it is equipped.
	/// </summary>
	public void Show (bool equiped)
	{
		bool unlocked = categorie == 2 ? NPCManager.Instance.isUnlocked (itemName) : WeaponsManager.Instance.isUnlocked (itemName);

		showing = true;
		if (equipToggle != null)
			equipToggle.isOn = unlocked && equiped;
		showing = false;

		SetLocked (!unlocked);
	}

	/// <summary>
	/// The button's onClick.
	/// </summary>
	public void OnClick ()
	{
		if (Selected != null)
			Selected (itemName, categorie, index, this);
	}

	/// <summary>
	/// The equip toggle's onValueChanged.
	/// </summary>
	public void OnEquipChanged (bool isOn)
	{
		if (!showing && Equipped != null)
			Equipped (itemName, isOn);
	}

	public void OnWeaponUnlocked ()
	{
		SetLocked (false);
	}

	private void SetLocked (bool locked)
	{
		if (lockObject != null)
			lockObject.SetActive (locked);

		// A locked item cannot be equipped.
		if (equipToggle != null)
			equipToggle.interactable = !locked;
	}
}

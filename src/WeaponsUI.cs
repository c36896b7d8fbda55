using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public delegate void WeaponsUIEvent (string weaponName);

/// <summary>
/// The round's weapon slots: two primaries (tap to switch) and three secondaries (drag onto the
/// field to throw). It also places drops on the field and shows tutorial hints 2 and 3.
/// </summary>
public class WeaponsUI : MonoBehaviour
{
	public static event WeaponsUIEvent WeaponSwitched;

	/// <summary>The icon being dragged, null when nothing is.</summary>
	public GameObject currentDrag;

	/// <summary>Slots in MainChar.SelectedWeapons order: primary 1 and 2, secondary 1 to 3. Each has a child Text and Icon.</summary>
	[SerializeField]
	List<Transform> slots;

	[SerializeField]
	HudUI hudUI;

	[SerializeField]
	GiveAwayWeaponHolder holderPrefab;

	[SerializeField]
	GiveAwayWeapon giveAwayPrefab;

	[SerializeField]
	KamikazeBee kamikazeBeePrefab;

	[SerializeField]
	KamikazeBee molotovPrefab;

	[SerializeField]
	Penguin penguinPrefab;

	/// <summary>Drops below this y fall back onto the slots and throw nothing.</summary>
	[SerializeField]
	float fieldBottom = -3f;

	string[] weapons = new string[5];
	Weapon dragged;
	MainChar mainChar;
	/// <summary>Hints of this round: 0 none yet, 1 hint 2 showing, 2 hint 2 over, 3 hint 3 shown.</summary>
	int hints;
	List<GameObject> spawned = new List<GameObject> ();

	void Awake ()
	{
		Weapon.WeaponThrown += OnWeaponThrown;
		TutorialHandler.END += OnTutorialEnd;
	}

	void OnDestroy ()
	{
		Weapon.WeaponThrown -= OnWeaponThrown;
		TutorialHandler.END -= OnTutorialEnd;
	}

	public void UpdateWeapons (MainChar mainChar)
	{
		if (this.mainChar != mainChar) {
			hints = 0;
		}
		this.mainChar = mainChar;
		System.Array.Copy (mainChar.SelectedWeapons (), weapons, weapons.Length);
		ShowCounts ();
		ShowHints ();
	}

	void OnWeaponThrown (Weapon weapon)
	{
		ShowCounts ();
	}

	void ShowCounts ()
	{
		for (int i = 0; i < slots.Count; i++) {
			Weapon weapon = WeaponsManager.Instance.GetWeaponByName (weapons [i]);
			slots [i].gameObject.SetActive (weapon != null);
			if (weapon != null) {
				slots [i].Find ("Text").GetComponent<Text> ().text = weapon.Unlimited ? weapon.Name : weapon.Name + " x" + weapon.Count;
				Button button = slots [i].GetComponent<Button> ();
				if (button != null) {
					button.interactable = weapon.Unlimited || weapon.Count > 0;
				}
			}
		}
	}

	/// <summary>Hint 2 at the first secondary slot; once it is over (or done before), hint 3 at the second primary slot.</summary>
	void ShowHints ()
	{
		TutorialHandler tutorials = TutorialHandler.Instance;
		int secondary = System.Array.FindIndex (weapons, 2, 3, w => w != null);
		if (hints == 0 && secondary >= 0 && tutorials.GetUnfinishedTutorialById (2) != null) {
			hints = 1;
			tutorials.DisplayUI (2, slots [secondary].position, Instantiate (slots [secondary].Find ("Icon")));
		} else if ((hints == 0 || hints == 2) && weapons [1] != null && tutorials.GetUnfinishedTutorialById (3) != null) {
			hints = 3;
			tutorials.DisplayUI (3, slots [1].position);
		}
	}

	void OnTutorialEnd (bool started)
	{
		if (hints == 1 && mainChar != null) {
			hints = 2;
			ShowHints ();
		}
	}

	/// <summary>A primary slot's button: switches to its weapon (and completes hint 3) during a round.</summary>
	public void SwitchWeapon (int slot)
	{
		if (mainChar == null) {
			return;
		}
		if (TutorialHandler.Instance.GetUnfinishedTutorialById (3) != null) {
			TutorialHandler.Instance.Complete (3);
		}
		if (WeaponSwitched != null) {
			WeaponSwitched (weapons [slot]);
		}
	}

	/// <summary>Picks up the icon of a secondary slot whose weapon has ammo, during a round.</summary>
	public void BeginDrag (Transform slot)
	{
		if (mainChar == null) {
			return;
		}
		dragged = WeaponsManager.Instance.GetWeaponByName (weapons [slots.IndexOf (slot)]);
		if (dragged != null && dragged.Count > 0) {
			currentDrag = Instantiate (slot.Find ("Icon").gameObject, slot.position, Quaternion.identity);
		}
	}

	public void Drag (Vector3 position)
	{
		if (currentDrag != null) {
			currentDrag.transform.position = position;
		}
	}

	/// <summary>Drops the icon; on the field the weapon is thrown there and its Count goes down.</summary>
	public void EndDrag (Vector3 position)
	{
		if (currentDrag == null) {
			return;
		}
		Destroy (currentDrag);
		currentDrag = null;
		if (position.y < fieldBottom) {
			return;
		}
		dragged.Count--;
		if (dragged.Name == "Penguin") {
			spawned.Add (Instantiate (penguinPrefab, position, Quaternion.identity).gameObject);
		} else {
			KamikazeBee bee = Instantiate (dragged.Name == "Molotov" ? molotovPrefab : kamikazeBeePrefab, position, Quaternion.identity);
			bee.Initialize (dragged);
			spawned.Add (bee.gameObject);
		}
	}

	/// <summary>Places a drop (coins, health, potions, a weapon or an ally) at a spot above the field.</summary>
	public void GenerateGiveAwayWeaponHolder (string param, int count, int time)
	{
		Vector3 spot = new Vector3 (Random.Range (-3f, 5f), Random.Range (2f, 3.5f), 0);
		GiveAwayWeaponHolder holder = Instantiate (holderPrefab, spot, Quaternion.identity);
		GiveAwayWeapon gaw = Instantiate (giveAwayPrefab);
		gaw.name = param;
		gaw.Initialize (param, count, holder, hudUI);
		holder.Initialize (gaw, time);
		spawned.Add (holder.gameObject);
		spawned.Add (gaw.gameObject);
		Debug.Log ("Drop " + param + " x" + count + " at " + spot);
	}

	/// <summary>Removes the round's drops, thrown weapons and a dragged icon.</summary>
	public void CleanUp ()
	{
		foreach (GameObject go in spawned) {
			if (go != null) {
				Destroy (go);
			}
		}
		spawned.Clear ();
		if (currentDrag != null) {
			Destroy (currentDrag);
			currentDrag = null;
		}
	}
}

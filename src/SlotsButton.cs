using System;
using UnityEngine;

public delegate void SlotsButtonEquipEvent (string itemName, bool isEquip);
public delegate void SlotsButtonSelectEvent (string itemName, int categorie, int index, SlotsButton slot);

public class SlotsButton : MonoBehaviour
{
	public static event SlotsButtonEquipEvent Equiped;
	public static event SlotsButtonSelectEvent Selected;

	public void OnWeaponUnlocked () { throw new NotImplementedException (); }
}

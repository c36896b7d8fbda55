using System;
using UnityEngine;

public delegate void WeaponsUIEvent (string weaponName);

public class WeaponsUI : MonoBehaviour
{
	public static event WeaponsUIEvent WeaponSwitched;

	public GameObject currentDrag;
	public void UpdateWeapons (MainChar mainChar) { throw new NotImplementedException (); }
	public void GenerateGiveAwayWeaponHolder (string param, int count, int time) { throw new NotImplementedException (); }
	public void CleanUp () { throw new NotImplementedException (); }
}

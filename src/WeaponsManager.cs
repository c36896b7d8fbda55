using System;

public class WeaponsManager
{
	public static WeaponsManager Instance { get { throw new NotImplementedException (); } }
	public string[] MainCharWeapons { get { throw new NotImplementedException (); } }
	public void ParseData () { throw new NotImplementedException (); }
	public void ParseMainCharWeapons () { throw new NotImplementedException (); }
	public Weapon GetWeaponByName (string weaponName) { throw new NotImplementedException (); }
	public bool isUnlocked (string weaponName) { throw new NotImplementedException (); }
	public void UnlockWeapons (Weapon weapon, bool unlock) { throw new NotImplementedException (); }
}

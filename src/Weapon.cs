using System;

public delegate void WeaponEvent (Weapon weapon);

public class Weapon
{
	public static event WeaponEvent WeaponThrown;

	public int signature;
	public int Id { get { throw new NotImplementedException (); } }
	public string Name { get { throw new NotImplementedException (); } }
	public string SubTitle { get { throw new NotImplementedException (); } }
	public string Description { get { throw new NotImplementedException (); } }
	public bool IsPrimary { get { throw new NotImplementedException (); } }
	public bool HasQuiver { get { throw new NotImplementedException (); } }
	public int Count { get { throw new NotImplementedException (); } set { throw new NotImplementedException (); } }
	public int TotalQuever { get { throw new NotImplementedException (); } }
	public int CurrentLevel { get { throw new NotImplementedException (); } set { throw new NotImplementedException (); } }
	public int BuyCost { get { throw new NotImplementedException (); } }
	public int RequiredCoinsForAmmoCountChange { get { throw new NotImplementedException (); } }
	public int RequiredCoinsForLevelupgrade { get { throw new NotImplementedException (); } }
	public bool CanUpgradeLevel { get { throw new NotImplementedException (); } }
	public double Damage { get { throw new NotImplementedException (); } }
	public void UpdateCount () { throw new NotImplementedException (); }
}

using System.Collections.Generic;

/// <summary>
/// Weapons manager.
/// Holds one Weapon per row of the Weapons table (shared by every caller until ParseData reloads)
/// and the player's five weapon slots of the Player table.
/// </summary>
public class WeaponsManager
{
	private static WeaponsManager instance = null;
	private static readonly object padlock = new object ();

	List<Weapon> weapons;
	string[] mainCharWeapons;
	SqliteDatabase database;

	WeaponsManager ()
	{
	}

	public static WeaponsManager Instance {
		get {
			lock (padlock) {
				if (instance == null) {
					instance = new WeaponsManager ();
				}
				return instance;
			}
		}
	}

	/// <summary>primary_weapon_1, primary_weapon_2, secondary_weapon_1..3 (null for an empty slot).</summary>
	public string[] MainCharWeapons {
		get { return mainCharWeapons; }
	}

	/// <summary>Loads the Weapons table; Weapon references taken before go stale.</summary>
	public void ParseData ()
	{
		if (database == null) {
			database = new SqliteDatabase (GameData.DATABASE_NAME);
		}
		weapons = new List<Weapon> ();
		foreach (DataRow row in database.ExecuteQuery ("select * from Weapons").Rows) {
			weapons.Add (new Weapon (row));
		}
	}

	public void ParseMainCharWeapons ()
	{
		if (database == null) {
			database = new SqliteDatabase (GameData.DATABASE_NAME);
		}
		string[] columns = { "primary_weapon_1", "primary_weapon_2", "secondary_weapon_1", "secondary_weapon_2", "secondary_weapon_3" };
		mainCharWeapons = new string[columns.Length];
		foreach (DataRow row in database.ExecuteQuery ("select * from Player").Rows) {
			for (int i = 0; i < columns.Length; i++) {
				mainCharWeapons [i] = row [columns [i]] == null ? null : row [columns [i]].ToString ();
			}
		}
	}

	/// <summary>The weapon of that name (the table is loaded on first use), or null.</summary>
	public Weapon GetWeaponByName (string weaponName)
	{
		if (weapons == null) {
			ParseData ();
		}
		return weapons.Find (w => w.Name == weaponName);
	}

	public bool isUnlocked (string weaponName)
	{
		Weapon weapon = GetWeaponByName (weaponName);
		return weapon != null && weapon.Unlocked;
	}

	public void UnlockWeapons (Weapon weapon, bool unlock)
	{
		weapon.Unlocked = unlock;
		database.ExecuteNonQuery ("UPDATE Weapons SET unlocked = @p0 WHERE id = @p1", unlock.ToString (), weapon.Id);
	}
}

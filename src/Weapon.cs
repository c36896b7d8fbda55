using System;

public delegate void WeaponEvent (Weapon weapon);

/// <summary>
/// One row of the Weapons table. Weapon id 1 (the Shotgun) has unlimited ammo and is sold as bigger
/// clips; the others are sold as ammo packs. Count, CurrentLevel and the clip size save at once.
/// </summary>
public class Weapon
{
	/// <summary>Raised when Count goes down: one shot or one throw.</summary>
	public static event WeaponEvent WeaponThrown;

	/// <summary>MainChar.signature of the shot or throw whose hit is being dealt (MultikillData groups kills by it).</summary>
	public int signature;

	int count;
	int totalQuiver;
	int currentLevel;
	readonly int maxQuiver, maxLevel, ammoCost, ammoPack, maxCount, upgradeCost;
	readonly double damage;

	public Weapon (DataRow row)
	{
		Id = Convert.ToInt32 (row ["id"]);
		Name = row ["name"].ToString ();
		SubTitle = row ["subtitle"].ToString ();
		Description = row ["description"].ToString ();
		IsPrimary = Convert.ToBoolean (row ["is_primary"].ToString ());
		HasQuiver = Convert.ToBoolean (row ["has_quiver"].ToString ());
		Unlocked = Convert.ToBoolean (row ["unlocked"].ToString ());
		count = Convert.ToInt32 (row ["counts"]);
		totalQuiver = Convert.ToInt32 (row ["total_quiver"]);
		maxQuiver = Convert.ToInt32 (row ["max_quiver"]);
		currentLevel = Convert.ToInt32 (row ["current_level"]);
		maxLevel = Convert.ToInt32 (row ["max_level"]);
		BuyCost = Convert.ToInt32 (row ["buy_cost"]);
		ammoCost = Convert.ToInt32 (row ["ammo_cost"]);
		ammoPack = Convert.ToInt32 (row ["ammo_pack"]);
		maxCount = Convert.ToInt32 (row ["max_count"]);
		upgradeCost = Convert.ToInt32 (row ["upgrade_cost"]);
		damage = Convert.ToDouble (row ["damage"]);
	}

	public int Id { get; private set; }
	public string Name { get; private set; }
	public string SubTitle { get; private set; }
	public string Description { get; private set; }
	public bool IsPrimary { get; private set; }
	public bool HasQuiver { get; private set; }
	public bool Unlocked { get; set; }
	public int BuyCost { get; private set; }

	/// <summary>The Shotgun never runs out.</summary>
	public bool Unlimited {
		get { return Id == 1; }
	}

	/// <summary>Ammo left. A decrease raises WeaponThrown; the Shotgun's count never changes.</summary>
	public int Count {
		get { return count; }
		set {
			bool thrown = value < count;
			if (!Unlimited) {
				count = value;
				Save ("counts", count);
			}
			if (thrown && WeaponThrown != null) {
				WeaponThrown (this);
			}
		}
	}

	public int TotalQuiver {
		get { return totalQuiver; }
	}

	public int CurrentLevel {
		get { return currentLevel; }
		set {
			currentLevel = value;
			Save ("current_level", currentLevel);
		}
	}

	/// <summary>Coins for the next bigger clip (Shotgun) or ammo pack (others); 0 when no more can be bought.</summary>
	public int RequiredCoinsForAmmoCountChange {
		get {
			bool more = Unlimited ? totalQuiver < maxQuiver : count < maxCount;
			return more ? ammoCost : 0;
		}
	}

	public int RequiredCoinsForLevelupgrade {
		get { return CanUpgradeLevel ? upgradeCost * (currentLevel + 1) : 0; }
	}

	public bool CanUpgradeLevel {
		get { return currentLevel < maxLevel; }
	}

	/// <summary>Damage of one bullet or blast: a quarter more for each level.</summary>
	public double Damage {
		get { return damage * (1 + 0.25 * currentLevel); }
	}

	/// <summary>Buys one step: a bigger clip for the Shotgun, an ammo pack for the others.</summary>
	public void UpdateCount ()
	{
		if (Unlimited) {
			totalQuiver++;
			Save ("total_quiver", totalQuiver);
		} else {
			Count = count + ammoPack;
		}
	}

	void Save (string column, int value)
	{
		new SqliteDatabase (GameData.DATABASE_NAME).ExecuteNonQuery ("UPDATE Weapons SET " + column + " = @p0 WHERE id = @p1", value, Id);
	}
}

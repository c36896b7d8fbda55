/*
 * Represents one reward held inside a GiveAwayWeaponHolder and applies it when collected.
 * Initialize stores the reward name and amount and looks up a Weapon for anything other than
 * coins, health or potions. UpdateDataBase, called on reveal, raises a static event for coins,
 * health, potions or the named NPCs. For any other reward it adds the amount to the weapon's
 * stored count and raises Collect. Enable shows or hides the sprite and, for HUD-tracked rewards,
 * flies it toward the matching HUD icon.
 */
using UnityEngine;
using BitStrap;
using System;
using System.Collections.Generic;
using System.Data;
using DG.Tweening;

public delegate void GiveAwayWeaponEvent(int count);
public delegate void GiveAwayWeaponCollectEvent(string paramName, Transform giveAway);

public class GiveAwayWeapon : MonoBehaviour {

    [SerializeField]
    int count;
    SqliteDatabase database;
    string paramName;
    Weapon weaponInstance;
    SpriteRenderer spriteRend;
    HudUI hudUI;
	
	/// <summary>
	/// These static events are shared by every instance; listeners receive the reward amount.
	/// </summary>
	public static event GiveAwayWeaponEvent HealthChanged;
    public static event GiveAwayWeaponEvent CoinsReceived;
    public static event GiveAwayWeaponEvent PotionChanged;
    public static event GiveAwayWeaponEvent NPCFound;
    public static event GiveAwayWeaponCollectEvent Collect;
    public GiveAwayWeaponHolder parentRef;

    public override string ToString()
    {
        return gameObject.name;
    }

    public void Initialize(string paramName, int count, GiveAwayWeaponHolder parentRef, HudUI hudUI)
    {
        this.parentRef = parentRef;
        this.count = count;
        this.paramName = paramName;
        this.hudUI = hudUI;
        // Coin, Health and Potions have no weapon, so weaponInstance stays null for them.
        if (paramName == "Coin" || paramName == "Health" || paramName == "Potions")
        {

        }
        else
        {
            weaponInstance = WeaponsManager.Instance.GetWeaponByName(paramName);
        }
        spriteRend = GetComponent<SpriteRenderer>();
    }

    public void UpdateDataBase()
    {
        if(paramName == "Coin")
        {
            CallBackScript msg = MessagePool.Instance.GetPooledObject();
            msg.transform.position = transform.position;
            // After a cleared level the popup shows count divided by GameData's
            // ReplayCoinsDivider. For example, 30 with a divider of 3 shows 10, while
            // CoinsReceived still gets the full 30.
            int shown = RootUI.cleared ? count / GameData.Instance.ReplayCoinsDivider : count;
            msg.Tween(shown.ToString());
            if (CoinsReceived != null)
            {
                CoinsReceived(count);
            }
            return;
        }
        if (paramName == "Health")
        {
            if (HealthChanged != null)
            {
                HealthChanged(count);
            }
            return;
        }
        if (paramName == "Potions")
        {
            if (PotionChanged != null)
            {
                PotionChanged(count);
            }
            return;
        }
        if (paramName == "Beaver" || paramName == "Pig" || paramName == "Chicken")
        {
            NPCManager.Instance.UnlockNPC(paramName);

            if (NPCFound != null)
            {
                NPCFound(count);
            }
            return;
        }
        // The database connection is opened on the first weapon reward and kept for later calls.
        if (database == null)
        {
            database = new SqliteDatabase(GameData.DATABASE_NAME);
        }
        string table = "Weapons";
        string query = "select * from " + table;
        DataTable data = database.ExecuteQuery(query);
        List<DataRow> rows = data.Rows;
        int counts = 0;

        foreach (DataRow row in rows)
        {
            // If several rows match, the last one wins. With no match counts stays 0, so the
            // weapon ends with only this reward's amount. With a match, 4 stored plus a reward of
            // 2 gives 6.
            if (row["name"].ToString().Equals(paramName))
            {
                counts = int.Parse(row["counts"].ToString());
            }
        }
        counts += count;
        weaponInstance.Count = counts;
        // Detaching keeps the icon in the scene when its holder is destroyed after the Tap
        // animation.
        transform.SetParent(null, true);
        if (Collect != null)
        {
            Collect(paramName, transform);
        }
    }
    public bool Enable
    {
        get
        {
            return spriteRend.enabled;
        }
        set
        {
            spriteRend.enabled = value;

            if (value)
            {
                // This check reads the GameObject's name. The icon shrinks to half size over 0.25
                // seconds, then moves to the HUD target over 0.5 seconds with a cubic ease-in.
                if (hudUI != null && (name == "Health" || name == "Coin" || name == "Potions"))
                {
                    Vector2 screenPosition = Vector2.one;
                    switch(name)
                    {
                        case "Health":
                            screenPosition = hudUI.HeadIcon.position;
                            break;
                        case "Coin":
                            screenPosition = hudUI.CoinsText.position;
                            break;
                        case "Potions":
                            screenPosition = hudUI.PotionsText.position;
                            break;
                    }
                    // HUD positions are in screen coordinates, so the main camera converts them to
                    // world space before the move.
                    Vector2 worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);
                    transform.DOScale(0.5f,0.25f);
                    transform.DOMove(worldPosition, 0.5f).SetDelay(0.25f).SetEase(Ease.InCubic);
                }
            }
        }
    }

    public Weapon WeaponInstance
    {
        get
        {
            return weaponInstance;
        }
    }
}

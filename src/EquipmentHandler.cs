/*
 * Shows equip buttons for one shop category at a time and stores equip choices in the SQLite
 * Player and Npc tables. Resize sets the category, empties equipedItems, tweens the panel width
 * and calls DisplayContent. DisplayContent rebuilds the buttons from WeaponsManager or NPCManager
 * and appends each shown item to equipedItems. When a SlotsButton raises Equipped,
 * OnSlotButtonEquipHandler edits equipedItems under a per-category cap, turns the list order into
 * an UPDATE, runs it and rebuilds the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using BitStrap;
using System.Collections.Generic;
using DG.Tweening;
public class EquipmentHandler : Singleton<EquipmentHandler> {

    /// <summary>
    /// Created from GameData.DATABASE_NAME on the first equip when the Inspector leaves it empty.
    /// </summary>
    [SerializeField]
    private SqliteDatabase database;

	[SerializeField]
	private RectTransform rectTransform;
	[SerializeField]
	private RectTransform content;

	[SerializeField]
	private Button equipButton;

	/// <summary>
	/// 0 primary weapons, 1 ammo, 2 allies, 3 episodes; other values build no query and list no
	/// items.
	/// </summary>
	[SerializeField]
	private int categorie;

	/// <summary>
	/// Order matters: the equip handler maps the indices, in order, onto columns or onto the IN
	/// list.
	/// </summary>
	[SerializeField]
	private List<string> equipedItems;

	private void Awake()
	{
		// Overwrites both serialized references; the content panel must exist at this exact child
		// path.
		rectTransform = GetComponent<RectTransform>();
		content = transform.Find ("Scroll View/Viewport/Content").GetComponent<RectTransform>();

        // Equipped is static, so this instance keeps receiving it until OnDestroy removes the
        // handler.
        SlotsButton.Equipped += OnSlotButtonEquipHandler;
	}

    /// <summary>
    /// Doubles single quotes so a name such as it's stays inside its quoted SQL literal.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Example for category 0 with list [A, B] when equipping C: B is dropped and C appended, and
    /// the UPDATE sets current_weapon and primary_weapon_1 to A and primary_weapon_2 to C.
    /// </summary>
    private void OnSlotButtonEquipHandler(string itemName, bool isEquip)
    {
        string query = null;
        string columnName = null;
        if (database == null)
            database = new SqliteDatabase(GameData.DATABASE_NAME);

        if (isEquip)
            ConsoleApp.Log("adding item: " + itemName);

        switch (categorie)
        {
            case 0: //main character buy
                query = "UPDATE Player Set ";

                // Keeps at most two primary weapons: with two already present equipping drops the
                // last one before the new one is added, unequipping removes the named one.
                if (equipedItems.Count >= 2)
                {
                    if (isEquip)
                        equipedItems.RemoveAt(equipedItems.Count - 1);
                    else
                        equipedItems.Remove(itemName);
                }

                if (isEquip)
                    equipedItems.Add(itemName);

                query += " current_weapon = '" + EscapeSql(equipedItems[0]) + "'";
                if (equipedItems.Count >= 1)
                    query += " ,primary_weapon_1 = '" + EscapeSql(equipedItems[0]) + "'";

                if (isEquip)
                {
                    if (equipedItems.Count >= 2)
                        query += " ,primary_weapon_2 = '" + EscapeSql(equipedItems[1]) + "'";
                }
                else
                    query += " ,primary_weapon_2 = (null)";
               
                break;
            case 1: //ammo

                query = "UPDATE Player Set ";
                // At most three ammo items: with three present, equipping drops the last one.
                if (equipedItems.Count >= 3)
                {
                    if (isEquip)
                        equipedItems.RemoveAt(equipedItems.Count - 1);
                    else
                        equipedItems.Remove(itemName);
                }
                if (isEquip)
                {
                    // A duplicate name is not added, yet all three columns are still rewritten;
                    // [X] plus Y sets the third column to (null).
                    if (!equipedItems.Contains(itemName))
                        equipedItems.Add(itemName);

                    if (equipedItems.Count >= 1)
                        query += " secondary_weapon_1 = '" + EscapeSql(equipedItems[0]) + "'";
                    if (equipedItems.Count >= 2)
                        query += " ,secondary_weapon_2 = '" + EscapeSql(equipedItems[1]) + "'";
                    else
                        query += " ,secondary_weapon_2 = (null)";
                    if (equipedItems.Count >= 3)
                        query += " ,secondary_weapon_3 = '" + EscapeSql(equipedItems[2]) + "'";
                    else
                        query += " ,secondary_weapon_3 = (null)";
                } else {
					// Unequipping clears only the first column, checked in 1-2-3 order, whose
					// stored value equals the name; break ends the row loop at that match.
					DataTable dt = database.ExecuteQuery ("Select secondary_weapon_1,secondary_weapon_2,secondary_weapon_3 from Player");
					if (dt != null) {
						List<DataRow> rows = dt.Rows;
						foreach (DataRow row in rows) {
							if (row != null) {
								object weapon1 = row ["secondary_weapon_1"];
								object weapon2 = row ["secondary_weapon_2"];
								object weapon3 = row ["secondary_weapon_3"];

								string s1 = weapon1 == null ? null : weapon1.ToString ();
								string s2 = weapon2 == null ? null : weapon2.ToString ();
								string s3 = weapon3 == null ? null : weapon3.ToString ();

								if (itemName == s1) {
									columnName = "secondary_weapon_1";
									break;
								} else if (itemName == s2) {
									columnName = "secondary_weapon_2";
									break;
								} else if (itemName == s3) {
									columnName = "secondary_weapon_3";
									break;
								}
							}
						}
                    }
					// The name leaves the list even when no column held it.
					if (equipedItems.Contains (itemName)) {
						equipedItems.Remove (itemName);
					}

					// If no column matched, there is nothing to clear and no query runs.
					query = columnName == null ? null : query + " " + columnName + " = (null)";
				}

                break;
            case 2: //allies
                // Unequipping only shortens the IN list; no statement here sets unlocked back.
                query = "UPDATE Npc SET unlocked = 'true' where id IN (";

                // Up to four allies; equipping trims the list to three before a new one is
                // appended, unequipping removes the named one.
                if (equipedItems.Count >= 4)
                {
                    if (isEquip)
                        equipedItems.RemoveAt(equipedItems.Count - 1);
                    else
                        equipedItems.Remove(itemName);
                }

                if (isEquip)
                    equipedItems.Add(itemName);

                NPCCharacter npcCharacter = null;
                // Ids are quoted and comma separated: ids 3 and 7 give IN ('3','7').
                if (equipedItems.Count > 0)
                {
                    // Assumes every name resolves to an NPC; an unknown name makes npcCharacter
                    // null and .Id throws.
                    npcCharacter = NPCManager.Instance.GetNpcCharacterByName(equipedItems[0]);
                    query += "'" + npcCharacter.Id + "'";
                }
                if (equipedItems.Count >= 2)
                {
                    npcCharacter = NPCManager.Instance.GetNpcCharacterByName(equipedItems[1]);
                    query += ",'" + npcCharacter.Id + "'";
                }
                if (equipedItems.Count >= 3)
                {
                    npcCharacter = NPCManager.Instance.GetNpcCharacterByName(equipedItems[2]);
                    query += ",'" + npcCharacter.Id + "'";
                }
                if (equipedItems.Count >= 4)
                {
                    npcCharacter = NPCManager.Instance.GetNpcCharacterByName(equipedItems[3]);
                    query += ",'" + npcCharacter.Id + "'";
                }
                query += ")";

                break;
            case 3: //episodes
                query = null;
                break;
        }

        // DisplayContent re-appends every shown item missing from equipedItems, so the list also
        // regains items removed above.
        if (query != null)
        {
            print("columnName: " + columnName + ", " + query);

			database.ExecuteNonQuery(query);


			DisplayContent();
		}
    }

	/// <summary>
	/// Widths per category are 465, 620, 780 and 780, and the height is kept; the tween runs while
	/// DisplayContent rebuilds the buttons at once.
	/// </summary>
	public void Resize(int categorie = 0)
	{
		equipedItems = new List<string> ();
		this.categorie = categorie;
		
		Vector2 newSize = GetComponent<RectTransform> ().sizeDelta;
		switch (this.categorie) {
		case 0: //main character upgrade
			newSize = new Vector2 (465f, newSize.y);
			break;
		case 1://ammo
			newSize = new Vector2 (620f, newSize.y);
			break;
		case 2://allies 
			newSize = new Vector2 (780f, newSize.y);
			break;
		case 3://episodes
			newSize = new Vector2 (780f, newSize.y);
			break;
		}

		rectTransform.DOSizeDelta (newSize, 0.25f);

		DisplayContent ();

	}

	/// <summary>
	/// Old buttons are cleared first, even when equipButton is missing; after that one button copy
	/// is made per non-null name.
	/// </summary>
	private void DisplayContent()
	{
		RemoveContent ();

		if (equipButton != null) {
			List<string> items = new List<string> ();

			switch (categorie) {
			case 0: //main character upgrade

				// Reparsed so that MainCharWeapons is current before it is filtered down to
				// primary weapons.
				WeaponsManager.Instance.ParseMainCharWeapons ();

				string[] weapons = WeaponsManager.Instance.MainCharWeapons;
				foreach (string weaponName in weapons) {
					if (weaponName != null) {
						Weapon w = WeaponsManager.Instance.GetWeaponByName (weaponName);
						if (w != null) {
							if (w.IsPrimary) {
								items.Add (weaponName);
							}
						}
					}
				}
				break;
			case 1://ammo

				WeaponsManager.Instance.ParseMainCharWeapons ();

				string[] weapons2 = WeaponsManager.Instance.MainCharWeapons;
				foreach (string weaponName in weapons2) {
					if (weaponName != null) {
						Weapon w = WeaponsManager.Instance.GetWeaponByName (weaponName);
						if (!w.IsPrimary) {
							items.Add (weaponName);
						}
					}
				}
				break;
			case 2://allies 

				NPCManager.Instance.ParseData (1);
				items = NPCManager.Instance.UnlockedNpcList;
				break;
			case 3://episodes
				break;
			}

			if (items != null) {
				for (int i = 0; i < items.Count; i++) {
					if (items [i] != null) {
						
						Button b = Instantiate (equipButton, content);
						b.name = items [i];

						Animator anim = b.GetComponent<Animator> ();
						// Expects the prefab's Animator to have a state named after each item.
						anim.Play (items [i]);

						if (!equipedItems.Contains (items [i]))
							equipedItems.Add (items [i]);
					}
				}
			} else {
				ConsoleApp.Log ("item not found");
			}
		} else {
			ConsoleApp.LogError ("no equip button assigned in handler");
		}
			
	}

	private void RemoveContent()
	{
		Transform contentTransform = content.transform;
		foreach (Transform child in contentTransform) {
			// Destroy is deferred to the end of the frame, so old children briefly coexist with
			// the new buttons.
			Destroy (child.gameObject);
		}
	}

    /// <summary>
    /// Reflects equipedItems, which after DisplayContent holds every listed item of the category.
    /// </summary>
    public bool isEquipped(string itemName)
    {
        return equipedItems.Contains(itemName);
    }

    public override void OnDestroy()
    {
        SlotsButton.Equipped -= OnSlotButtonEquipHandler;
    }

}

using System;
using System.Collections.Generic;
using BitStrap;
using UnityEngine;

/// <summary>
/// Holds the ally prefabs, loads their data from the Npc table, and spawns and removes the allies
/// of a round.
/// </summary>
public class NPCManager : Singleton<NPCManager>
{
	[SerializeField]
	List<NPCCharacter> npcPrefabs;

	// Where a summoned ally appears: beside the player.
	[SerializeField]
	Vector3 spawnPoint = new Vector3 (-5f, 0f, 0f);

	SqliteDatabase database;
	List<string> unlockedNpcList = new List<string> ();
	List<NPCCharacter> liveNpcs = new List<NPCCharacter> ();

	/// <summary>True when any ally is unlocked.</summary>
	public bool Available { get { return unlockedNpcList.Count > 0; } }

	public List<string> UnlockedNpcList { get { return unlockedNpcList; } }

	/// <summary>
	/// Loads the Npc table into the prefabs. The allies are the same on every level.
	/// </summary>
	public void ParseData (int level)
	{
		if (database == null) {
			database = new SqliteDatabase (GameData.DATABASE_NAME);
		}
		unlockedNpcList = new List<string> ();
		foreach (DataRow row in database.ExecuteQuery ("select * from Npc").Rows) {
			NPCCharacter npc = GetNpcCharacterByName (row ["name"].ToString ());
			if (npc == null) {
				continue;
			}
			bool unlocked = Convert.ToBoolean (row ["unlocked"].ToString ());
			npc.Initialize (int.Parse (row ["id"].ToString ()),
				row ["subtitle"].ToString (),
				row ["description"].ToString (),
				unlocked,
				int.Parse (row ["level"].ToString ()),
				int.Parse (row ["cost"].ToString ()),
				int.Parse (row ["buy_cost"].ToString ()),
				Convert.ToDouble (row ["health"]),
				Convert.ToDouble (row ["damage"]));
			if (unlocked) {
				unlockedNpcList.Add (npc.name);
			}
		}
	}

	/// <summary>The prefab's NPCCharacter, which holds the ally's data.</summary>
	public NPCCharacter GetNpcCharacterByName (string npcName)
	{
		foreach (NPCCharacter npc in npcPrefabs) {
			if (npc.name == npcName) {
				return npc;
			}
		}
		return null;
	}

	public bool isUnlocked (string npcName)
	{
		NPCCharacter npc = GetNpcCharacterByName (npcName);
		return npc != null && npc.Unlocked;
	}

	public void UnlockNPC (string npcName, bool purchased = false)
	{
		if (database == null) {
			database = new SqliteDatabase (GameData.DATABASE_NAME);
		}
		database.ExecuteNonQuery ("UPDATE Npc SET unlocked = @p0 WHERE name = @p1", "True", npcName);
		NPCCharacter npc = GetNpcCharacterByName (npcName);
		if (npc != null) {
			npc.Unlocked = true;
		}
		if (!unlockedNpcList.Contains (npcName)) {
			unlockedNpcList.Add (npcName);
		}
		print ("NPCManager->UnlockNPC:: " + npcName + (purchased ? " (purchased)" : " (found)"));
	}

	/// <summary>Spawns that ally beside the player.</summary>
	public void Generate (string npcName)
	{
		NPCCharacter npc = Instantiate (GetNpcCharacterByName (npcName), spawnPoint, Quaternion.identity);
		liveNpcs.Add (npc);
	}

	public void RemoveAllNPC ()
	{
		foreach (NPCCharacter npc in liveNpcs) {
			if (npc != null) {
				Destroy (npc.gameObject);
			}
		}
		liveNpcs.Clear ();
	}
}

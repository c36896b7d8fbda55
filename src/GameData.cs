/*
 * Holds the game's persistent settings and counters in a lazily created singleton, backed by the
 * GameSettings and Objectives tables of one SQLite file. The bool settings setters write only
 * after Initialize has opened the database. Coins, Potions, SaveKey and GetKilledCountByKey open
 * the database themselves when it is not yet open. Coins and Potions raise their events before
 * they persist, and only when the value actually changes. IsAdsAvailable combines the player's
 * stored ad choice with Unity Ads readiness.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Data;
using UnityEngine.Advertisements;


public delegate void CoinEvent(int coins);
public delegate void MusicEvent(bool on);
public delegate void SfxEvent(bool on);
public delegate void AdsEvent(bool on);
public delegate void VibrationEvent(bool on);

public sealed class GameData{
	private static GameData instance = null;
	private static readonly object padlock = new object();

	private bool isSoundOn;
	private bool isSfxOn;
	private bool isAdsOn;
	private bool isVibrationOn;

	private bool elixierOnEnemy;

	private int coins;
	private int potions;
	private int replayCoinsDivider;
	private int multikill;

	private int bonusUnlocksAtLevel;

	private int elixierFillTime;

	/// <summary>
	/// BonusDaysData and TutorialHandler open their own connections on this same file name.
	/// </summary>
	public static string DATABASE_NAME="RageMo_exlixier_on_time.db";
	SqliteDatabase database;

	public static event CoinEvent CoinsChanged;
	public static event CoinEvent PotionsChanged;


	/// <summary>
	/// These defaults stay in force until Initialize copies values from GameSettings, and they
	/// remain if that table has no rows.
	/// </summary>
	GameData()
	{
		coins = 0;
		potions = 5;
		multikill = 0;
		isSoundOn = true;
		isSfxOn = true;
		isAdsOn = true;
		isVibrationOn = true;
		replayCoinsDivider = 5;
		bonusUnlocksAtLevel = 2;
		elixierFillTime = 10;

		elixierOnEnemy = false;
		unityAdsId = "YOUR_UNITY_ADS_GAME_ID";
	}

	public string unityAdsId{ get; private set; }

	public static GameData Instance
	{
		get
		{
			lock (padlock)
			{
				if (instance == null)
				{

					instance = new GameData();
				}
				return instance;
			}
		}
	}

	public void Initialize()
	{
		string tableName = "GameSettings";
		database = new SqliteDatabase(DATABASE_NAME);
		string sql = "select * from " + tableName;

		DataTable table = database.ExecuteQuery(sql);

		List<DataRow> rows = table.Rows;
		// With several rows, each row overwrites the same fields, so the last row read wins.
		foreach (DataRow row in rows)
		{
			// Values come back as text and are parsed. Convert.ToBoolean accepts "True" or "false"
			// and throws FormatException on other text, as int.Parse does on non-numbers.
			isSoundOn = Convert.ToBoolean(row["music"].ToString ());
			isSfxOn = Convert.ToBoolean(row["sfx"].ToString ());
			isAdsOn = Convert.ToBoolean(row["ad_choice"].ToString ());
			isVibrationOn = Convert.ToBoolean (row["vibrates"].ToString ());

			coins = int.Parse (row["coins"].ToString ());
			potions = int.Parse (row["potions"].ToString ());
			multikill = int.Parse (row["multikill"].ToString ());
			replayCoinsDivider = int.Parse (row["replay_coins_divider"].ToString ());
			bonusUnlocksAtLevel = int.Parse (row["bonus_unlocks_at_level"].ToString ());
			elixierFillTime = int.Parse (row["elixir_fill_time"].ToString ());

			elixierOnEnemy = Convert.ToBoolean (row ["elixier_on_enemy"].ToString ());
		}
		ConsoleApp.Log ("selected database: " + DATABASE_NAME);

	}

	public void SaveKey(string key, bool achieved){
		if (database == null)
		{
			database = new SqliteDatabase(DATABASE_NAME);
		}
		// Single quotes are doubled so they stay inside the SQL literal, e.g. it's becomes it''s.
		string safeKey = key == null ? null : key.Replace ("'", "''");
		// achieved is written through bool.ToString, so the column gets 'True' or 'False', which
		// Convert.ToBoolean reads back.
		string sqlUpdate = "UPDATE Objectives SET completed = '" + achieved +"' where key = '"+safeKey+"'";
		database.ExecuteNonQuery(sqlUpdate);
	}

	public bool IsSoundOn {
		get { 
			return isSoundOn;
		}
		set { 

			// Before Initialize the database is null, so the assignment is dropped and the
			// in-memory flag keeps its old value.
			if (database != null)
			{
				string sqlUpdate = "UPDATE GameSettings SET music = '" + value +"'";
				database.ExecuteNonQuery(sqlUpdate);
				isSoundOn = value;
			}
		}
	}

	public bool IsSfxOn{
		get { 
			return isSfxOn;
		}
		set { 

			if (database != null)
			{
				string sqlUpdate = "UPDATE GameSettings SET sfx = '" + value +"'";
				database.ExecuteNonQuery(sqlUpdate);
				isSfxOn = value;
			}
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is ads on.
	/// this value from database represents only if the ad is shown, 
	/// check this condition before the unity ad unit availability check.
	/// </summary>
	/// <value><c>true</c> if this instance is ads on; otherwise, <c>false</c>.</value>
	public bool IsAdsOn{
		get { 
			return isAdsOn;
		}
		set { 

			if (database != null)
			{
				string sqlUpdate = "UPDATE GameSettings SET ad_choice = '" + value +"'";
				database.ExecuteNonQuery(sqlUpdate);
				isAdsOn = value;
			}
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is ads available.
	/// this properties combines the availability of the unity ad unit with the value from isAdsOn
	/// based on the wish of the player to see the ads on the death screen, just check this condition without 
	/// any previous check for isAdsOn.
	/// </summary>
	/// <value><c>true</c> if this instance is ads available; otherwise, <c>false</c>.</value>
	public bool IsAdsAvailable{
		get { 
			if(IsAdsOn && Advertisement.IsReady()){
				return true;
			}
			return false;
		}

	}


	public bool IsVibrationOn{
		get { 
			return isVibrationOn;
		}
		set { 

			if (database != null)
			{
				string sqlUpdate = "UPDATE GameSettings SET vibrates = '" + value +"'";
				database.ExecuteNonQuery(sqlUpdate);
				isVibrationOn = value;
			}
		}
	}

	public int GetKilledCountByKey(string key){
		string tableName = "Objectives";
		if (database == null)
		{
			database = new SqliteDatabase(DATABASE_NAME);
		}
		string safeKey = key == null ? null : key.Replace ("'", "''");
		string sql = "select killed from " + tableName +" where key = '"+safeKey+"'";

		DataTable table = database.ExecuteQuery(sql);

		List<DataRow> rows = table.Rows;

		// Only the first matching row is read; with no match the result is 0.
		foreach (DataRow row in rows)
		{
			int killed = int.Parse (row["killed"].ToString ());
			return killed;
		}
		return 0;
	}

	public int Coins{
		get { 
			return coins;
		}
		set { 

			// The event fires before the write. Assigning the same value skips the event but still
			// runs the UPDATE.
			int oldValue = coins;
			coins = value;
			if (oldValue != coins && CoinsChanged != null)
			{
				CoinsChanged(coins);
			}

			if (database == null)
			{
				database = new SqliteDatabase(DATABASE_NAME);
			}
			// No WHERE clause, so every GameSettings row receives the count.
			string sqlUpdate = "update GameSettings set coins = "+coins;
			database.ExecuteNonQuery (sqlUpdate);

		}
	}

	public int Potions{
		get { 
			return potions;
		}
		set {

			// Same order as Coins: the event fires only on change, and the write always runs.
			int oldValue = potions;
			potions = value;
			if (oldValue != potions && PotionsChanged != null)
			{
				PotionsChanged(potions);
			}

			if (database == null)
			{
				database = new SqliteDatabase(DATABASE_NAME);
			}
			string sqlUpdate = "update GameSettings set potions = "+potions;
			database.ExecuteNonQuery (sqlUpdate);
		}
	}

	/// <summary>
	/// These read-only values come from Initialize, and nothing here writes them back.
	/// </summary>
	public int ReplayCoinsDivider{
		get { 
			return replayCoinsDivider;
		}
	}
	public int Multikill{
		get { 
			return multikill;
		}
	}

	public int BonusUnlocksAtLevel{
		get { 
			return bonusUnlocksAtLevel;
		}
	}
	public int ElixierFillTime{
		get { 
			return elixierFillTime;
		}
	}

	public bool ElixierOnEnemy{
		get { 
			return elixierOnEnemy;
		}
	}
}

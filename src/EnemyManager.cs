using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BitStrap;

public delegate void EnemyManagerEvent (bool on);

/// <summary>
/// Sends a level's waves: the Level rows in order, each after its delay, the boss rows last
/// (GenerateBossSequence), and a coin pouch once a round. Spawning stops when the player dies,
/// pauses or leaves, goes on after a resume or a revive, and starts over with ParseData.
/// </summary>
public class EnemyManager : Singleton<EnemyManager>
{
	public static event EnemyManagerEvent Generated;
	public static event EnemyManagerEvent FinalWave;
	public static event EnemyManagerEvent BossGenerated;

	// The enemy prefabs, named after Enemy.name.
	[SerializeField]
	List<EnemyCharacter> enemies;
	[SerializeField]
	CoinPouchHandler coinPouch;
	[SerializeField]
	Vector3 coinPouchPosition = new Vector3 (2f, 3f, 0f);

	EnemyStats stats = new EnemyStats ();
	List<object> levelData = new List<object> ();
	List<DataRow> bossData = new List<DataRow> ();
	List<EnemyCharacter> alive = new List<EnemyCharacter> ();
	CoinPouchHandler pouch;
	IEnumerator spawning;
	bool pausedSpawning;
	bool finalWaveSent;
	int lastWave;
	int spawnCount;
	int pouchAt;
	float waited;

	public EnemyStats Stats { get { return stats; } }
	/// <summary>The ordinary spawns still due (boss rows are kept apart).</summary>
	public List<object> LevelData { get { return levelData; } }
	public int TotalEnemy { get { return stats.Total; } }
	/// <summary>A boss is still due.</summary>
	public bool HasBoss { get { return bossData.Count > 0; } }
	public bool AllSpawned { get { return levelData.Count == 0 && bossData.Count == 0; } }

	void Awake ()
	{
		EnemyCharacter.Enemykilled += OnEnemyKilledHandler;
		MainChar.Killed += OnMainCharKilledHandler;
		MainChar.Born += OnMainCharBornHandler;
		HudUI.GAME_PAUSED += OnGamePausedHandler;
		PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
		PauseUI.SHOW_MAIN_MENU += OnShowMainMenuHandler;
	}

	public override void OnDestroy ()
	{
		base.OnDestroy ();
		EnemyCharacter.Enemykilled -= OnEnemyKilledHandler;
		MainChar.Killed -= OnMainCharKilledHandler;
		MainChar.Born -= OnMainCharBornHandler;
		HudUI.GAME_PAUSED -= OnGamePausedHandler;
		PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
		PauseUI.SHOW_MAIN_MENU -= OnShowMainMenuHandler;
	}

	/// <summary>
	/// Loads the level's waves with their enemies' stats and starts spawning them.
	/// </summary>
	public void ParseData (int level)
	{
		StopSpawning ();
		stats = new EnemyStats ();
		levelData.Clear ();
		bossData.Clear ();
		lastWave = 0;
		SqliteDatabase database = new SqliteDatabase (GameData.DATABASE_NAME);
		DataTable table = database.ExecuteQuery (
			"SELECT Level.wave, Level.enemy, Level.delay, Level.\"drop\" AS drop_id, Level.drop_count, Level.more_health, Level.version, Level.is_boss, " +
			"Enemy.id, Enemy.health, Enemy.can_fly, Enemy.speed, Enemy.interval, Enemy.damage, Enemy.stop_at, Enemy.can_shoot, Enemy.coins, Enemy.elixir_points " +
			"FROM Level JOIN Enemy ON Enemy.name = Level.enemy WHERE Level.level = @p0 ORDER BY Level.id", level);
		foreach (DataRow row in table.Rows) {
			stats.Add (row ["enemy"].ToString ());
			if (Convert.ToBoolean (row ["is_boss"].ToString ())) {
				bossData.Add (row);
			} else {
				levelData.Add (row);
				lastWave = Math.Max (lastWave, Convert.ToInt32 (row ["wave"]));
			}
		}
		pouchAt = Math.Max (1, levelData.Count / 2);
		spawnCount = 0;
		waited = 0;
		finalWaveSent = false;
		pausedSpawning = false;
		StartSpawning ();
	}

	/// <summary>
	/// Sends the boss rows now (after the last ordinary spawn, or after a revive).
	/// </summary>
	public void GenerateBossSequence ()
	{
		if (bossData.Count == 0) {
			return;
		}
		foreach (DataRow row in bossData) {
			Spawn (row);
		}
		bossData.Clear ();
		if (BossGenerated != null) {
			BossGenerated (true);
		}
	}

	/// <summary>
	/// Destroys the enemies on the field and the coin pouch; returns how many enemies were still
	/// alive (the dying ones were counted when they died).
	/// </summary>
	public int RemoveAllEnemy ()
	{
		int count = 0;
		foreach (EnemyCharacter enemy in alive) {
			if (enemy != null) {
				count++;
				Destroy (enemy.gameObject);
			}
		}
		alive.Clear ();
		if (pouch != null) {
			Destroy (pouch.gameObject);
		}
		return count;
	}

	void StartSpawning ()
	{
		if (spawning != null) {
			return;
		}
		if (Generated != null) {
			Generated (true);
		}
		spawning = SpawnWaves ();
		StartCoroutine (spawning);
	}

	void StopSpawning ()
	{
		if (spawning == null) {
			return;
		}
		StopCoroutine (spawning);
		spawning = null;
		if (Generated != null) {
			Generated (false);
		}
	}

	/// <summary>
	/// Each row waits its delay after the previous spawn; the time waited survives a pause.
	/// </summary>
	IEnumerator SpawnWaves ()
	{
		while (levelData.Count > 0) {
			DataRow row = (DataRow)levelData [0];
			while (waited < Convert.ToSingle (row ["delay"])) {
				yield return null;
				waited += Time.deltaTime;
			}
			waited = 0;
			levelData.RemoveAt (0);
			if (!finalWaveSent && Convert.ToInt32 (row ["wave"]) == lastWave) {
				finalWaveSent = true;
				if (FinalWave != null) {
					FinalWave (true);
				}
			}
			Spawn (row);
			spawnCount++;
			if (spawnCount == pouchAt && coinPouch != null) {
				pouch = Instantiate (coinPouch, coinPouchPosition, Quaternion.identity);
			}
		}
		while (bossData.Count > 0 && waited < Convert.ToSingle (bossData [0] ["delay"])) {
			yield return null;
			waited += Time.deltaTime;
		}
		waited = 0;
		GenerateBossSequence ();
		spawning = null;
		if (Generated != null) {
			Generated (false);
		}
	}

	void Spawn (DataRow row)
	{
		string enemyName = row ["enemy"].ToString ();
		EnemyCharacter prefab = enemies.Find (e => e.name == enemyName);
		if (prefab == null) {
			Debug.LogWarning ("EnemyManager: no prefab for " + enemyName);
			return;
		}
		EnemyCharacter enemy = Instantiate (prefab);
		enemy.Initialize (Convert.ToInt32 (row ["id"]), enemyName, Convert.ToDouble (row ["health"]),
			Convert.ToBoolean (row ["can_fly"].ToString ()), Convert.ToDouble (row ["speed"]), Convert.ToDouble (row ["interval"]),
			Convert.ToDouble (row ["damage"]), Convert.ToDouble (row ["stop_at"]), Convert.ToBoolean (row ["can_shoot"].ToString ()),
			Convert.ToInt32 (row ["coins"]), Convert.ToInt32 (row ["elixir_points"]));
		enemy.Create (Convert.ToInt32 (row ["drop_id"]), Convert.ToInt32 (row ["drop_count"]), Convert.ToSingle (row ["more_health"]), row ["version"].ToString ());
		alive.Add (enemy);
	}

	void OnEnemyKilledHandler (IEnemyCharacter enemy, Weapon weapon, Vector3 position)
	{
		alive.Remove (enemy as EnemyCharacter);
	}

	void OnMainCharKilledHandler (MainChar mainChar)
	{
		pausedSpawning = false;
		StopSpawning ();
	}

	/// <summary>
	/// After a revive the ordinary waves go on (a boss alone is sent by MainChar).
	/// </summary>
	void OnMainCharBornHandler (MainChar mainChar)
	{
		if (!pausedSpawning && levelData.Count > 0) {
			StartSpawning ();
		}
	}

	void OnGamePausedHandler ()
	{
		if (spawning != null) {
			StopSpawning ();
			pausedSpawning = true;
		}
	}

	void OnGameUnPausedHandler ()
	{
		if (pausedSpawning) {
			pausedSpawning = false;
			StartSpawning ();
		}
	}

	void OnShowMainMenuHandler ()
	{
		pausedSpawning = false;
		StopSpawning ();
	}
}

using System;
using System.Collections.Generic;
using BitStrap;

public delegate void EnemyManagerEvent (bool on);

public class EnemyManager : Singleton<EnemyManager>
{
	public static event EnemyManagerEvent Generated;
	public static event EnemyManagerEvent FinalWave;
	public static event EnemyManagerEvent BossGenerated;

	public EnemyStats Stats { get { throw new NotImplementedException (); } }
	public List<object> LevelData { get { throw new NotImplementedException (); } }
	public int TotalEnemy { get { throw new NotImplementedException (); } }
	public bool HasBoss { get { throw new NotImplementedException (); } }
	public bool AllSpawned { get { throw new NotImplementedException (); } }
	public void ParseData (int level) { throw new NotImplementedException (); }
	public void GenrateBossSequence () { throw new NotImplementedException (); }
	public int RemoveAllEnemy () { throw new NotImplementedException (); }
}

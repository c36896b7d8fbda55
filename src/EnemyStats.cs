using System;

public class EnemyStats
{
	public int Total { get { throw new NotImplementedException (); } }
}

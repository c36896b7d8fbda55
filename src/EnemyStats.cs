using System.Collections.Generic;

/// <summary>
/// How many enemies of each kind a level sends, and in all.
/// </summary>
public class EnemyStats
{
	readonly Dictionary<string, int> counts = new Dictionary<string, int> ();

	public int Total { get; private set; }

	public void Add (string enemyName)
	{
		int count;
		counts.TryGetValue (enemyName, out count);
		counts [enemyName] = count + 1;
		Total++;
	}

	public override string ToString ()
	{
		List<string> parts = new List<string> ();
		foreach (KeyValuePair<string, int> pair in counts) {
			parts.Add (pair.Key + "=" + pair.Value);
		}
		return "[EnemyStats: " + string.Join (", ", parts) + ", Total=" + Total + "]";
	}
}

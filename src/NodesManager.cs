using System.Collections.Generic;
/// <summary>
/// Nodes manager.
/// This manages all the operations on database table Nodes.
/// This also has the data of all the node representing th levels.
/// </summary>
public class NodesManager
{
	// Nodes instance.
	private static NodesManager instance = null;
	/// <summary>
	/// Lock object for the singleton getter, so concurrent first access creates a single instance.
	/// </summary>
	private static readonly object padlock = new object ();

	// All the nodes.
	List<Node> nodes;

	// database object.
	SqliteDatabase database;

	NodesManager ()
	{
	}

	public static NodesManager Instance {
		get {
			lock (padlock) {
				if (instance == null) {
					instance = new NodesManager ();
				}
				return instance;
			}
		}
	}

	/// <summary>
	/// Parses the data.
	/// Fetches and parses the node data for all the levels.
	/// </summary>
	public void ParseData ()
	{
		// The database is opened on the first parse and reused on later calls.
		if (this.database == null) {
			this.database = new SqliteDatabase (GameData.DATABASE_NAME);
		}

		// This reloads every row and replaces the list, so Node references taken before the call
		// go stale.
		string sqlQuery = "select * from Node";
		var result = database.ExecuteQuery (sqlQuery);
		this.nodes = new List<Node> ();
		foreach (DataRow row in result.Rows) {
			Node node = new Node (int.Parse (row ["id"].ToString ()),
				                  System.Convert.ToBoolean (row ["locked"].ToString ()),
				                  int.Parse (row ["playCount"].ToString ()),
				                  int.Parse (row ["starRating"].ToString ()),
				                  System.Convert.ToBoolean (row ["cleared"].ToString ()),
				                  int.Parse (row ["health_on_replay"].ToString ()),
				                  row ["title"].ToString (),
				                  row ["bonus"].ToString ());

			this.nodes.Add (node);
		}
	}

	/// <summary>
	/// Clears the node state in database. in other wrds UPDATES the node status in database.
	/// </summary>
	/// <param name="selectedLevel">Selected level.</param>
	/// <param name="score">Attempted score; the better of it and the stored stars is kept.</param>
	public void ClearNode (int selectedLevel, int score, bool levelCleared)
	{
		UpdateNode (selectedLevel, levelCleared, System.Math.Max (score, GetNodeById (selectedLevel).StarRating));
	}

	public void UpdateNode (int id, bool cleared, int stars = 0)
	{
		Node node = GetNodeById (id);

		// Throws if id is not loaded, since GetNodeById returns null.
		int playedCount = node.PlayedCount + 1;
		// The booleans are written as the text "True" or "False", which ParseData reads back with
		// Convert.ToBoolean. The values are concatenated into the query, so they must stay ints
		// and bools.
		string updateQuery = "UPDATE Node SET playCount=" + playedCount + ", cleared='" + cleared + "', starRating=" + stars + " where id = " + id;
		node = new Node (id, false, playedCount, stars, cleared, node.HealthOnReplay, node.LevelText, node.Bonus);
		// Indexing by id-1 assumes the ids start at 1, are contiguous and match the row order. The
		// replaced node is always stored unlocked.
		this.nodes [id - 1] = node;
        ConsoleApp.Log (updateQuery);
		database.ExecuteNonQuery (updateQuery);

		// Clearing a level unlocks only the next one, and only if it is still locked. Its play
		// count, stars and cleared state are reset in memory.
		if (cleared) {
			Node nextNode = GetNodeById (id + 1);
			if (cleared && nextNode != null && nextNode.Locked) {
				updateQuery = "UPDATE Node SET locked='" + !cleared + "' where id = " + (id + 1);
				node = new Node (id + 1, !cleared, 0, 0, false, nextNode.HealthOnReplay, nextNode.LevelText, nextNode.Bonus);
				this.nodes [id] = node;
				database.ExecuteNonQuery (updateQuery);
			}
		}
	}

	public Node GetNodeById (int id)
	{
		for (int i = 0; i < nodes.Count; i++) {
			if (nodes [i].Id == id) {
				return nodes [i];
			}
		}

		return null;
	}

	#region Getters/Setters
	public List<Node> Nodes {
		get {
			return this.nodes;
		}
	}
	#endregion
}

/// <summary>
/// A read-only record of one level's progress, built from a stored row. The constructor splits the
/// level text at underscores into Title and Description, and parses the bonus string into a
/// GameEndBonusData used for end-of-round rewards. Level is the id as text, and an update is made
/// by constructing a new Node.
/// </summary>
public class Node
{
	int id;

	int playedCount;

	int starRating;

	int healthOnReplay;

	bool locked;

	bool cleared;

	string title;

	string description;

	string bonus;

	string levelText;

	GameEndBonusData roundEndData;

	public Node (int id, bool locked, int playedCount, int starRating, bool cleared, int healthOnReplay, string p_title, string bonus)
	{
		this.id = id;
		this.locked = locked;
		this.playedCount = playedCount;
		this.starRating = starRating;
		this.cleared = cleared;
		this.healthOnReplay = healthOnReplay;
		this.bonus = bonus;
		this.levelText = p_title;

		// Example: "Forest_Easy path" gives the title Forest and the description Easy path, and
		// any further parts are dropped. Text with no underscore throws on splitText[1].
		var splitText = levelText.Split ('_');
		this.title = splitText [0];
		this.description = splitText [1];

		this.roundEndData = new GameEndBonusData (this.bonus);
	}

	#region Getters/Setters
	public int Id {
		get {
			return this.id;
		}
	}

	public string Level {
		get {
			return this.id.ToString ();
		}
	}

	public bool Locked {
		get {
			return this.locked;
		}
	}

	public int PlayedCount {
		get {
			return this.playedCount;
		}
	}

	public int StarRating {
		get {
			return this.starRating;
		}
	}

	public bool Cleared {
		get {
			return this.cleared;
		}
	}

	public int HealthOnReplay {
		get {
			return this.healthOnReplay;
		}
	}

	public string Bonus {
		get {
			return this.bonus;
		}
	}

	public GameEndBonusData RoundEndData {
		get {
			return this.roundEndData;
		}
	}

	public string LevelText {
		get {
			return this.levelText;
		}
	}

	public string Title {
		get {
			return this.title;
		}
	}

	public string Description {
		get {
			return this.description;
		}
	}
	#endregion

	#region Debug
	public override string ToString ()
	{
		return string.Format ("[Node: Id={0}, Level={1}, Locked={2}, PlayedCount={3}, StarRating={4}, Cleared={5}, HealthOnReplay={6}, Bonus={7}, RoundEndData={8}]", Id, Level, Locked, PlayedCount, StarRating, Cleared, HealthOnReplay, Bonus, RoundEndData);
	}
	#endregion
}

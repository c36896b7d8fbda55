// The game's own data classes on a fresh database made from the seed.
using System;
using System.IO;
using System.Reflection;
using Xunit;

[Collection("Game")]
public class DataTests : IDisposable
{
	/// <summary>
	/// Kept so Dispose can put the variable back for the tests that follow.
	/// </summary>
	readonly string previousPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
	/// <summary>
	/// xUnit makes a new instance for each test, so each test points GAME_DATA_PATH at its own temp
	/// folder and gets a fresh database.
	/// </summary>
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));

	public DataTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", previousPath);
		// Deletes the folder and everything the game wrote in it.
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}

	static object Read(string sql)
	{
		// Takes the column name from the query's second word, so sql must start with select and
		// the column; reads the first row only.
		return new SqliteDatabase(GameData.DATABASE_NAME).ExecuteQuery(sql).Rows[0][sql.Split(' ')[1]];
	}

	[Fact]
	public void GameDataReadsSettingsAndSavesSound()
	{
		GameData.Instance.Initialize();
		Assert.Equal(500, GameData.Instance.Coins);
		Assert.Equal(5, GameData.Instance.Potions);
		Assert.Equal(5, GameData.Instance.ReplayCoinsDivider);
		Assert.True(GameData.Instance.IsSoundOn);

		GameData.Instance.IsSoundOn = false;

		Assert.False(GameData.Instance.IsSoundOn);
		// The sound flag is stored as the text False in the music column.
		Assert.Equal("False", Read("select music from GameSettings"));
	}

	[Fact]
	public void UpdateNodeClearsLevelAndUnlocksNext()
	{
		NodesManager.Instance.ParseData();
		Assert.True(NodesManager.Instance.GetNodeById(2).Locked);

		NodesManager.Instance.UpdateNode(1, true, 3);

		// ParseData reads the nodes again, so the checks below see what UpdateNode saved.
		NodesManager.Instance.ParseData();
		Node first = NodesManager.Instance.GetNodeById(1);
		Assert.True(first.Cleared);
		Assert.Equal(3, first.StarRating);
		Assert.Equal(1, first.PlayedCount);
		Assert.False(NodesManager.Instance.GetNodeById(2).Locked);
		Assert.True(NodesManager.Instance.GetNodeById(3).Locked);
	}

	[Theory]
	[InlineData(80, 3, 40, 60)]
	[InlineData(75, 2, 20, 40)]
	[InlineData(30, 1, 5, 15)]
	public void EndBonusTakesFirstThresholdBelowHealth(int health, int stars, int min, int max)
	{
		NodesManager.Instance.ParseData();

		var bonus = NodesManager.Instance.GetNodeById(1).RoundEndData.GetBonusCoins(health);

		// bonus.y holds the stars and bonus.x the coins.
		Assert.Equal(stars, bonus.y);
		// InRange is inclusive, so max − 1 checks coins from min up to but not including max.
		Assert.InRange(bonus.x, min, max - 1);
	}

	[Theory]
	[InlineData(1, 2, 3)]
	[InlineData(3, 2, 1)]
	[InlineData(0, 2, 2)]
	public void BonusDaysCountsStreak(int daysAgo, int streak, int expected)
	{
		// A day-old last play extends the streak from 2 to 3, a three-day gap restarts it at 1 and
		// a play today leaves it at 2.
		string lastPlayed = DateTime.Now.AddDays(-daysAgo).ToString("yyyy-MM-dd");
		new SqliteDatabase(GameData.DATABASE_NAME).ExecuteNonQuery("UPDATE BonusData SET last_played = @p0, successive_played_days = @p1", lastPlayed, streak);
		// A fresh instance: the singleton initializes only once.
		typeof(BonusDaysData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

		BonusDaysData.Instance.Initialize();

		Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), Read("select last_played from BonusData"));
		// SQLite gives integers back as long, and a boxed int would not equal it.
		Assert.Equal((long)expected, Read("select successive_played_days from BonusData"));
	}
}

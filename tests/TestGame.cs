using System;
using System.IO;
using UnityEngine;
using UnityStandIn;
using Xunit;

[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection { }

/// <summary>
/// A fresh game for one test: a new database folder, a new scene, and the host's commands.
/// </summary>
public sealed class TestGame : IDisposable
{
	readonly string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	readonly TextWriter console = Console.Out;

	public TestGame(string sql = null)
	{
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
		if (sql != null)
		{
			Db.ExecuteNonQuery(sql);
		}
		Capture(() => { Engine.Reset(); Scene.Build(); Engine.Step(); });
	}

	/// <summary>A fresh game in a round of that level, started from the menu and the map.</summary>
	public static TestGame Round(string sql, int level = 1)
	{
		TestGame g = new TestGame(sql);
		g.Do("click Canvas/MainMenu/Start");
		g.Do("click World/Level" + level + "/Text");
		return g;
	}

	public SqliteDatabase Db { get { return new SqliteDatabase(GameData.DATABASE_NAME); } }

	/// <summary>Runs one host command and returns everything printed meanwhile.</summary>
	public string Do(string command)
	{
		return Capture(() => Commands.Execute(command, Console.Out));
	}

	public string Show(string path = null)
	{
		return Do(path == null ? "show" : "show " + path);
	}

	public T Get<T>(string path)
	{
		return Scene.Find(path).GetComponent<T>();
	}

	/// <summary>The first column of the first row of a query, as text (null for SQL NULL).</summary>
	public string Value(string sql)
	{
		foreach (object value in Db.ExecuteQuery(sql).Rows[0].Values)
		{
			return value == null ? null : value.ToString();
		}
		return null;
	}

	string Capture(Action action)
	{
		StringWriter writer = new StringWriter();
		Console.SetOut(writer);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return writer.ToString();
	}

	public void Dispose()
	{
		Capture(Engine.Reset);
		try { Directory.Delete(folder, true); } catch (IOException) { }
	}
}

// Replacement for the SQLiteUnityKit-style SqliteDatabase, DataTable and DataRow, on Microsoft.Data.Sqlite.
// The file is Application.persistentDataPath/dbName, resolved on every call; a missing file is
// created by running StreamingAssets/seed.sql. Parameters are named @p0, @p1, ... in order.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

public class SqliteDatabase
{
	readonly string dbName;

	public SqliteDatabase(string dbName)
	{
		this.dbName = dbName;
	}

	public DataTable ExecuteQuery(string query, params object[] parameters)
	{
		DataTable table = new DataTable();
		using (SqliteConnection connection = Open())
		using (SqliteCommand command = Command(connection, query, parameters))
		using (SqliteDataReader reader = command.ExecuteReader())
		{
			while (reader.Read())
			{
				DataRow row = new DataRow();
				for (int i = 0; i < reader.FieldCount; i++)
				{
					// INTEGER -> long, REAL -> double, TEXT -> string, NULL -> null.
					row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
				}
				table.Rows.Add(row);
			}
		}
		return table;
	}

	public void ExecuteNonQuery(string query, params object[] parameters)
	{
		using (SqliteConnection connection = Open())
		using (SqliteCommand command = Command(connection, query, parameters))
		{
			command.ExecuteNonQuery();
		}
	}

	SqliteConnection Open()
	{
		string path = Path.Combine(UnityEngine.Application.persistentDataPath, dbName);
		if (!File.Exists(path))
		{
			// Built under a temporary name, then moved, so a failed seed leaves no half-made file.
			string temp = path + ".seeding";
			File.Delete(temp);
			using (SqliteConnection seed = Connect(temp))
			using (SqliteCommand command = seed.CreateCommand())
			{
				command.CommandText = File.ReadAllText(Path.Combine(UnityEngine.Application.streamingAssetsPath, "seed.sql"));
				command.ExecuteNonQuery();
			}
			File.Move(temp, path);
		}
		return Connect(path);
	}

	static SqliteConnection Connect(string path)
	{
		SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
		connection.Open();
		return connection;
	}

	static SqliteCommand Command(SqliteConnection connection, string query, object[] parameters)
	{
		SqliteCommand command = connection.CreateCommand();
		command.CommandText = query;
		// A literal null argument arrives as a null array: it is the one parameter @p0 = NULL.
		if (parameters == null) parameters = new object[] { null };
		for (int i = 0; i < parameters.Length; i++)
		{
			object value = parameters[i];
			// Booleans are stored as the text True/False, the way the scripts' own SQL writes them.
			if (value is bool) value = value.ToString();
			command.Parameters.AddWithValue("@p" + i, value ?? DBNull.Value);
		}
		return command;
	}
}

public class DataTable
{
	public List<DataRow> Rows { get; set; } = new List<DataRow>();
}

public class DataRow : Dictionary<string, object>
{
	// null for SQL NULL and for a column the row does not have.
	public new object this[string column]
	{
		get { object value; return TryGetValue(column, out value) ? value : null; }
		set { base[column] = value; }
	}
}

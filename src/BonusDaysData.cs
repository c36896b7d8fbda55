/*
 * Tracks a daily-play streak stored in the BonusData table of the shared SQLite database. Instance
 * hands out one lazily created object under a lock. Initialize reads the table once and handles
 * each row in one of two ways. If last_played is null, it stamps today's date. Otherwise it
 * restores the stored date and streak and runs IsEligible. IsEligible compares that date with
 * today in whole days: a one-day gap extends the streak and raises BonusDay, a longer gap resets
 * it to 1, and either case has UpdateDates write today and the streak back.
 */
using System;
using System.Data;
using System.Collections.Generic;

public delegate void BonusDaysDataEvent(int consecutiveDays);
public class BonusDaysData
{
		private static BonusDaysData instance = null;
		private static readonly object padlock = new object();

		public const string tableName = "BonusData";
		SqliteDatabase database;
		string lastPlayedDate;

		int successivePlayedDays;


		bool _initialized;

		BonusDaysData()
		{
		}

		public static event BonusDaysDataEvent BonusDay;


		public static BonusDaysData Instance
		{
			get
			{
				lock (padlock)
				{
					if (instance == null)
					{

						instance = new BonusDaysData();
					}
					return instance;
				}
			}
		}

		public void Initialize()
		{
			ConsoleApp.Log(DateTime.Now.ToString("yyyy-MM-dd"));
			if (!_initialized)
			{
				database = new SqliteDatabase(GameData.DATABASE_NAME);
				string sql = "select * from " + tableName;

				DataTable table = database.ExecuteQuery(sql);

				List<DataRow> rows = table.Rows;
				foreach (DataRow row in rows)
				{
					object lastPlayed = row["last_played"];
					if (lastPlayed == null)
					{
						lastPlayedDate = DateTime.Now.ToString("yyyy-MM-dd");
						UpdateDates();

					}
					else
					{
						lastPlayedDate = row["last_played"].ToString();
						successivePlayedDays = Convert.ToInt32(row["successive_played_days"].ToString());
						IsEligible();


					}
				}
			}
			// The flag is set even when the query returns no rows, so a later call never reads the
			// table again.
			_initialized = true;
		}

		private void UpdateDates(){
			if (database != null)
			{
				lastPlayedDate = DateTime.Now.ToString("yyyy-MM-dd");
				// The UPDATE has no WHERE clause, so every row of BonusData receives the same date
				// and streak.
				string sqlUpdate = "UPDATE BonusData SET last_played = '" + lastPlayedDate + "', successive_played_days = " + successivePlayedDays;
				database.ExecuteNonQuery (sqlUpdate);
			}
		}

		public bool IsEligible()
		{
			bool isEligible = false;
			DateTime date1 = Convert.ToDateTime(lastPlayedDate);

			string today = DateTime.Now.ToString ("yyyy-MM-dd");
			DateTime date2 = Convert.ToDateTime(today);
			// Both values are midnight dates parsed from yyyy-MM-dd text, so Days counts calendar
			// days. A last play two days ago gives 2 and resets the streak to 1. A second play on
			// the same day gives 0 and changes nothing.
			TimeSpan difference = date2.Subtract(date1);

			if (difference.Days==1)
			{
				successivePlayedDays++;
				if(BonusDay !=null){
					BonusDay(successivePlayedDays);
				}
				isEligible = true;
				UpdateDates ();

			}else if(difference.Days >1){
				successivePlayedDays = 1;
				isEligible = true;
				UpdateDates ();

			}

			ConsoleApp.Log ("is eligible for bonus: " + isEligible + ", difference.Days " + difference.Days+", mins " + difference.Minutes +", successive dates: "+successivePlayedDays);
			return isEligible;
		}

}

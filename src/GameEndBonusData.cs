/*
 * Parses a JSON bonus table and turns a health value into a coin count (x) and a star count (y).
 * Entries under "data" are keyed by health thresholds. GetBonusCoins walks them in order, starting
 * at 3 stars and losing one star per entry it passes, and stops at the first threshold that the
 * health exceeds.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using MiniJSON;

public class GameEndBonusData
{
	Dictionary<string, object> data;

	Vector2 bonus;

	public GameEndBonusData (string dataStr)
	{
		if (!string.IsNullOrEmpty (dataStr)) {
            data = (Dictionary<string, object>)Json.Deserialize (dataStr);

			bonus = Vector2.zero;
		}
	}

	public Vector2 GetBonusCoins (double healthParam)
	{
		
		int health = Convert.ToInt32 (healthParam);
		bonus = Vector2.zero;
		if (data != null) {
            if (data.ContainsKey("data") && data ["data"] != null) {
                Dictionary<string, object> keyValues = (Dictionary<string, object>)data["data"] ;
				int stars = 3;
				foreach (KeyValuePair<string, object> table in keyValues) {

					// Example: keys "80" then "50" with health 60: "80" fails, so stars drops to
					// 2; "50" matches, giving y = 2.
					if (health > int.Parse (table.Key)) {
						Dictionary<string, object> values = (Dictionary<string, object>)table.Value;
						int min = 0;
						int max = 0;
                        if (values.ContainsKey("min") && values.ContainsKey("max")) {
                            min = Convert.ToInt32 (values ["min"]);
                            max = Convert.ToInt32 (values ["max"]);
							// The int overload excludes max, so min 5 and max 10 yields 5 to 9.
							int count = UnityEngine.Random.Range (min, max);
							bonus.x = count;
							bonus.y = stars;
						}
						
						break;
					}

					stars--;
				}
			}
			
		}
		
		// When nothing matches, zero is returned.
		return bonus;
	}
}

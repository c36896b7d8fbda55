using UnityEngine;

/// <summary>
/// The pouch EnemyManager sends once a round; tapping it pays its coins.
/// </summary>
public class CoinPouchHandler : MonoBehaviour
{
	public static event CoinEvent CoinChanged;

	[SerializeField]
	int coins = 25;

	public void Reveal ()
	{
		if (CoinChanged != null) {
			CoinChanged (coins);
		}
		Destroy (gameObject);
	}
}

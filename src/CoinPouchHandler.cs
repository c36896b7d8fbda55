using System;
using UnityEngine;

public class CoinPouchHandler : MonoBehaviour
{
	public static event CoinEvent CoinChanged;
	public void Reveal () { throw new NotImplementedException (); }
}

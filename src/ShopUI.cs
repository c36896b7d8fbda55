using System;
using UnityEngine;

public class ShopUI : MonoBehaviour
{
	public void ShowPurchaseTab () { throw new NotImplementedException (); }
}

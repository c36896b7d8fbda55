using System;
using UnityEngine;

public class CallBackScript : MonoBehaviour
{
	public void Tween (string message) { throw new NotImplementedException (); }
}

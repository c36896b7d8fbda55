using System;
using UnityEngine;

public class NPCHudUI : MonoBehaviour
{
	public float CurrentMilkPorgress { get { throw new NotImplementedException (); } }
	public void Show () { throw new NotImplementedException (); }
	public void Hide () { throw new NotImplementedException (); }
	public void Fill (int elixierPoints) { throw new NotImplementedException (); }
}

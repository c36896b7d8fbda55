using System;
using UnityEngine;

public class QuiverManager : MonoBehaviour
{
	public int MaxQuiver { get { throw new NotImplementedException (); } }
	public int QuiverCounter { get { throw new NotImplementedException (); } }
	public void InitializeData () { throw new NotImplementedException (); }
	public void OnWeaponThrow () { throw new NotImplementedException (); }
	public void QuiverFiller () { throw new NotImplementedException (); }
	public void UpdateQuivers () { throw new NotImplementedException (); }
}

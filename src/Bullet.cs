using System;
using UnityEngine;

public class Bullet : MonoBehaviour
{
	public Weapon Weapon { get { throw new NotImplementedException (); } }
	public void Initialize (string weaponName) { throw new NotImplementedException (); }
	public void Throw (Vector2 force, float angle, float targetX) { throw new NotImplementedException (); }
}

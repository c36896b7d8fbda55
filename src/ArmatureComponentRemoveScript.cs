using System;
using UnityEngine;

public class ArmatureComponentRemoveScript : MonoBehaviour
{
	public void Initialize (string animationName) { throw new NotImplementedException (); }
}

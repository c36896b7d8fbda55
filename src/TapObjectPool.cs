using System;
using UnityEngine;

public class TapObjectPool : MonoBehaviour
{
	public GameObject multikillObject;
	public static TapObjectPool Instance { get { throw new NotImplementedException (); } }
}

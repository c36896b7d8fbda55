using System;
using UnityEngine;

public class MessagePool : MonoBehaviour
{
	public static MessagePool Instance { get { throw new NotImplementedException (); } }
	public CallBackScript GetPooledObject () { throw new NotImplementedException (); }
}

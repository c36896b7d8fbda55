using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of the floating "+N" texts (CallBackScript), kept as children of this object.
/// </summary>
public class MessagePool : MonoBehaviour
{
	public static MessagePool Instance { get; private set; }

	[SerializeField]
	CallBackScript messagePrefab;

	List<CallBackScript> pool = new List<CallBackScript> ();

	void Awake ()
	{
		Instance = this;
	}

	/// <summary>A text that is not showing, or a new one.</summary>
	public CallBackScript GetPooledObject ()
	{
		CallBackScript message = pool.Find (m => !m.gameObject.activeSelf);
		if (message == null) {
			message = Instantiate (messagePrefab, transform);
			message.gameObject.SetActive (false);
			pool.Add (message);
		}
		return message;
	}
}

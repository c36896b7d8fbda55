using System.Collections;
using UnityEngine;

public delegate void PenguinEvent (bool freezed);

/// <summary>
/// A thrown Penguin: it freezes the enemies (PenguinFrozen(true)) for freezeTime seconds, then
/// thaws them (PenguinFrozen(false)) and is gone.
/// </summary>
public class Penguin : MonoBehaviour
{
	public static event PenguinEvent PenguinFrozen;

	[SerializeField]
	float freezeTime = 5f;

	bool freezing;

	IEnumerator Start ()
	{
		freezing = true;
		if (PenguinFrozen != null) {
			PenguinFrozen (true);
		}
		yield return new WaitForSeconds (freezeTime);
		Destroy (gameObject);
	}

	/// <summary>Also thaws when the round's clean-up removes the penguin early.</summary>
	void OnDestroy ()
	{
		if (freezing && PenguinFrozen != null) {
			PenguinFrozen (false);
		}
	}
}

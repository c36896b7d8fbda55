using UnityEngine;

/// <summary>
/// Holds the multikill animation prefab that MainChar instantiates.
/// </summary>
public class TapObjectPool : MonoBehaviour
{
	public static TapObjectPool Instance { get; private set; }

	public GameObject multikillObject;

	void Awake ()
	{
		Instance = this;
	}
}

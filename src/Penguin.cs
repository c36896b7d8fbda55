using UnityEngine;

public delegate void PenguinEvent (bool freezed);

public class Penguin : MonoBehaviour
{
	public static event PenguinEvent PenguinFreezed;
}

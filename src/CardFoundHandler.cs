using UnityEngine;

public delegate void CardFoundEvent (bool paused);

public class CardFoundHandler : MonoBehaviour
{
	public static event CardFoundEvent GAME_PAUSED;
}

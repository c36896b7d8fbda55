using System.Collections.Generic;
using UnityEngine;

public delegate void KamikazeBeeEvent (List<GameObject> enemies);

public class KamikazeBee : MonoBehaviour
{
	public static event KamikazeBeeEvent BlastEvent;
}

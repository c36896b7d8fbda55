using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public delegate void KamikazeBeeEvent (List<GameObject> enemies);

/// <summary>
/// A thrown Kamikaze Bee or Molotov: it drops onto the point it was thrown at, hurts the enemies in
/// range with its weapon's damage, raises BlastEvent with them and is gone.
/// </summary>
public class KamikazeBee : MonoBehaviour
{
	public static event KamikazeBeeEvent BlastEvent;

	[SerializeField]
	float radius = 2f;

	[SerializeField]
	float dropTime = 0.5f;

	Weapon weapon;
	int signature;

	/// <summary>Starts the drop from above onto the current position; one throw is one multikill signature.</summary>
	public void Initialize (Weapon weapon)
	{
		this.weapon = weapon;
		signature = ++MainChar.signature;
		Vector3 target = transform.position;
		transform.position = target + new Vector3 (0, 4, 0);
		transform.DOMove (target, dropTime).SetEase (Ease.InCubic).OnComplete (Blast);
	}

	void Blast ()
	{
		weapon.signature = signature;
		List<GameObject> enemies = new List<GameObject> ();
		foreach (Collider2D col in Physics2D.OverlapCircleAll (transform.position, radius)) {
			IEnemyCharacter enemy = col.GetComponent<IEnemyCharacter> ();
			if (enemy != null && !enemies.Contains (col.gameObject)) {
				enemies.Add (col.gameObject);
				enemy.TakeDamage (weapon.Damage, weapon);
			}
		}
		if (BlastEvent != null) {
			BlastEvent (enemies);
		}
		Destroy (gameObject);
	}
}

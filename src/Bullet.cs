using UnityEngine;
using DG.Tweening;

/// <summary>
/// One bullet or pellet. It flies from the hand along its angle to the tapped x, hurts the enemies
/// that the tap marked (EnableForHit) within a unit of where it lands, and is destroyed.
/// </summary>
public class Bullet : MonoBehaviour
{
	[SerializeField]
	float speed = 25f;

	[SerializeField]
	float hitRadius = 1f;

	public Weapon Weapon { get; private set; }

	int signature;

	/// <summary>Takes the weapon and the signature of the current shot.</summary>
	public void Initialize (string weaponName)
	{
		Weapon = WeaponsManager.Instance.GetWeaponByName (weaponName);
		signature = MainChar.signature;
	}

	public void Throw (Vector2 force, float angle, float targetX)
	{
		Vector3 start = transform.position;
		Vector3 direction = new Vector3 (Mathf.Cos (angle * Mathf.Deg2Rad), Mathf.Sin (angle * Mathf.Deg2Rad), 0);
		// Straight up never reaches another x: such a shot lands as far away as the tap.
		float distance = direction.x > 0.01f ? (targetX - start.x) / direction.x : force.magnitude;
		Vector3 landing = start + direction * distance;
		transform.DOMove (landing, distance / speed).SetEase (Ease.Linear).OnComplete (Land);
	}

	void Land ()
	{
		Weapon.signature = signature;
		foreach (Collider2D col in Physics2D.OverlapCircleAll (transform.position, hitRadius)) {
			EnemyCharacter enemy = col.GetComponent<EnemyCharacter> ();
			if (enemy != null && enemy.HitEnabled) {
				enemy.TakeDamage (Weapon.Damage, Weapon);
			}
		}
		Destroy (gameObject);
	}
}

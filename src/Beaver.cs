/*
 * An NPC that reacts only to ground enemies. When a non-flying enemy enters its trigger, the
 * Beaver adds it to the shared enemy list, stops moving, starts its attack state and plays the
 * attack sound if one is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Beaver : NPCCharacter
{
	public Beaver ()
	{
	}

	// When entering the trigger
	protected override void OnTriggerEnter2D (Collider2D other)
	{
		if (other.tag.Equals ("enemy")) {
			IEnemyCharacter enemy = other.GetComponent<IEnemyCharacter> ();
			if (enemy != null && !enemy.CanFly) {
				if (enemyColliders == null) {
					enemyColliders = new List<IEnemyCharacter> ();
				}
				enemyColliders.Add (other.GetComponent<IEnemyCharacter> ());
				canMove = false;
				PlayState (attack);
				if (attackSound != null) {
					SFXManager.Instance.PlaySound (attackSound, false);
				}
			}
		}
	}
}

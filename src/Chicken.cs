/*
 * An NPC that alternates between two punch animations while enemies are in range. An enemy
 * entering its trigger starts a punch. Each time a punch loop completes, publishEvent either hits
 * and throws the next punch, or returns to walking when no enemies are listed. The lastPunch field
 * carries the alternation across both paths, and the chicken can only start moving once its appear
 * loop completes.
 */
using System.Collections.Generic;
using DragonBones;
using UnityEngine;

public class Chicken : NPCCharacter
{
	[SerializeField]
	protected
	string
		lastPunch;
	
	[SerializeField]
	protected
	string
		UpperPunch = "Upperpunch";

	public Chicken ()
	{
	}

	protected override void AnimationEventHandler (string type, EventObject eventObject)
	{

		switch (type) {
				
		case "start":
			break;
		case EventObject.LOOP_COMPLETE:
			// Start animation
			if (eventObject.animationState.name == appear) {
				canMove = true;
				// Play walk
				PlayState (walk);
			} else if (eventObject.animationState.name == attack || eventObject.animationState.name == UpperPunch) {
				publishEvent (this);
			} else if (eventObject.animationState.name == death) {
				RemoveObject ();
			}
			
			break;
		}
	}

	// When entering the trigger
	protected override void OnTriggerEnter2D (Collider2D other)
	{

		// Dead chickens and the collider named FlyCharBullet start no punch, and flying enemies
		// are not filtered out here by CanFly.
		if (other.tag.Equals ("enemy") && (health > 0) && !other.name.Equals ("FlyCharBullet")) {
			if (enemyColliders == null) {
				enemyColliders = new List<IEnemyCharacter> ();
			}
			enemyColliders.Add (other.GetComponent<IEnemyCharacter> ());
			canMove = false;
			// look if already punching base on that select
			if (lastPunch == attack) {
				lastPunch = UpperPunch;
				
				animator.Play (UpperPunch, 1);
				if (attackSound != null) {
					SFXManager.Instance.PlaySound (attackSound, false);
				}
			} else {
				// Reached when lastPunch is still unset or was UpperPunch, so the sequence runs
				// attack, UpperPunch, attack and so on.
				lastPunch = attack;
				animator.Play (attack, 1);
				if (attackSound != null) {
					SFXManager.Instance.PlaySound (attackSound, false);
				}
			}
		}
	}

	protected override void publishEvent (INPCCharacter npcChar)
	{
		if (health > 0) {
			// With no enemies listed, the chicken walks again instead of punching.
			if (enemyColliders == null || enemyColliders.Count == 0) {
				canMove = true;
				animator.Play (walk, -1);
			} else {
				// The completed punch is dispatched to the enemy before the next punch begins, so
				// each finished loop delivers one hit.
				DispatchToEnemy (npcChar);
				canMove = false;
				
				// look if already punching base on that select
				if (lastPunch == attack) {
					lastPunch = UpperPunch;
					
					animator.Play (UpperPunch, 1);
				} else {
					lastPunch = attack;
					animator.Play (attack, 1);
				}
				if (attackSound != null) {
					SFXManager.Instance.PlaySound (attackSound, false);
				}
			}
		}
	}
}

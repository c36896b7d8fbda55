using System;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;

public class NPCCharacter : MonoBehaviour, INPCCharacter
{
	protected DragonBones.Animation animator;
	protected string appear;
	protected string walk;
	protected string attack;
	protected string death;
	protected AudioClip attackSound;
	protected bool canMove;
	protected double health;
	protected List<IEnemyCharacter> enemyColliders;

	public int Id { get { throw new NotImplementedException (); } }
	public int Cost { get { throw new NotImplementedException (); } }
	public int BuyCost { get { throw new NotImplementedException (); } }
	public int Level { get { throw new NotImplementedException (); } set { throw new NotImplementedException (); } }
	public string SubTitle { get { throw new NotImplementedException (); } }
	public string Description { get { throw new NotImplementedException (); } }
	public void TakeDamage (double damage) { throw new NotImplementedException (); }

	protected virtual void AnimationEventHandler (string type, EventObject eventObject) { throw new NotImplementedException (); }
	protected virtual void OnTriggerEnter2D (Collider2D other) { throw new NotImplementedException (); }
	protected virtual void publishEvent (INPCCharacter npcChar) { throw new NotImplementedException (); }
	protected void DisptachToEnemy (INPCCharacter npcChar) { throw new NotImplementedException (); }
	protected void PlayState (string state) { throw new NotImplementedException (); }
	protected void RemoveObject () { throw new NotImplementedException (); }
}

using System;
using UnityEngine;
using DragonBones;

public delegate void EnemyCharacterEvent (IEnemyCharacter enemy);
public delegate void EnemyKilledEvent (IEnemyCharacter enemy, Weapon weapon, Vector3 position);

public class EnemyCharacter : MonoBehaviour, IEnemyCharacter
{
	public static event EnemyCharacterEvent EnemyAttack;
	public static event EnemyCharacterEvent EnemyTutorial;
	public static event EnemyKilledEvent Enemykilled;

	protected DragonBones.Animation animator;
	protected AudioClip attackSound;
	protected AudioClip walkSound;
	protected string attackState;
	protected string walkState;
	protected string deathState;
	protected bool canMove;
	protected bool collidingWithMainChar;
	protected double health;
	protected double speed;

	public bool CanFly { get { throw new NotImplementedException (); } }
	public int Coins { get { throw new NotImplementedException (); } }
	public double Damage { get { throw new NotImplementedException (); } }
	public void EnableForHit () { throw new NotImplementedException (); }
	public void ShowEffect (bool show) { throw new NotImplementedException (); }
	public bool HitEnabled { get { throw new NotImplementedException (); } }
	public void TakeDamage (double damage, Weapon weapon) { throw new NotImplementedException (); }

	public virtual void Initialize (int id, string name, double health, bool canFly, double speed, double interval, double damage, double stopAt, bool canShoot, int coins, int elixierPoints) { throw new NotImplementedException (); }
	public virtual void Create (int DeadWeaponGiveAwayName = 0, int DeadWeaponGivAwayCount = 0, float moreHealth = 0, string version = "", bool positionOverride = false) { throw new NotImplementedException (); }
	protected virtual void AnimationEventHandler (string type, EventObject eventObject) { throw new NotImplementedException (); }
	protected virtual void Attack () { throw new NotImplementedException (); }
	protected virtual void ChangeHealth () { throw new NotImplementedException (); }
	protected void publishEvent (IEnemyCharacter enemyChar) { throw new NotImplementedException (); }
	protected void RemoveGameObject () { throw new NotImplementedException (); }
}

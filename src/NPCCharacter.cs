using System.Collections.Generic;
using UnityEngine;
using DragonBones;

/// <summary>
/// An ally: it appears beside the player, walks right, and on touching an enemy stops and attacks
/// it; each finished attack loop damages the enemies it touches. The prefab held by NPCManager
/// carries the Npc table's data, which its spawned copies keep.
/// </summary>
public class NPCCharacter : MonoBehaviour, INPCCharacter
{
	[SerializeField]
	protected string appear = "Appear";
	[SerializeField]
	protected string walk = "Walk";
	[SerializeField]
	protected string attack = "Attack";
	[SerializeField]
	protected string death = "Death";
	[SerializeField]
	protected AudioClip attackSound;
	[SerializeField]
	protected float speed = 1.5f;
	// The right edge of the field; allies do not walk past it.
	[SerializeField]
	protected float maxX = 8f;

	// Npc table data, set on the prefab by NPCManager.ParseData.
	[SerializeField]
	int id;
	[SerializeField]
	int level;
	[SerializeField]
	int cost;
	[SerializeField]
	int buyCost;
	[SerializeField]
	bool unlocked;
	[SerializeField]
	string subTitle;
	[SerializeField]
	string description;
	[SerializeField]
	protected double health;
	[SerializeField]
	protected double damage;

	protected DragonBones.Animation animator;
	protected bool canMove;
	protected List<IEnemyCharacter> enemyColliders;
	UnityArmatureComponent _armatureComponent;
	bool paused;

	public void Initialize (int id, string subTitle, string description, bool unlocked, int level, int cost, int buyCost, double health, double damage)
	{
		this.id = id;
		this.subTitle = subTitle;
		this.description = description;
		this.unlocked = unlocked;
		this.level = level;
		this.cost = cost;
		this.buyCost = buyCost;
		this.health = health;
		this.damage = damage;
	}

	public int Id { get { return id; } }

	/// <summary>Elixir needed to summon it.</summary>
	public int Cost { get { return cost; } }

	/// <summary>Coins to unlock it; once unlocked, coins for the next level step (grows with the level).</summary>
	public int BuyCost { get { return unlocked ? buyCost * (level + 1) : buyCost; } }

	public bool Unlocked { get { return unlocked; } set { unlocked = value; } }

	public string SubTitle { get { return subTitle; } }

	public string Description { get { return description; } }

	public int Level {
		get { return level; }
		set {
			level = value;
			new SqliteDatabase (GameData.DATABASE_NAME).ExecuteNonQuery ("UPDATE Npc SET level = @p0 WHERE id = @p1", level, id);
		}
	}

	void Awake ()
	{
		enemyColliders = new List<IEnemyCharacter> ();
		_armatureComponent = GetComponent<UnityArmatureComponent> ();
		animator = _armatureComponent.armature.animation;
		_armatureComponent.AddEventListener (EventObject.LOOP_COMPLETE, AnimationEventHandler);
		EnemyCharacter.Enemykilled += OnEnemyKilledHandler;
		HudUI.GAME_PAUSED += OnGamePausedHandler;
		PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
		CardFoundHandler.GAME_PAUSED += OnCardFoundHandler;
	}

	void Start ()
	{
		canMove = false;
		PlayState (appear);
	}

	void Update ()
	{
		if (canMove && !paused && transform.position.x < maxX) {
			transform.position += new Vector3 (speed * Time.deltaTime, 0f, 0f);
		}
	}

	/// <summary>Enemies that fight the ally call this; at 0 it dies and is removed after the death loop.</summary>
	public void TakeDamage (double damage)
	{
		if (health <= 0) {
			return;
		}
		health -= damage;
		if (health <= 0) {
			canMove = false;
			enemyColliders.Clear ();
			// A dead ally is no longer a target.
			GetComponent<Collider2D> ().enabled = false;
			PlayState (death);
		}
	}

	protected virtual void AnimationEventHandler (string type, EventObject eventObject)
	{
		if (type == EventObject.LOOP_COMPLETE) {
			if (eventObject.animationState.name == appear) {
				canMove = true;
				PlayState (walk);
			} else if (eventObject.animationState.name == attack) {
				publishEvent (this);
			} else if (eventObject.animationState.name == death) {
				RemoveObject ();
			}
		}
	}

	protected virtual void OnTriggerEnter2D (Collider2D other)
	{
		if (other.tag.Equals ("enemy") && health > 0) {
			enemyColliders.Add (other.GetComponent<IEnemyCharacter> ());
			canMove = false;
			PlayState (attack);
			if (attackSound != null) {
				SFXManager.Instance.PlaySound (attackSound, false);
			}
		}
	}

	// An enemy that moves away (a flyer passing) is no longer fought.
	void OnTriggerExit2D (Collider2D other)
	{
		IEnemyCharacter enemy = other.GetComponent<IEnemyCharacter> ();
		enemyColliders.RemoveAll (e => e == enemy);
	}

	/// <summary>
	/// Each finished attack loop: damages the enemies it touches, or walks on when there are none.
	/// </summary>
	protected virtual void publishEvent (INPCCharacter npcChar)
	{
		if (health > 0) {
			if (enemyColliders == null || enemyColliders.Count == 0) {
				canMove = true;
				PlayState (walk);
			} else {
				DispatchToEnemy (npcChar);
			}
		}
	}

	protected void DispatchToEnemy (INPCCharacter npcChar)
	{
		// A copy: a kill removes the enemy from the list while it is being walked.
		foreach (IEnemyCharacter enemy in enemyColliders.ToArray ()) {
			if ((enemy as UnityEngine.Object) != null) {
				enemy.TakeDamage (damage, null);
			}
		}
		enemyColliders.RemoveAll (e => (e as UnityEngine.Object) == null);
	}

	protected void PlayState (string state)
	{
		animator.Play (state, -1);
	}

	protected void RemoveObject ()
	{
		Destroy (gameObject);
	}

	void OnEnemyKilledHandler (IEnemyCharacter enemy, Weapon weapon, Vector3 position)
	{
		enemyColliders.RemoveAll (e => e == enemy);
	}

	void OnGamePausedHandler ()
	{
		paused = true;
		animator.timeScale = 0f;
	}

	void OnGameUnPausedHandler ()
	{
		paused = false;
		animator.timeScale = 1f;
	}

	// The card-found animation stops the fight while it plays.
	void OnCardFoundHandler (bool cardPaused)
	{
		paused = cardPaused;
		animator.timeScale = cardPaused ? 0f : 1f;
	}

	void OnDestroy ()
	{
		EnemyCharacter.Enemykilled -= OnEnemyKilledHandler;
		HudUI.GAME_PAUSED -= OnGamePausedHandler;
		PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
		CardFoundHandler.GAME_PAUSED -= OnCardFoundHandler;
		if (_armatureComponent != null) {
			_armatureComponent.RemoveEventListener (EventObject.LOOP_COMPLETE, AnimationEventHandler);
		}
	}
}

using System;
using UnityEngine;
using DragonBones;

public delegate void EnemyCharacterEvent (IEnemyCharacter enemy);
public delegate void EnemyKilledEvent (IEnemyCharacter enemy, Weapon weapon, Vector3 position);

/// <summary>
/// Base of every enemy. It walks in from the right to its stop x and attacks the player there; a
/// ground enemy that touches an ally on the way stops and fights it. Bullets, blasts and allies
/// hurt it; at 0 health it pays out (Enemykilled, elixir, drop) and removes itself after its death.
/// </summary>
public class EnemyCharacter : MonoBehaviour, IEnemyCharacter
{
	public static event EnemyCharacterEvent EnemyAttack;
	public static event EnemyCharacterEvent EnemyTutorial;
	public static event EnemyKilledEvent Enemykilled;

	// The enemy that shows tutorial hint 1 while that step is unfinished.
	static EnemyCharacter tutorialEnemy;

	[SerializeField]
	protected UnityArmatureComponent _armatureComponent;
	protected DragonBones.Animation animator;
	[SerializeField]
	protected AudioClip attackSound;
	[SerializeField]
	protected AudioClip walkSound;
	[SerializeField]
	protected string attackState = "Attack";
	[SerializeField]
	protected string walkState = "Walk";
	[SerializeField]
	protected string deathState = "Death";
	[SerializeField]
	GameObject blastEffect;
	[SerializeField]
	float spawnX = 9f;
	[SerializeField]
	float flyHeight = 1.5f;
	[SerializeField]
	float tutorialStopAt = 4f;
	// Length of one attack loop at timeScale 1; the animation is sped up so one attack lands each interval.
	[SerializeField]
	float attackLoopLength = 0.5f;

	protected bool canMove;
	protected bool collidingWithMainChar;
	protected double health;
	protected double speed;

	bool canFly;
	double interval;
	double damage;
	double stopAt;
	int coins;
	int elixierPoints;
	int dropId;
	int dropCount;
	bool hitEnabled;
	bool paused;
	bool frozen;
	bool waitingForTutorial;
	float animationSpeed = 1f;
	NPCCharacter ally;
	bool fighting;
	string moveState;

	public bool CanFly { get { return canFly; } }
	public int Coins { get { return coins; } }
	public double Damage { get { return damage; } }
	public bool HitEnabled { get { return hitEnabled; } }

	/// <summary>
	/// Marks the enemy as the target of the bullets being fired.
	/// </summary>
	public void EnableForHit ()
	{
		hitEnabled = true;
	}

	public void ShowEffect (bool show)
	{
		if (blastEffect != null) {
			blastEffect.SetActive (show);
		}
	}

	void Awake ()
	{
		if (_armatureComponent == null) {
			_armatureComponent = GetComponent<UnityArmatureComponent> ();
		}
		animator = _armatureComponent.armature.animation;
		_armatureComponent.AddEventListener (EventObject.LOOP_COMPLETE, AnimationEventHandler);
		HudUI.GAME_PAUSED += OnGamePausedHandler;
		PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
		CardFoundHandler.GAME_PAUSED += OnCardFoundHandler;
		Penguin.PenguinFrozen += OnPenguinFrozenHandler;
	}

	void OnDestroy ()
	{
		HudUI.GAME_PAUSED -= OnGamePausedHandler;
		PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
		CardFoundHandler.GAME_PAUSED -= OnCardFoundHandler;
		Penguin.PenguinFrozen -= OnPenguinFrozenHandler;
	}

	/// <summary>
	/// Keeps the stats of the enemy's row that it plays by (id, name and canShoot are not used).
	/// </summary>
	public virtual void Initialize (int id, string name, double health, bool canFly, double speed, double interval, double damage, double stopAt, bool canShoot, int coins, int elixierPoints)
	{
		this.health = health;
		this.canFly = canFly;
		this.speed = speed;
		this.interval = interval;
		this.damage = damage;
		this.stopAt = stopAt;
		this.coins = coins;
		this.elixierPoints = elixierPoints;
	}

	/// <summary>
	/// Adds the wave's extra health, keeps the drop (Drops.id) and its count, places the enemy at
	/// the spawn point (flyers higher) unless positionOverride, and sets it walking.
	/// </summary>
	public virtual void Create (int giveAwayId = 0, int giveAwayCount = 0, float moreHealth = 0, string version = "", bool positionOverride = false)
	{
		health += moreHealth;
		dropId = giveAwayId;
		dropCount = giveAwayCount;
		if (!positionOverride) {
			transform.position = new Vector3 (spawnX, canFly ? flyHeight : 0f, 0f);
		}
		if (interval > 0) {
			animationSpeed = (float)(attackLoopLength / interval);
		}
		animator.timeScale = animationSpeed;
		if (tutorialEnemy == null && TutorialHandler.Instance != null && TutorialHandler.Instance.GetUnfinishedTutorialById (1) != null) {
			tutorialEnemy = this;
		}
		canMove = true;
		moveState = walkState;
		animator.Play (walkState, -1);
		if (walkSound != null) {
			SFXManager.Instance.PlaySound (walkSound, false, false);
		}
	}

	void Update ()
	{
		if (health <= 0 || paused || frozen || waitingForTutorial) {
			return;
		}
		// The ally it fought is gone: walk on, or go on attacking the player.
		if (fighting && ally == null) {
			fighting = false;
			if (!collidingWithMainChar) {
				canMove = true;
				animator.Play (moveState, -1);
			}
		}
		if (!canMove) {
			return;
		}
		Vector3 position = transform.position;
		position.x -= (float)speed * Time.deltaTime;
		if (tutorialEnemy == this && position.x <= tutorialStopAt) {
			transform.position = position;
			ShowTutorial ();
			return;
		}
		if (position.x <= stopAt) {
			position.x = (float)stopAt;
			canMove = false;
			collidingWithMainChar = true;
			transform.position = position;
			Attack ();
			return;
		}
		transform.position = position;
	}

	/// <summary>
	/// Stops on the field, shows hint 1 above itself and lets the player's input go.
	/// </summary>
	void ShowTutorial ()
	{
		waitingForTutorial = true;
		animator.timeScale = 0;
		TutorialHandler.Instance.DisplayUI (1, transform.position + new Vector3 (0, 1.5f, 0));
		if (EnemyTutorial != null) {
			EnemyTutorial (this);
		}
	}

	/// <summary>
	/// A ground enemy stops at the first ally it touches and fights it.
	/// </summary>
	void OnTriggerEnter2D (Collider2D other)
	{
		if (canFly || health <= 0 || fighting || !other.tag.Equals ("npc")) {
			return;
		}
		NPCCharacter npc = other.GetComponent<NPCCharacter> ();
		if (npc == null) {
			return;
		}
		ally = npc;
		fighting = true;
		if (canMove) {
			moveState = animator.lastAnimationName;
		}
		canMove = false;
		Attack ();
	}

	/// <summary>
	/// Health down by damage; at 0 the enemy dies. The first hit on the tutorial enemy completes
	/// hint 1 and sends it on.
	/// </summary>
	public void TakeDamage (double damage, Weapon weapon)
	{
		if (health <= 0) {
			return;
		}
		if (waitingForTutorial) {
			waitingForTutorial = false;
			tutorialEnemy = null;
			TutorialHandler.Instance.Complete (1);
			UpdateTimeScale ();
		}
		health -= damage;
		ChangeHealth ();
		if (health <= 0) {
			Die (weapon);
		}
	}

	void Die (Weapon weapon)
	{
		canMove = false;
		fighting = false;
		Collider2D body = GetComponent<Collider2D> ();
		if (body != null) {
			body.enabled = false;
		}
		animator.timeScale = animationSpeed;
		animator.Play (deathState, 1);
		if (Enemykilled != null) {
			Enemykilled (this, weapon, transform.position);
		}
		NPCHudUI npcHudUI = FindObjectOfType (typeof(NPCHudUI)) as NPCHudUI;
		if (npcHudUI != null) {
			npcHudUI.Fill (elixierPoints);
		}
		if (dropId > 0) {
			SqliteDatabase database = new SqliteDatabase (GameData.DATABASE_NAME);
			DataTable drops = database.ExecuteQuery ("SELECT name FROM Drops WHERE id = @p0", dropId);
			WeaponsUI weaponsUI = FindObjectOfType (typeof(WeaponsUI)) as WeaponsUI;
			if (drops.Rows.Count > 0 && weaponsUI != null) {
				weaponsUI.GenerateGiveAwayWeaponHolder (drops.Rows [0] ["name"].ToString (), dropCount, 5);
			}
		}
	}

	/// <summary>
	/// A finished attack loop on the player deals the damage (publishEvent); a finished death loop
	/// removes the enemy.
	/// </summary>
	protected virtual void AnimationEventHandler (string type, EventObject eventObject)
	{
		if (type == EventObject.LOOP_COMPLETE) {
			if (eventObject.animationState.name == attackState) {
				publishEvent (this);
			} else if (eventObject.animationState.name == deathState) {
				RemoveGameObject ();
			}
		}
	}

	protected virtual void Attack ()
	{
		animator.Play (attackState, -1);
		if (attackSound != null) {
			SFXManager.Instance.PlaySound (attackSound, false, false);
		}
	}

	protected virtual void ChangeHealth ()
	{
		if (health < 0) {
			health = 0;
		}
	}

	/// <summary>
	/// One attack landed: the ally it fights takes the damage, else the player (EnemyAttack). Then
	/// it attacks again, so a changed state picks the next attack.
	/// </summary>
	protected void publishEvent (IEnemyCharacter enemyChar)
	{
		if (health <= 0) {
			return;
		}
		if (fighting) {
			if (ally == null) {
				return;
			}
			ally.TakeDamage (damage);
		} else if (collidingWithMainChar) {
			if (EnemyAttack != null) {
				EnemyAttack (enemyChar);
			}
		} else {
			return;
		}
		Attack ();
	}

	protected void RemoveGameObject ()
	{
		Destroy (gameObject);
	}

	void OnGamePausedHandler ()
	{
		paused = true;
		UpdateTimeScale ();
	}

	void OnGameUnPausedHandler ()
	{
		paused = false;
		UpdateTimeScale ();
	}

	void OnCardFoundHandler (bool cardPaused)
	{
		paused = cardPaused;
		UpdateTimeScale ();
	}

	void OnPenguinFrozenHandler (bool freezed)
	{
		frozen = freezed;
		UpdateTimeScale ();
	}

	void UpdateTimeScale ()
	{
		if (health > 0) {
			animator.timeScale = paused || frozen || waitingForTutorial ? 0 : animationSpeed;
		}
	}
}

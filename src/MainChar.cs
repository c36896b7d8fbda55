/*
 * Loads the player's saved name, health and weapon slots from a local SQLite table and turns taps
 * into shots, playing DragonBones animations named after the current weapon. It also tracks
 * health, kills and coins for the round, and decides whether the round ends in a win, a potion
 * offer or a loss. Initialize must run first: it opens the database, finds the HUD objects and
 * subscribes to static events from enemies, pickups and the pause UI. Update and the animation
 * loop-complete handler share isPressed and isWeaponThrown to chain repeated shots and reloads.
 * CleanUp unsubscribes, clears the level and destroys this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DragonBones;
using UnityEngine.EventSystems;
using System;
using BitStrap;
using System.Linq;

/// <summary>
/// Signature shared by every static event below; subscribers receive the character that raised it.
/// </summary>
public delegate void MainCharEvent(MainChar m_char);

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class MainChar : MonoBehaviour
{
	/// <summary>
	/// Static, so subscribers stay attached across character instances. Born is raised from
	/// Initialize and on potion revival, RoundOver and Killed when a round ends, and WeaponChanged
	/// after each weapon switch.
	/// </summary>
	public static event MainCharEvent Killed;
	public static event MainCharEvent Born;
	public static event MainCharEvent RoundOver;
	public static event MainCharEvent GameWin;
	public static event MainCharEvent GameLose;
	public static event MainCharEvent GamePotion;
	public static event MainCharEvent WeaponChanged;


	/// <summary>
	/// Set from the Player row, lowered by enemy damage, raised by health pickups and reset to 100
	/// on potion revival; the round is lost once it reaches zero or below.
	/// </summary>
	private double totalHealth;

	[SerializeField]
	public GameInit gameInit;
	
	/// <summary>
	/// Multiplier in GetForceFrom; at 1 the force equals the raw hand-to-touch offset.
	/// </summary>
	[SerializeField]
	private const float power = 1f;
	[SerializeField]
	private string name;
	[SerializeField]
	private Transform hand;
	[SerializeField]
	private string description;
	/// <summary>
	/// Prefix for animation names such as "&lt;weapon&gt;_Idle", "_Shoot" and "_Reload", and the
	/// value written back to the Player table on each switch.
	/// </summary>
	[SerializeField]
	private string current_weapon;
	[SerializeField]
	private string primary_weapon_1;
	[SerializeField]
	private string primary_weapon_2;
	[SerializeField]
	private string secondary_weapon_1;
	[SerializeField]
	private string secondary_weapon_2;
	[SerializeField]
	private string secondary_weapon_3;
	/// <summary>
	/// Compared against EnemyManager.TotalEnemy to trigger the win; potion revival adds the enemies
	/// it removes.
	/// </summary>
	[SerializeField]
	private int enemyKilled;
	/// <summary>
	/// Count of giveaway holders added minus those removed; a cleared level only finishes once this
	/// drops to zero or below.
	/// </summary>
	[SerializeField]
	private int giveAwayWeapons;
	[SerializeField]
	private int coinsEarned;
	[SerializeField]
	private int bonusEarned;
	[SerializeField]
	private Weapon currentWeapon;
	public Bullet BulletRef;
	[SerializeField]
	private bool isPressed;
	[SerializeField]
	private bool isWeaponThrown;
	[SerializeField]
	private bool isAnimationPlaying;
	[SerializeField]
	private HudUI hudUI;
	[SerializeField]
	private NPCHudUI npchudUI;
	[SerializeField]
	private WeaponsUI weaponUi;
	[SerializeField]
	private SqliteDatabase database;
	[SerializeField]
	private MultikillData multikillData;
	/// <summary>
	/// Limits the low-health giveaway to once per character instance.
	/// </summary>
	private bool healthGiven;

	private UnityArmatureComponent _armatureComponent;
	[SerializeField]
	private DragonBones.Animation animator;

	/// <summary>
	/// Stops all input in Update; set by the pause UI and by an unfinished first tutorial, cleared
	/// by unpause or the enemy tutorial event.
	/// </summary>
	private bool paused;
	/// <summary>
	/// Flips after every shotgun blast to alternate its two sounds.
	/// </summary>
	private bool even;
	private bool cardFoundAnim;
	private Tutorial tutorial;

	
	#region INTIALIZATION

	public int AttemptCount { get; set; }
	public int RoundCoins { get; private set; }

	/// <summary>
	/// Each Player row overwrites the same fields, so with several rows the last one wins and with
	/// none the fields keep their serialized values; int.Parse throws if total_health is not an
	/// integer.
	/// </summary>
	public void Initialize()
	{

		database = new SqliteDatabase (GameData.DATABASE_NAME);

		string query = "select * from Player";
		var dt = database.ExecuteQuery (query);

		List<DataRow> rows = dt.Rows;
		foreach (DataRow row in rows) {
			Initialize (
				row ["name"].ToString (),
				row ["description"].ToString (),
				int.Parse(row ["total_health"].ToString ()),
				row ["current_weapon"].ToString (),
				row ["primary_weapon_1"],
				row ["primary_weapon_2"],
				row ["secondary_weapon_1"],
				row ["secondary_weapon_2"],
				row ["secondary_weapon_3"]
			);
		}
			
		// The armature has to be looked up before AddEvents, which registers the loop-complete
		// listener only when it exists.
		_armatureComponent = GetComponent<UnityArmatureComponent> ();
		if (_armatureComponent != null) { 
			animator = _armatureComponent.armature.animation;
		}
		
		enemyKilled = 0;
		giveAwayWeapons = 0;

		hudUI = FindObjectOfType (typeof(HudUI)) as HudUI;
		npchudUI = FindObjectOfType (typeof(NPCHudUI)) as NPCHudUI;
		if (hudUI != null) {
			hudUI.ResetQuiver ();
		}

		UpdateWeaponHUD ();

		// Reapplying the stored weapon sets currentWeapon, plays its idle loop, writes it back and
		// raises WeaponChanged; it dereferences hudUI and database, so both must already be
		// assigned.
		OnWeaponSwitchHandler (current_weapon);
		if (hudUI != null) {
			hudUI.StartEnemyBar ();
		}

		AddEvents ();
		DisplayHudUI (true);

		// Resets the static shot counter that all instances share.
		signature = 0;

		multikillData = new MultikillData ();
		
		if (Born != null) {
			Born (this);
		}
		
		SoundManager.Instance.PlayState (SoundManager.State.Normal);
		AttemptCount = 0;
		coinsEarned = 0;
		bonusEarned = 0;
		healthGiven = false;
		paused = cardFoundAnim = false;
		RoundCoins = 0;

		if (hudUI != null) {
			hudUI.OnCoinsChangedHandler (RoundCoins);
		}

		print (BitStrap.Singleton<EnemyManager>.Instance.Stats.ToString ());

		// An unfinished first tutorial starts the character paused until an enemy raises its
		// tutorial event.
		tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById (1);
		if (tutorial != null) {
			paused = true;
		}
	}

	/// <summary>
	/// Health is pushed to the HUD on every call, shown or not. The NPC HUD is hidden whenever
	/// NPCManager reports it unavailable, whatever show says.
	/// </summary>
	private void DisplayHudUI(bool show = false)
	{
		if( hudUI != null ){

			hudUI.ChangeHealthUI(totalHealth);
			if (show) {
				hudUI.Show ();
			} else {
				hudUI.Hide ();
			}
		}

		if ( npchudUI != null ) {

			if( NPCManager.Instance.Available ){
				if (show) {
					npchudUI.Show ();
				} else {
					npchudUI.Hide ();
				}
			}else{
				npchudUI.Hide ();
			}

		}
	}

	/// <summary>
	/// Each call adds one more subscription per event, so calls must alternate with RemoveEvents;
	/// the potion revival path resubscribes after the removal that happens when health reaches
	/// zero.
	/// </summary>
	private void AddEvents()
	{
		EnemyCharacter.EnemyAttack += OnEnemyAttackHandler;
		EnemyCharacter.EnemyTutorial += OnEnemyTutorialHandler;
		WeaponsUI.WeaponSwitched += OnWeaponSwitchHandler;
		EnemyCharacter.Enemykilled += OnEnemyCharacterKilledHandler;
		GiveAwayWeaponHolder.Added += OnGiveAwayWeaponAvailableHandler;
		GiveAwayWeaponHolder.Removed += OnGiveAwayWeaponRemovedHandler;
		
		GiveAwayWeapon.HealthChanged += OnHealthChangeHandler;
		GiveAwayWeapon.PotionChanged += OnPotionsChangeHandler;
		GiveAwayWeapon.CoinsReceived += OnCoinsReceivedHandler;
		CoinPouchHandler.CoinChanged += OnCoinsReceivedHandler;
		GiveAwayWeapon.NPCFound += OnNPCReceivedHandler;
		MultikillData.Multikill += OnMultikillHandler;

		HudUI.GAME_PAUSED += OnGamePausedHandler;
		CardFoundHandler.GAME_PAUSED += CardFoundHandler_GAME_PAUSED;
		PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
		PauseUI.REPLAY += OnGameReplayHandler;
		PauseUI.SHOW_MAIN_MENU += OnShowMainMenuHandler;

		if (_armatureComponent != null) {
			_armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
		}
	}

	/// <summary>
	/// CleanUp destroys this character before gameInit starts a fresh round.
	/// </summary>
	private void OnGameReplayHandler()
	{
		
		CleanUp ();
		if (gameInit != null) {
			gameInit.StartRound ();
		}
	}

	private void OnShowMainMenuHandler()
	{
		CleanUp ();
	}
	
	/// <summary>
	/// While the card animation runs, Update ignores input and the armature is frozen; false
	/// resumes both.
	/// </summary>
	private void CardFoundHandler_GAME_PAUSED (bool c_paused)
	{
		
		cardFoundAnim = c_paused;

		if( animator != null ){
			animator.timeScale = c_paused ? 0 : 1;
		}
	}
	
	/// <summary>
	/// Clearing isPressed stops the loop-complete handler from firing again after the pause.
	/// </summary>
	private void OnGamePausedHandler()
	{
		
		isPressed = false;
		paused = true;

		if( animator != null ){
			animator.timeScale = 0f;
		}

	}

	/// <summary>
	/// Clearing isWeaponThrown lets the first tap after resuming fire.
	/// </summary>
	private void OnGameUnPausedHandler()
	{
		paused = false;
		isWeaponThrown = false;

		if( animator != null ){
			animator.timeScale = 1f;
		}
	}

	/// <summary>
	/// The multikill bonus goes to RoundCoins and bonusEarned but not coinsEarned; on a cleared
	/// level it is divided, for example 10 with a divider of 3 gives 3.
	/// </summary>
	private void OnMultikillHandler( MultikillData data )
	{
		int bonus = GameData.Instance.Multikill;
		
		GameObject instance = UnityEngine.Object.Instantiate( TapObjectPool.Instance.multikillObject, data.Position, Quaternion.identity );
		instance.GetComponent< MultikillReleaseScript >().Initialize( "Multikill_Text" );
		bonus = RootUI.cleared ? bonus / GameData.Instance.ReplayCoinsDivider : bonus;

		RoundCoins += bonus;

		CallBackScript message = MessagePool.Instance.GetPooledObject();
		message.transform.position = data.Position;
		
		message.Tween(bonus.ToString());

		bonusEarned += bonus;

		if( GameData.Instance.IsVibrationOn ){
			Handheld.Vibrate();
		}

		if (hudUI != null) {
			hudUI.OnCoinsChangedHandler (RoundCoins);
		}
	}

	private void OnHealthChangeHandler( int change )
	{
		totalHealth += change;
		if (hudUI != null) {
			hudUI.ChangeHealthUI (totalHealth);
		}
	}

	/// <summary>
	/// Potions go straight into persistent game data rather than round state.
	/// </summary>
	private void OnPotionsChangeHandler( int change )
	{
		
		GameData.Instance.Potions += change;

	}

	/// <summary>
	/// The change amount is ignored; the NPC HUD is shown only if NPCManager reports availability
	/// after parsing.
	/// </summary>
	private void OnNPCReceivedHandler( int change )
	{
		
		NPCManager.Instance.ParseData (1);

		if (NPCManager.Instance.Available) {

			if( npchudUI != null ){
				npchudUI.Show();
			}
		}


	}

	/// <summary>
	/// Pickup and pouch coins use the same replay division as kills, for example 5 with a divider
	/// of 2 adds 2 to both RoundCoins and bonusEarned.
	/// </summary>
	private void OnCoinsReceivedHandler( int change )
	{
		
		RoundCoins += RootUI.cleared ? change / GameData.Instance.ReplayCoinsDivider : change;
		bonusEarned += RootUI.cleared ? change / GameData.Instance.ReplayCoinsDivider : change;

		if (hudUI != null) {
			hudUI.OnCoinsChangedHandler (RoundCoins);
		}


	}

	private void OnGiveAwayWeaponAvailableHandler( Weapon weapon )
	{
		giveAwayWeapons ++;
	}

	private void OnGiveAwayWeaponRemovedHandler( Weapon weapon )
	{
		giveAwayWeapons --;
	}

	/// <summary>
	/// Removing a handler that is not subscribed does nothing, so this can run repeatedly. It also
	/// stops every coroutine on this component, including a pending game-over loop and delayed
	/// reloads.
	/// </summary>
	private void RemoveEvents()
	{
		EnemyCharacter.EnemyAttack -= OnEnemyAttackHandler;
		EnemyCharacter.EnemyTutorial -= OnEnemyTutorialHandler;
		WeaponsUI.WeaponSwitched -= OnWeaponSwitchHandler;
		EnemyCharacter.Enemykilled -= OnEnemyCharacterKilledHandler;

		GiveAwayWeaponHolder.Added -= OnGiveAwayWeaponAvailableHandler;
		GiveAwayWeaponHolder.Removed -= OnGiveAwayWeaponRemovedHandler;
		
		GiveAwayWeapon.HealthChanged -= OnHealthChangeHandler;
		GiveAwayWeapon.PotionChanged -= OnPotionsChangeHandler;
		GiveAwayWeapon.CoinsReceived -= OnCoinsReceivedHandler;
		CoinPouchHandler.CoinChanged -= OnCoinsReceivedHandler;
		GiveAwayWeapon.NPCFound -= OnNPCReceivedHandler;
		MultikillData.Multikill -= OnMultikillHandler;



		HudUI.GAME_PAUSED -= OnGamePausedHandler;
		CardFoundHandler.GAME_PAUSED -= CardFoundHandler_GAME_PAUSED;
		PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
		PauseUI.REPLAY -= OnGameReplayHandler;
		PauseUI.SHOW_MAIN_MENU -= OnShowMainMenuHandler;

		if (_armatureComponent != null) {
			_armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
		}

		StopAllCoroutines( );
	}
	
	/// <summary>
	/// Every kill is counted, checked for a multikill and shown as a floating coin amount from the
	/// message pool.
	/// </summary>
	private void OnEnemyCharacterKilledHandler( IEnemyCharacter enemy, Weapon weapon, Vector3 Position  )
	{
		enemyKilled ++;
		DetectMultiKill (weapon, Position);
		
		// When replaying a cleared level, coins are divided by ReplayCoinsDivider using integer
		// division. For example, 15 coins with a divider of 2 gives 7.
		int earning = RootUI.cleared ? enemy.Coins / GameData.Instance.ReplayCoinsDivider : enemy.Coins;
		coinsEarned += earning;
		RoundCoins += earning;

		CallBackScript message = MessagePool.Instance.GetPooledObject();
		message.transform.position = Position;
		
		message.Tween(earning.ToString());
		
		// Reaching TotalEnemy kills ends the round as a win, once.
		if (enemyKilled == BitStrap.Singleton<EnemyManager>.Instance.TotalEnemy) {
			// Events stay subscribed here, so kills and pickups during the end-of-round wait still
			// count.
			ShowGameOverUI (true);
		}

		if (hudUI != null) {
			hudUI.OnCoinsChangedHandler (RoundCoins);
		}
	}

	/// <summary>
	/// Only kills by these three weapons are passed to MultikillData; a null weapon is ignored.
	/// </summary>
	private void DetectMultiKill( Weapon weapon, Vector3 Position)
	{
		if (weapon != null) {
			switch (weapon.Name) {
			case "Shotgun":	
			case "Kamikaze Bee":
			case "Molotov":
				multikillData.Add (weapon, Position);
				break;
			}
		}
	}

	/// <summary>
	/// Single quotes in the weapon name are doubled before being placed in the SQL literal. The
	/// UPDATE has no WHERE clause, so it sets every Player row.
	/// </summary>
	private void OnWeaponSwitchHandler( string weaponName )
	{
		current_weapon = weaponName;
		hudUI.OnWeaponsSwitchedHandler (current_weapon);
		currentWeapon = WeaponsManager.Instance.GetWeaponByName (current_weapon);
		ChooseCurrentCharTransformBasedOnWeapon ();
		
		string query = "UPDATE Player SET current_weapon = '" + (current_weapon ?? "").Replace ("'", "''") + "'";
		database.ExecuteNonQuery (query);
		
		SFXManager.Instance.PlaySoundTap ();

		if (WeaponChanged != null) {
			WeaponChanged( this );
		}
	}

	/// <summary>
	/// Looks the WeaponsUI up on each call and caches it in weaponUi, which Update,
	/// HandlePotionResponse and CleanUp read.
	/// </summary>
	public void UpdateWeaponHUD()
	{
		weaponUi = FindObjectOfType( typeof( WeaponsUI ) ) as WeaponsUI;
		if( weaponUi != null ){
			weaponUi.UpdateWeapons( this );
		}
	}

	#endregion

	private void ChooseCurrentCharTransformBasedOnWeapon()
	{

		if( animator != null ){
			animator.Play( current_weapon + "_Idle", -1);
		}
	
	}

	/// <summary>
	/// Checks run in order: paused or card animation, pointer over UI, a weapon drag in progress,
	/// then the tapped collider. A zero-direction raycast returns the collider under the point;
	/// slot and giveaway taps never shoot, while a coin pouch tap still can. The shot must point
	/// within 90 degrees of straight right of the hand: an offset of (-3,1) gives about 162 degrees
	/// and is refused. Quiver weapons also need a loaded round.
	/// </summary>
	private void Update()
	{

		if( paused || cardFoundAnim ) return;

		if (EventSystem.current.IsPointerOverGameObject ())
			return;

		if (Input.GetMouseButtonDown (0) && GUIUtility.hotControl == 0) {

			if( weaponUi.currentDrag != null ){
				isPressed = false;
				return;
			}
			
			Vector3 touchedPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast( touchedPos, Vector2.zero );
			Vector2 force = GetForceFrom( hand.transform.position, touchedPos );
			Collider2D colliderHit = hit.collider;

			float angle = Mathf.Atan2( force.y, force.x ) * Mathf.Rad2Deg;

			if( colliderHit != null && colliderHit.tag.Equals( "slots" ) ){
				isPressed = false;
				return;
			}

			if( colliderHit != null && colliderHit.tag.Equals( "giveaway" ) ){
				
				colliderHit.GetComponent< GiveAwayWeaponHolder >().Reveal();

				if( weaponUi != null ){
					weaponUi.UpdateWeapons( this );
				}
				
				isPressed = false;
				
				return;
				
			}
			
			if( colliderHit != null && colliderHit.tag.Equals( "CoinPouch" ) ){
				
				colliderHit.GetComponent< CoinPouchHandler >().Reveal();
				
			}

			if( angle > 90f || ( angle < -90f ) ){
				isPressed = false; 
			}
			else if( !isWeaponThrown ){

				if( currentWeapon.HasQuiver ){
					if( hudUI.QuiverCounter > 0 ){
						isPressed = true;
						animator.Play( current_weapon + "_Shoot", 1);
						ThrowBullet ();
						isWeaponThrown = true;
					}
				}else{
					isPressed = true;
					animator.Play( current_weapon + "_Shoot", 1);
					ThrowBullet ();
					isWeaponThrown = true;
				}

			}
			
		}
		
		if ( Input.GetMouseButtonUp( 0 ) ){
			isPressed = false;
		}
	}

	/// <summary>
	/// Runs the handling as a coroutine so it can wait before a reload.
	/// </summary>
	private void AnimationEventHandler( string type, EventObject eventObject ){

		StartCoroutine( AnimationEventHandlerInternal( type, eventObject ) );
	}


	/// <summary>
	/// A finished reload loop refills the quiver. While held, the gun reloads when the quiver is
	/// empty and otherwise fires again. On release, Mp5, M29 and Handgun switch to Shotgun when out
	/// of ammo or reload when the quiver is empty. Other quiver weapons wait 0.15 seconds and
	/// reload only if no new shot was fired in that time. Weapons without a quiver, or with a full
	/// one, return to idle.
	/// </summary>
	private IEnumerator AnimationEventHandlerInternal( string type, EventObject eventObject ){
		
		switch (type) {
			case	EventObject.LOOP_COMPLETE:
					Weapon weapon = WeaponsManager.Instance.GetWeaponByName( current_weapon );
						
						if( eventObject.animationState.name == current_weapon + "_Reload" ){
							hudUI.QuiverFiller();
						}
						if( isPressed ){
							if( weapon.HasQuiver && hudUI != null && hudUI.QuiverCounter <= 0 ) {
								animator.Play( current_weapon + "_Reload", -1);
								SFXManager.Instance.PlaySound( SFXManager.Instance.ShotgunReload, false, false );
							}else{
								animator.Play( current_weapon + "_Shoot", 1);
								ThrowBullet ();
							}
						}else{

							isWeaponThrown = false;

							if( weapon.HasQuiver && hudUI != null && hudUI.QuiverCounter < hudUI.MaxQuiver ){

								if( current_weapon == "Mp5" || current_weapon == "M29" || current_weapon == "Handgun" ){

									if( currentWeapon.Count <= 0 ){
										OnWeaponSwitchHandler( "Shotgun" );
									}else if( hudUI.QuiverCounter <= 0 ){
										animator.Play( current_weapon + "_Reload", -1);
										SFXManager.Instance.PlaySound( SFXManager.Instance.ShotgunReload, false, false );
									}else{
										animator.Play( current_weapon + "_Idle", -1);
									}

								}else{
									yield return new WaitForSeconds( 0.15f );

									if( !isWeaponThrown ){
										animator.Play( current_weapon + "_Reload", -1);
										SFXManager.Instance.PlaySound( SFXManager.Instance.ShotgunReload, false, false );
									}
								}


							}else{
								animator.Play( current_weapon + "_Idle", -1);
							}
						}


					break;
			}
			
		yield return new WaitForEndOfFrame( );
	}

	/// <summary>
	/// Enemies within one unit of the touch point are first made hittable. The shotgun then fires
	/// five pellets at -3, -1.5, 0, 1.5 and 3 degrees around the aim (20 gives 17 to 23) and uses
	/// one ammo per blast. Handgun and M29 fire one bullet, M29 with up to 4 degrees of random
	/// spread. Mp5 fires two bullets spread up to 15 degrees, checking ammo for each. An empty
	/// count destroys the new bullet and switches to Shotgun. Other weapon names create no bullet.
	/// </summary>
	private void ThrowBullet()
	{
		Vector3 touchedPos = Camera.main.ScreenToWorldPoint( Input.mousePosition );
		Vector3 force = GetForceFrom( hand.transform.position, touchedPos );
		
		float angle = Mathf.Atan2( force.y, force.x ) * Mathf.Rad2Deg;
				
		Collider2D[] hits = Physics2D.OverlapCircleAll( touchedPos, 1f );
		if( hits != null && hits.Length > 0 ){
			foreach( Collider2D col in hits ){
				IEnemyCharacter character = col.GetComponent< IEnemyCharacter >();
				
				if( character != null ){
					character.EnableForHit();
				}

			}
		}

		if (current_weapon.Equals ("Shotgun") && hudUI.QuiverCounter > 0) {

			Bullet arrow = null;
			signature++;
			
			for( int i = -2; i <= 2; i ++ ){
				float angle2 = angle + i * 1.5f;
				arrow = CreateArrow( angle2 );
				arrow.Throw( new Vector2( force.x, force.y ), angle2, touchedPos.x + 1 );			
			}
			
			arrow.Weapon.Count --;
			
			if( even ){
				SFXManager.Instance.PlaySound( SFXManager.Instance.Shotgun, false, false );
			}else{
				SFXManager.Instance.PlaySound( SFXManager.Instance.Shotgun2, false, false );
			}
			
			even = ! even;

		} else if (current_weapon.Equals ("Handgun") && hudUI.QuiverCounter > 0) {
			
			Bullet arrow = CreateArrow( angle );
			
			if( arrow.Weapon.Count > 0 ){
				
				arrow.Throw( new Vector2( force.x, force.y ), angle, touchedPos.x );
				arrow.Weapon.Count --;
				
				SFXManager.Instance.PlaySound( SFXManager.Instance.Handgun, false, false );
				
			}else{
				
				Destroy( arrow.gameObject );
				OnWeaponSwitchHandler( "Shotgun" );
				
			}


		} else if (current_weapon.Equals ("M29")) {
			
			float angle2 = angle + UnityEngine.Random.Range( -4f, 4f );
			Bullet arrow = CreateArrow( angle2 );
			
			if( arrow.Weapon.Count > 0 ){

				arrow.Throw( new Vector2( force.x, force.y ), angle2, touchedPos.x );
				
				arrow.Weapon.Count --;
				
				SFXManager.Instance.PlaySound( SFXManager.Instance.M29, false, false );
				
			}else{
				
				Destroy( arrow.gameObject );
				OnWeaponSwitchHandler( "Shotgun" );
				
			}

		} else if (current_weapon.Equals ("Mp5")) {
			
			Bullet arrow = null;
				
			for ( int i = 0; i < 2; i ++ ) {
				float angle2 = angle + UnityEngine.Random.Range( -15f, 15f );
				arrow = CreateArrow( angle2 );
				
				if( arrow.Weapon.Count > 0 ){
					arrow.Throw( new Vector2( force.x, force.y ), angle2, touchedPos.x );
					
					arrow.Weapon.Count --;
				
					SFXManager.Instance.PlaySound( SFXManager.Instance.Mp5, false, false );

				}else{
					
					Destroy( arrow.gameObject );
					OnWeaponSwitchHandler( "Shotgun" );

				}
			}

		}		
	}

	/// <summary>
	/// Each bullet is created for the current weapon, parented to the hand at its position and
	/// rotated about z to the given angle.
	/// </summary>
	private Bullet CreateArrow( float angle )
	{

		Bullet arrow = Instantiate( BulletRef );
		arrow.Initialize( current_weapon );
		
		arrow.transform.SetParent( hand );
		arrow.transform.position = hand.transform.position;
		arrow.transform.eulerAngles = new Vector3( 0, 0, angle );

		return arrow;
	
	}



	/// <summary>
	/// The first tutorial enemy releases the start pause.
	/// </summary>
	private void OnEnemyTutorialHandler(IEnemyCharacter enemy)
	{
		paused = false;
	}

	/// <summary>
	/// Once per character, dropping below 30 health on an uncleared level that has been played
	/// before offers a health giveaway: 40 health hit for 15 leaves 25 and triggers it. At zero or
	/// below, events are removed before the loss flow starts.
	/// </summary>
	private void OnEnemyAttackHandler( IEnemyCharacter enemy )
	{
		totalHealth -= enemy.Damage;

		Node node = NodesManager.Instance.GetNodeById (RootUI.selectedLevel);

		if (totalHealth < 30 && !node.Cleared && node.PlayedCount > 0 && !healthGiven) {

			WeaponsUI weaponsUi = FindObjectOfType (typeof(WeaponsUI)) as WeaponsUI;
			weaponsUi.GenerateGiveAwayWeaponHolder ("Health", node.HealthOnReplay, 0);
			healthGiven = true;
		}

		if (hudUI != null) {
			hudUI.ChangeHealthUI (totalHealth);
		}
		
		if (totalHealth <= 0) {
			RemoveEvents ();
			ShowGameOverUI (false);
		}
	}

	/// <summary>
	/// The coroutine is started by name so that it can stop itself with StopCoroutine by the same
	/// name.
	/// </summary>
	private void ShowGameOverUI( bool levelCleared = false )
	{
		if (RoundOver != null) {
			RoundOver( this );
		}

		SoundManager.Instance.PlayState (SoundManager.State.End);
		StartCoroutine ("DisplayGameOverNow", levelCleared);
	}

	/// <summary>
	/// Staying in removes all enemies and NPCs, counting the enemies as kills, and restores 100
	/// health. It resubscribes if level enemies remain, also starts the boss sequence if only a
	/// boss is left, and otherwise ends the round as a win. Declining cleans up and raises
	/// GameLose.
	/// </summary>
	public void HandlePotionResponse( bool stayInGame = false )
	{
		print ("MainChar->HandlePotionResponse:: stayInGame ? " + stayInGame);

		if (stayInGame) {

			enemyKilled += BitStrap.Singleton<EnemyManager>.Instance.RemoveAllEnemy( );
			NPCManager.Instance.RemoveAllNPC();

			if (weaponUi != null) {
				weaponUi.CleanUp ();
			}

			totalHealth = 100;
			hudUI.ChangeHealthUI (totalHealth);
		
			print ("MainChar->HandlePotionResponse:: enemy count ? " + BitStrap.Singleton<EnemyManager>.Instance.LevelData.Count + ", current_weapon: " + current_weapon);

			if (BitStrap.Singleton<EnemyManager>.Instance.LevelData.Count > 0) {

				hudUI.OnWeaponsSwitchedHandler (current_weapon);
				AddEvents ();
			
				isWeaponThrown = false;

				if (Born != null) {
					Born (this);
				}
			
				SoundManager.Instance.PlayState (SoundManager.State.Normal);
			
			} else if( BitStrap.Singleton<EnemyManager>.Instance.HasBoss ){

				hudUI.OnWeaponsSwitchedHandler (current_weapon);
				AddEvents ();
				
				isWeaponThrown = false;
				
				if (Born != null) {
					Born (this);
				}
				
				SoundManager.Instance.PlayState (SoundManager.State.Normal);

				EnemyManager.Instance.GenerateBossSequence();

			} else {

				ShowGameOverUI( true );
			}

		} else {

			CleanUp ();
			
			SoundManager.Instance.PlayState (SoundManager.State.GameOver);
			DisplayHudUI (false);

			if (GameLose != null) {
				GameLose (this);
			}

		}
	}
	
	/// <summary>
	/// Raises Killed, waits three seconds, then checks once a second. A win waits until no
	/// giveaways remain and every enemy has spawned. A loss decides once, by potion cost
	/// AttemptCount*2+1, for example 5 at two attempts: with enough potions or an available ad it
	/// raises GamePotion, otherwise GameLose.
	/// </summary>
	private IEnumerator DisplayGameOverNow( bool levelCleared = false )
	{
		isPressed = false;

		if( ! levelCleared ){
			giveAwayWeapons = 0;
		}

		if( Killed != null ){
			Killed( this );
		}
		yield return new WaitForSeconds( 3f );

		while( true ){
			
			if( levelCleared ){
				
				if( giveAwayWeapons <= 0 && BitStrap.Singleton<EnemyManager>.Instance.AllSpawned ){
					
					StopCoroutine( "DisplayGameOverNow" );
					CleanUp ();

					SoundManager.Instance.PlayState (SoundManager.State.GameOver);
					if (GameWin != null) {
						GameWin (this);
					}
					DisplayHudUI (false);
				}
				
			} else {
				
				StopCoroutine( "DisplayGameOverNow" );
				
				int potionCost = AttemptCount * 2 + 1;

				if( GameData.Instance.Potions >= potionCost || GameData.Instance.IsAdsAvailable	){
					if( GamePotion != null ){
						GamePotion( this );
					}
				}else{

					CleanUp ();
					SoundManager.Instance.PlayState (SoundManager.State.GameOver);
					DisplayHudUI (false);
					
					if (GameLose != null) {
						GameLose (this);
					}

				}

			}

			yield return new WaitForSeconds( 1 );
		}

	}

	/// <summary>
	/// Destroying the GameObject also triggers OnDestroy, which calls RemoveEvents again.
	/// </summary>
	private void CleanUp()
	{

		RemoveEvents();

		BitStrap.Singleton<EnemyManager>.Instance.RemoveAllEnemy( );
		NPCManager.Instance.RemoveAllNPC();

		if (hudUI != null) {
			hudUI.CleanEnemy ();
		}
		if (gameInit != null) {
			gameInit.Hide ();
		}
		if( weaponUi != null ){
			weaponUi.CleanUp();
		}

		if (gameObject != null) {
			Destroy (gameObject);
		}
	}
	
	public int EnemyKilled{
		get {
			return enemyKilled;
		}
	}

	/// <summary>
	/// Unsubscribing here keeps the static events from calling handlers on a destroyed character.
	/// </summary>
	void OnDestroy() {
		enemyKilled = 0;
		giveAwayWeapons = 0;
		RemoveEvents();
	}

	/// <summary>
	/// Weapon slots arrive as raw column values; a null value leaves the slot null instead of
	/// throwing on ToString.
	/// </summary>
	public void Initialize( string _name, string description, int total_health, string current_weapon, object primary_weapon_1, object primary_weapon_2, object secondary_weapon_1, object secondary_weapon_2, object secondary_weapon_3 )
	{
		name = _name;
		this.description = description;
		totalHealth = total_health;
		this.current_weapon = current_weapon;

		this.primary_weapon_1 = primary_weapon_1  == null? null: primary_weapon_1.ToString();
		this.primary_weapon_2 = primary_weapon_2  == null? null: primary_weapon_2.ToString();
		this.secondary_weapon_1 = secondary_weapon_1  == null? null: secondary_weapon_1.ToString();
		this.secondary_weapon_2 = secondary_weapon_2 == null? null: secondary_weapon_2.ToString();
		this.secondary_weapon_3 = secondary_weapon_3 == null? null: secondary_weapon_3.ToString();
	}

	/// <summary>
	/// Only ids 1 and 2 map to primary slots; any other id returns null.
	/// </summary>
	public Weapon GetSelectedWeaponByID( int id )
	{
		Weapon weapon = null;

		switch (id) {
			case 1:
					weapon = WeaponsManager.Instance.GetWeaponByName( primary_weapon_1 );
					break;
			case 2:
					weapon = WeaponsManager.Instance.GetWeaponByName( primary_weapon_2 );		
					break;		
		}

		return weapon;
	}

	/// <summary>
	/// The z component is dropped: a hand at (1,1) and a touch at (4,5) give (3,4).
	/// </summary>
	private Vector2 GetForceFrom( Vector3 fromPos, Vector3 toPos ){
		
		Vector2 v1 = new Vector2( toPos.x , toPos.y );
		Vector2 v2 = new Vector2( fromPos.x, fromPos.y );
		
		return ( v1 - v2 ) * power;
	}

	/// <summary>
	/// The array has seven entries; only the first five are filled and the rest stay null.
	/// </summary>
	public string[] SelectedWeapons()
	{
		string[] weapons = new string[ 7 ];

		weapons [0] = primary_weapon_1;
		weapons [1] = primary_weapon_2;
		weapons [2] = secondary_weapon_1;
		weapons [3] = secondary_weapon_2;
		weapons [4] = secondary_weapon_3;

		return weapons;
	}

	/// <summary>
	/// Seven entries with only the first two filled.
	/// </summary>
	public string[] SelectedPrimaryWeapons()
	{
		string[] weapons = new string[ 7 ];

		weapons [0] = primary_weapon_1;
		weapons [1] = primary_weapon_2;

		return weapons;
	}
	
	public string[] SelectedSecondaryWeapons()
	{
		string[] weapons = new string[ 3 ];

		weapons [0] = secondary_weapon_1;
		weapons [1] = secondary_weapon_2;
		weapons [2] = secondary_weapon_3;
		
		return weapons;
	}

	/// <summary>
	/// Changes only the in-memory slots; ids outside the listed cases are ignored.
	/// </summary>
	public void SetWeapons( bool primary, int id, string weaponName )
	{
		if (primary) {
			switch (id) {
			case 1:
					primary_weapon_1 = weaponName;
					break;
			case 2:
					primary_weapon_2 = weaponName;
					break;		
			}
		} else {
			switch (id) {
			case 1:
					secondary_weapon_1 = weaponName;
					break;
			case 2:
					secondary_weapon_2 = weaponName;		
					break;
			case 3:
					secondary_weapon_3 = weaponName;		
					break;		
			}
		}
	}

	public string Name {
		get {
			return name;
		}
	}

	public string Description {
		get {
			return description;
		}
	}

	public double TotalHealth {
		get {
			return totalHealth;
		}
	}

	public Weapon CurrentWeapon {
		get {
			return currentWeapon;
		}
	}

	public int CoinsEarned {
		get {
			return coinsEarned;
		}
	}

	public int BonusEarned {
		get {
			return bonusEarned;
		}
	}

	/// <summary>
	/// Shared by all instances: reset in Initialize and incremented once per shotgun blast.
	/// </summary>
	[SerializeField]
	public static int signature = 0;

}

/*
 * Drives the level's foreground and house DragonBones animations and sets up each round. Awake
 * hides the object and subscribes to bee blast, final wave and boss events. StartRound turns it
 * back on, parses NPC, weapon and enemy data, then spawns the player. Start runs only once the
 * object is active: it caches both animation controllers, and from then on the front armature's
 * loop-complete event moves both layers from the kamikaze drop to breeze and back to normal.
 */
using UnityEngine;
using System.Collections;
using DragonBones;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameInit : MonoBehaviour
{

    [SerializeField]
    MainChar mainChar;

    [SerializeField]
    RootUI rootUI;
    
    [SerializeField]
    UnityArmatureComponent _frontArmatureComponent;

    [SerializeField]
    UnityArmatureComponent _houseArmatureComponent;
    
    [SerializeField]
    protected DragonBones.Animation _frontAnimator;

    [SerializeField]
    protected DragonBones.Animation _backAnimator;

    [Header("forground animation states")]
    [SerializeField]
    string normal = "Normal";

    [Header("forground animation states")]
    [SerializeField]
    string kamakazee = "Kamikazi_Drop";

    [Header("forground animation states")]
    [SerializeField]
    string breez = "Breeze";

    // Use this for initialization
    void Awake()
    {
        // Deactivating here keeps the round hidden and delays Start until StartRound turns the
        // object on; the static event subscriptions below stay live meanwhile.
        gameObject.SetActive(false);
        KamikazeBee.BlastEvent += OnKamikazeBeeBlastHandler;
        EnemyManager.FinalWave += OnFinalWaveGenerated;
        EnemyManager.BossGenerated += OnFinalWaveGenerated;
    }


    void Start()
    {
        _frontAnimator = _frontArmatureComponent.armature.animation;
        _backAnimator = _houseArmatureComponent.armature.animation;
        if (!_frontArmatureComponent.HasEventListener(DragonBones.EventObject.LOOP_COMPLETE))
        {
            // Only the front armature is listened to, so its loop timing drives state changes on
            // both layers.
            _frontArmatureComponent.AddEventListener(DragonBones.EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
        _frontAnimator.Play(normal, -1);
        _backAnimator.Play(normal, -1);
    }

    protected virtual void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case DragonBones.EventObject.LOOP_COMPLETE:
                // A finished kamikaze loop moves both layers to breeze, and a finished breeze loop
                // returns them to normal; any other state just keeps playing.
                if (eventObject.animationState.name == kamakazee)
                {
                    _frontAnimator.Play(breez, -1);
                    _backAnimator.Play(breez, -1);

                }
                else if (eventObject.animationState.name == breez)
                {
                    _frontAnimator.Play(normal, -1);
                    _backAnimator.Play(normal, -1);
                }
                break;
        }
    }

    private void OnKamikazeBeeBlastHandler(List<GameObject> myChars)
    {
        // A null or empty list returns early, so a blast that hit nobody triggers no animation.
        if(myChars == null || myChars.Count == 0)
        {
            return;
        }
        foreach (GameObject go in myChars)
        {
            // Each hit object must carry an IEnemyCharacter component; the effect is turned on
            // here and turned off by ShowEffect.
            go.GetComponent<IEnemyCharacter>().ShowEffect(true);
        }
        
        _frontAnimator.Play(kamakazee, -1);
        _backAnimator.Play(kamakazee, -1);
        StopCoroutine(ShowEffect(myChars));
        StartCoroutine(ShowEffect(myChars));
    }

    private IEnumerator ShowEffect(List<GameObject> myChars)
    {
        // After 0.4 seconds the effect is cleared; the null check skips characters destroyed in
        // the meantime, which Unity's overloaded comparison reports as null.
        yield return new WaitForSeconds(0.4f);
        foreach (GameObject go in myChars)
        {
            if (go != null)
            {
                go.GetComponent<IEnemyCharacter>().ShowEffect(false);
            }
        }
    }

    private void OnFinalWaveGenerated(bool generated)
    {
        // The null checks cover events that arrive before Start has cached the controllers.
        if (_frontAnimator != null)
        {
            _frontAnimator.Play(kamakazee, -1);
        }
        if (_backAnimator != null)
        {
            _backAnimator.Play(kamakazee, -1);
        }
    }

    public void StartRound()
    {
        gameObject.SetActive(true);
        // NPC and enemy data are parsed for RootUI.selectedLevel, and all data is loaded before
        // the player is spawned.
        InitializeNpcData();
        InitializeWeaponsData();
        InitializeEnemyData();
        InitializePlayerData();
        if(rootUI!=null)
        {
            rootUI.ShowRoundInfo();
        }
    }

    private void InitializePlayerData()
    {
        MainChar player = Instantiate(mainChar);
        player.gameInit = this;
        player.Initialize();
    }

    private void InitializeWeaponsData()
    {
        WeaponsManager.Instance.ParseData();
    }

    private void InitializeEnemyData()
    {
        EnemyManager.Instance.ParseData(RootUI.selectedLevel);
    }

    private void InitializeNpcData()
    {
        NPCManager.Instance.ParseData(RootUI.selectedLevel);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public MainChar MainChar
    {
        // Returns the serialized prefab reference, not the clone made in InitializePlayerData.
        get
        {
            return mainChar;
        }
    }

    void OnDestroy()
    {
        // Static events keep handlers until they are removed, so each subscription made in Awake
        // is undone here.
        KamikazeBee.BlastEvent -= OnKamikazeBeeBlastHandler;
        EnemyManager.FinalWave -= OnFinalWaveGenerated;
        EnemyManager.BossGenerated -= OnFinalWaveGenerated;
    }
}

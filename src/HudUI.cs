/*
 * Runs the in-game HUD: the health bar, coin and potion counters, per-weapon quiver displays and a
 * sliding enemy progress bar, all animated with DOTween. Awake subscribes to potion, weapon
 * switch, weapon throw, main menu, enemy generation and reward collection events, and OnDestroy
 * removes them. On a weapon switch, the active QuiverManager is the one whose GameObject name
 * matches the weapon, and QuiverCounter and MaxQuiver read from it. Show and Hide slide the panels
 * in and out, and Pause forwards a tap to GAME_PAUSED listeners.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BitStrap;
using DG.Tweening;
using UnityEngine.UI;

public delegate void HudUIEvent();

public class HudUI : MonoBehaviour{

    [SerializeField]
    RectTransform HudPanel;

    [SerializeField]
    RectTransform quiver;

    [SerializeField]
    RectTransform primaryBase;

    [SerializeField]
    RectTransform secondaryBase;

    [SerializeField]
    RectTransform heroBase;

    [SerializeField]
    RectTransform coinIcon;

    [SerializeField]
    RectTransform potionsIcon;

    [SerializeField]
    [Range(0, 1)]
    const float time = 0.5f;

    [SerializeField]
    Image healthBar;

    [SerializeField]
    RectTransform headIcon;

    [SerializeField]
    RectTransform HudEnemy;


    [SerializeField]
    Text coinsText;

    [SerializeField]
    Text potionsText;

    [SerializeField]
    Button puaseButton;


    /// <summary>
    /// ResetQuiver fills this list from the quiver container's children; the switch and throw
    /// handlers match entries by GameObject name.
    /// </summary>
    [SerializeField]
    List<QuiverManager> quiversList;

    QuiverManager activeQuiver;

    void Awake()
    {
        GameData.PotionsChanged += OnPotionsChangedHandler;
        WeaponsUI.WeaponSwitched += OnWeaponsSwitchedHandler;
        Weapon.WeaponThrown += OnWeaponThrownHandler;
        PauseUI.SHOW_MAIN_MENU += OnShowMainMenuHandler;
        EnemyManager.Generated += OnEnemyGenerateHandler;
        GiveAwayWeapon.Collect += OnGiveAwayWeaponCollect;

    }
    private void OnGiveAwayWeaponCollect(string param, Transform giveAway)
    {
        // Only these three rewards are moved; the pickup travels over 2.25 seconds to the matching
        // HUD element's transform position.
        if (param == "Health" || param == "Coin" || param == "Potions")
        {
            Vector2 screenPosition = Vector2.zero;
            switch (param)
            {
                case "Health":
                    screenPosition = headIcon.GetComponent<RectTransform>().transform.position;
                    break;
                case "Coin":
                    screenPosition = coinsText.GetComponent<RectTransform>().transform.position;
                    break;
                case "Potions":
                    screenPosition = potionsText.GetComponent<RectTransform>().transform.position;
                    break;
            }
            giveAway.DOMove(screenPosition,2.25f).SetEase(Ease.InOutCubic);
        }
    }
    public static event HudUIEvent GAME_PAUSED;

    public void Pause()
    {
        // The tap sound plays even when nothing is subscribed to GAME_PAUSED.
        SFXManager.Instance.PlaySoundTap();
        if (GAME_PAUSED != null)
        {
            GAME_PAUSED();
        }
    }

    void OnEnemyGenerateHandler(bool generated)
    {
        // Resumes or pauses the bar tween started by StartEnemyBar, so the bar only advances while
        // enemies are being generated.
        if (generated)
        {
            HudEnemy.DOPlay();
        }
        else
        {
            HudEnemy.DOPause();
        }
    }

    public void QuiverFiller()
    {
        foreach (QuiverManager quiverManager in quiversList)
        {
            quiverManager.QuiverFiller();
        }
    }

    public void OnWeaponsSwitchedHandler(string weaponName)
    {
        Weapon weapon = WeaponsManager.Instance.GetWeaponByName(weaponName);
        foreach (QuiverManager quiverManager in quiversList)
        {
            // Every quiver is hidden first, and only the one named after the new weapon is shown
            // and made active; if none matches, activeQuiver keeps its earlier value until the
            // HasQuiver check.
            quiverManager.gameObject.SetActive(false);

            if (quiverManager.name.Equals(weaponName))
            {
                quiverManager.gameObject.SetActive(true);
                activeQuiver = quiverManager;
                activeQuiver.UpdateQuivers();
            }
        }

        if (weapon.HasQuiver)
        {
            ShowQuiver();
        }

        else
        {
            // Weapons without a quiver clear the active quiver, so QuiverCounter and MaxQuiver
            // fall back to 0.
            activeQuiver = null;
            HideQuiver();
        }
    }

    void OnShowMainMenuHandler()
    {
        Hide();
    }

    void OnWeaponThrownHandler(Weapon weapon)
    {
        foreach (QuiverManager quiverManager in quiversList)
        {
            // Every quiver named after the thrown weapon is notified, not only the active one.
            if (quiverManager.name.Equals(weapon.Name))
            {
                quiverManager.OnWeaponThrow();
            }
        }
    }

    public void StartEnemyBar()
    {
        // Slides the bar to x = -165 over EnemyManager's Stats.Total plus 10 seconds, so a total
        // of 50 gives a 60-second tween.
        HudEnemy.DOAnchorPosX(-165f, EnemyManager.Instance.Stats.Total + 10);
    }

    public void ResetQuiver()
    {
        // The list is rebuilt from scratch: children without a QuiverManager are skipped, and each
        // one kept is reinitialized.
        quiversList = new List<QuiverManager>();

        foreach (Transform child in quiver)
        {
            QuiverManager quiverManager = child.GetComponent<QuiverManager>();
            if (quiverManager != null)
            {
                quiversList.Add(quiverManager);
                quiverManager.InitializeData();
            }
        }
    }

    public void CleanEnemy()
    {
        // Kills running tweens without completing them, then snaps the bar back to x = 200 with a
        // zero-length tween.
        HudEnemy.DOKill(false);
        HudEnemy.DOAnchorPosX(200f, 0);
    }

    public void OnCoinsChangedHandler(int coins)
    {
        if (coinsText != null)
        {
            // Shows the incoming amount plus GameData's current coins; 15 received with 85 stored
            // animates to 100.
            int newCoins = coins + GameData.Instance.Coins;
            coinsText.DOText(newCoins.ToString(), 0.25f, false, ScrambleMode.Numerals);
        }
    }

    private void OnPotionsChangedHandler(int potions)
    {
        if (potionsText != null)
        {
            potionsText.DOText(potions.ToString(), 0.25f, false, ScrambleMode.Numerals);
        }
    }

    void ShowQuiver()
    {
      
    }

    void HideQuiver()
    {
        
        
    }

    public void Show()
    {
        OnPotionsChangedHandler(GameData.Instance.Potions);
        // Show brings the panels on screen and Hide moves them back out, both over the same
        // duration; Show refreshes the potion count first.
        HudPanel.DOAnchorPosY(20, time);
        primaryBase.DOAnchorPosY(-10, time);
        heroBase.DOAnchorPosY(-10, time);

    }

    public void Hide()
    {
        HudPanel.DOAnchorPosY(280, time);
        primaryBase.DOAnchorPosY(-200, time);
        heroBase.DOAnchorPosY(-200, time);
        HideQuiver();
    }

    public void ChangeHealthUI(double value)
    {
        if (healthBar != null)
        {
            // The value is on a 0 to 100 scale, so 75 fills the bar to 0.75.
            float healthAmount = (float)value / 100;
            healthBar.DOFillAmount(healthAmount, 0.1f);
            if(headIcon!=null)
            {
                // Setting the scale back to 1 instantly keeps repeated punches from stacking on a
                // partly scaled icon.
                headIcon.DOScale(1f,0f);
                headIcon.DOPunchScale(Vector3.one, 0.25f, 10, 1f);
            }
        }
    }

    public int QuiverCounter
    {
        get
        {
            if (activeQuiver != null)
            {
                return activeQuiver.QuiverCounter;
            }
            return 0;
        }
    }

    void OnDestroy()
    {
        GameData.CoinsChanged -= OnCoinsChangedHandler;
        GameData.PotionsChanged -= OnPotionsChangedHandler;
        WeaponsUI.WeaponSwitched -= OnWeaponsSwitchedHandler;
        Weapon.WeaponThrown -= OnWeaponThrownHandler;
        PauseUI.SHOW_MAIN_MENU -= OnShowMainMenuHandler;
        EnemyManager.Generated -= OnEnemyGenerateHandler;
        GiveAwayWeapon.Collect -= OnGiveAwayWeaponCollect;
    }

    public int MaxQuiver
    {
        get
        {
            if (activeQuiver != null)
            {
                return activeQuiver.MaxQuiver;
            }

            return 0;
        }
    }
    public RectTransform HeadIcon
    {
        get
        {
            return headIcon;
        }
    }

    public RectTransform CoinsText
    {
        get
        {
            // Returns the coin icon, which GiveAwayWeapon uses as the target for flying coins.
            return coinIcon;
        }
    }

    public RectTransform PotionsText
    {
        get
        {
            return potionsIcon;
        }
    }
}

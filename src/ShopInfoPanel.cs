/*
 * Detail panel for the item picked in the shop grid. SlotsButton.Selected stores the category,
 * item name and slot, plays the item's DragonBones animation, fills the texts through ShowInfo and
 * chooses the visible buy and upgrade buttons through DisplayButton. The public OnBuyClick and
 * OnUpgradeClick route on the stored category to weapon or NPC handlers. Those handlers check
 * GameData.Instance.Coins, deduct the cost, change the item and refresh texts and buttons, or
 * raise NotEnoughCoins with a source tag. Several decisions read back displayed text: the
 * buyTitleText values Unlock and Max, and a buyCostText of 0, act as state flags.
 */
using DragonBones;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public delegate void ShopInfoPanelEvent(string from = null);

public class ShopInfoPanel : MonoBehaviour {

	[SerializeField]
    private RectTransform baseRect;
    
    #region Texts
    [SerializeField]
    protected Text titleText;

    [SerializeField]
    protected Text subTitleText;

    [SerializeField]
    protected Text quantityTitleText;

    [SerializeField]
    protected Text quantityText;

    [SerializeField]
    protected Text levelText;

    [SerializeField]
    protected Text descriptionText;

    [SerializeField]
    protected List<Animator> slots;
    #endregion

    #region Buttons
    [SerializeField]
    protected Button buyButton;

    [SerializeField]
    protected Button upgradeButton;
    #endregion

    /// <summary>
    /// 0 and 1 are weapons, 2 NPCs, 3 episodes; set only by OnSlotSelected and read by the click
    /// handlers.
    /// </summary>
    private int _categorie;
    private string _itemName;

    [SerializeField]
    protected Text buyTitleText, buyCostText, upgradeCostText;

    [SerializeField]
    private ShopUI _shopUI;

    /// <summary>
    /// Taken from the armature components on the first selection when left unassigned.
    /// </summary>
    [SerializeField]
    private DragonBones.Animation animator, effectAnimator;

    [SerializeField]
    private UnityArmatureComponent _armatureComponent, _effectArmatureComponent;

	/// <summary>
	/// The SlotsButton of the latest selection, told through OnWeaponUnlocked after a weapon or NPC
	/// unlock.
	/// </summary>
	private SlotsButton slot;

    /// <summary>
    /// Raised with a source tag of weapon_purchase, npc_purchase, weapon_upgrade or npc_upgrade;
    /// NotEnoughCoinsPopup shows itself on it.
    /// </summary>
    public static event ShopInfoPanelEvent NotEnoughCoins;

    private void Awake()
    {
        SlotsButton.Selected += OnSlotSelected;
    }

    /// <summary>
    /// The getter and setter act on different things: the getter reports activeSelf, while the
    /// setter never changes it. The setter only tweens baseRect's scale to 1, after a 0.1 second
    /// delay, or to 0, each over 0.25 seconds.
    /// </summary>
    public bool Activate
    {
        get
        {
            return gameObject.activeSelf;
        }

        set
        {
            if (value)
            {
                if (baseRect != null)
                    baseRect.DOScale(1f, 0.25f).SetEase(Ease.InOutExpo).SetDelay(0.1f);
            }
            else
            {
                if (baseRect != null)
                {
                    baseRect.DOScale(0f, 0.25f).SetEase(Ease.InOutExpo);
                }
            }
        }
    }

	private void OnSlotSelected(string itemName, int categorie, int index, SlotsButton slot)
	{
        if (animator == null)
            animator = _armatureComponent.armature.animation;

        if (effectAnimator == null)
        {
            effectAnimator = _effectArmatureComponent.armature.animation;
            // The effect armature is hidden when its animation is first fetched, until
            // PlayEffectUpgrade shows it.
            _effectArmatureComponent.gameObject.SetActive(false);
        }

        this.slot = slot;

        this._categorie = categorie;
        this._itemName = itemName;
        // Expects the armature to hold an animation named after the item.
        animator.Play(_itemName, -1);

        switch (categorie)
        {
            case 0:
            case 1:
                Weapon w = WeaponsManager.Instance.GetWeaponByName(itemName);
                bool isWeaponUnlocked = WeaponsManager.Instance.isUnlocked(w.Name);
                string weaponQuantity = w.Count.ToString();

                // Weapon Id 1 always gets the Bigger Clip label; other weapons read Buy when
                // unlocked and Unlock when not, and PurchaseWeapon later branches on that label.
                if (w.Id == 1)
                {
                    buyTitleText.text = "Bigger Clip";
                }
                else
                {
                    if (isWeaponUnlocked)
                        buyTitleText.text = "Buy";
                    else
                        buyTitleText.text = "Unlock";
                }

                // A locked weapon offers only its unlock price, with the upgrade cost zeroed.
                if (!isWeaponUnlocked)
                {
                    buyCostText.text = w.BuyCost.ToString();
                    upgradeCostText.text = "0";
                    DisplayButton(ButtonState.OnlyBuy);
                }
                else
                {
                    buyCostText.text = w.RequiredCoinsForAmmoCountChange.ToString();
                    upgradeCostText.text = w.RequiredCoinsForLevelupgrade.ToString();
                    ButtonState buttonState = ButtonState.Both;



                    // Cost 0 and upgradable gives OnlyUpgrade, cost 0 and not upgradable gives
                    // None, a nonzero cost and not upgradable gives OnlyBuy, and anything else
                    // gives Both. The text must read exactly 0 for a free cost to count.
                    if (buyCostText.text == "0" && !w.CanUpgradeLevel)
                        buttonState = ButtonState.None;
                    else if (buyCostText.text == "0" && w.CanUpgradeLevel)
                        buttonState = ButtonState.OnlyUpgrade;
                    else if (buyCostText.text != "0" && !w.CanUpgradeLevel)
                        buttonState = ButtonState.OnlyBuy;

                    DisplayButton(buttonState);


                }

                ShowInfo(categorie, itemName, w.SubTitle, weaponQuantity, w.CurrentLevel, w.Description);
                break;
            case 2:
                NPCCharacter npc = NPCManager.Instance.GetNpcCharacterByName(itemName);

                print("Level: " + npc.Level + ", buy cost: " + npc.BuyCost);

                bool isNPCUnlocked = NPCManager.Instance.isUnlocked(itemName);

                // BuyCost is both the unlock price and the per-level upgrade price; upgrades stop
                // once Level reaches 6, where the upgrade cost shows 0 and no button is shown.
                if (isNPCUnlocked)
                {

                    if (npc.Level < 6)
                    {
                        DisplayButton(ButtonState.OnlyUpgrade);
                        upgradeCostText.text = npc.BuyCost.ToString();
                    }
                    else
                    {
                        upgradeCostText.text = "0";
                        DisplayButton(ButtonState.None);
                    }
                }
                else
                {
                    buyTitleText.text = "Unlock";
                    buyCostText.text = npc.BuyCost.ToString();
                    DisplayButton(ButtonState.OnlyBuy);
                }
                // The -1 quantity is never displayed, because ShowInfo blanks the quantity fields
                // outside categories 0 and 1.
                ShowInfo(categorie, itemName, npc.SubTitle, "-1", npc.Level, npc.Description);
                break;
            case 3:
                break;
        }
    }

	/// <summary>
	/// Level is zero based on screen, so level 0 shows Level: 1. Slot i is lit when i &lt;= level:
	/// level 2 lights slots 0, 1 and 2 and leaves the rest dim.
	/// </summary>
	private void ShowInfo(int categorie, string title, string subTitle, string quantity, int level, string description)
	{
        titleText.text = title;
        subTitleText.text = subTitle;
        levelText.text = "Level: " + (level + 1);
        descriptionText.text = description;
		if (categorie == 0 || categorie == 1) {
			Weapon w = WeaponsManager.Instance.GetWeaponByName (_itemName);
			// For weapon Id 1 the quantity argument is ignored and TotalQuiver is shown under a
			// Quiver count heading.
			if (w.Id == 1) {
                quantityTitleText.text = "Quiver count";
                quantityText.text = w.TotalQuiver.ToString();
            }   
			else
            {
                quantityTitleText.text = "Quantity";
                quantityText.text = quantity;
            }
                
		} else {
			quantityTitleText.text = string.Empty;
			quantityText.text = string.Empty;
        }

        for (int i = 0; i < slots.Count; i++)
        {
            if (i <= level)
            {
                slots[i].Play("upgrade_slot_enabled");
            }
            else
            {
                slots[i].Play("upgrade_slot_disabled");
            }
        }
    }

	/// <summary>
	/// Plays the tap sound before routing, so it sounds even when the purchase is later refused.
	/// </summary>
	public void OnBuyClick()
    {
        SFXManager.Instance.PlaySoundTap();

        switch (_categorie)
        {
            case 0://main weapon
            case 1://ammo
                PurchaseWeapon();
                break;
            case 2://npcs
                PurchaseNPC();
                break;
            case 3://episods 
                PurchaseExtra();
                break;
        }
    }

    private void PlayEffect()
    {
        // Punches the character armature's scale for 0.2 seconds as purchase feedback.
        _armatureComponent.gameObject.transform.DOPunchScale(new Vector3(120, 120), 0.2f, 10, 1f);
    }

    private void PlayEffectUpgrade()
    {
        
        // Shows the effect armature hidden at selection and plays its animation once, alongside
        // the same punch as PlayEffect.
        _effectArmatureComponent.gameObject.SetActive(true);
        effectAnimator.Play("animtion0", 1);
        _armatureComponent.gameObject.transform.DOPunchScale(new Vector3(120, 120), 0.2f, 10, 1f);
    }

    private void PurchaseWeapon()
    {
        Weapon w = WeaponsManager.Instance.GetWeaponByName(_itemName);

        // The button label decides the action: Unlock pays BuyCost, Max does nothing, and any
        // other label buys more ammo.
        if (buyTitleText.text == "Unlock")
        {
            // Equal coins are enough: a BuyCost of 500 with 500 coins leaves 0 coins and unlocks
            // the weapon.
            if (w.BuyCost <= GameData.Instance.Coins)
            {
                GameData.Instance.Coins -= w.BuyCost;
                WeaponsManager.Instance.UnlockWeapons(w, true);
                // After unlocking, the label becomes Buy so the next click buys ammo, and the
                // costs and buttons are recomputed as in OnSlotSelected.
                buyTitleText.text = "Buy";
                ShowInfo(_categorie, _itemName, w.SubTitle, w.Count + "", w.CurrentLevel, w.Description);

                PlayEffect();

                buyCostText.text = w.RequiredCoinsForAmmoCountChange.ToString();
                upgradeCostText.text = w.RequiredCoinsForLevelupgrade.ToString();

                if (slot != null)
                    slot.OnWeaponUnlocked();

                ButtonState buttonState = ButtonState.Both;

                if (buyCostText.text == "0" && !w.CanUpgradeLevel)
                    buttonState = ButtonState.None;
                else if (buyCostText.text == "0" && w.CanUpgradeLevel)
                    buttonState = ButtonState.OnlyUpgrade;
                else if (buyCostText.text != "0" && !w.CanUpgradeLevel)
                    buttonState = ButtonState.OnlyBuy;

                DisplayButton(buttonState);
            }
            else
            {
                // A shortfall only logs and raises NotEnoughCoins; coins and weapon stay
                // unchanged.
                print("you need " + (w.BuyCost - GameData.Instance.Coins) + " more coins to buy this");

                if (NotEnoughCoins != null)
                    NotEnoughCoins("weapon_purchase");
            }
        }
        else
        {
            if (buyTitleText.text == "Max")
                return;

            if (w.RequiredCoinsForAmmoCountChange <= GameData.Instance.Coins)
            {
                GameData.Instance.Coins -= w.RequiredCoinsForAmmoCountChange;
                w.UpdateCount();

                // For weapon Id 1, a next price of 0 after UpdateCount switches the label to Max,
                // which stops later clicks at the check above.
                if (w.Id == 1)
                {
                    if (w.RequiredCoinsForAmmoCountChange == 0)
                    {
                        buyTitleText.text = "Max";
                    }
                    else
                        buyTitleText.text = "Bigger Clip";
                }
                else
                    buyTitleText.text = "Buy";

                buyCostText.text = w.RequiredCoinsForAmmoCountChange.ToString();

                ButtonState buttonState = ButtonState.Both;

                if (buyCostText.text == "0" && !w.CanUpgradeLevel)
                    buttonState = ButtonState.None;
                else if (buyCostText.text == "0" && w.CanUpgradeLevel)
                    buttonState = ButtonState.OnlyUpgrade;
                else if (buyCostText.text != "0" && !w.CanUpgradeLevel)
                    buttonState = ButtonState.OnlyBuy;

                DisplayButton(buttonState);

                ShowInfo(_categorie, _itemName, w.SubTitle, w.Count + string.Empty, w.CurrentLevel, w.Description);

            }
            else
            {
                print("you need " + (w.RequiredCoinsForAmmoCountChange - GameData.Instance.Coins) + " more coins to buy this");

                if (NotEnoughCoins != null)
                    NotEnoughCoins("weapon_purchase");
            }
        }
    }

    private void PurchaseNPC()
    {

        NPCCharacter npc = NPCManager.Instance.GetNpcCharacterByName(_itemName);
        // The buy button is shown for an NPC only while it is locked; after unlocking,
        // ParseData(1) refreshes the manager's NPC data and the panel switches to upgrade.
        if(npc.BuyCost <= GameData.Instance.Coins)
        {
            GameData.Instance.Coins -= npc.BuyCost;
            NPCManager.Instance.UnlockNPC(_itemName, true);
            NPCManager.Instance.ParseData(1);

			if (slot != null)
				slot.OnWeaponUnlocked ();
						
			PlayEffect();

            upgradeCostText.text = npc.BuyCost.ToString();
            DisplayButton(ButtonState.OnlyUpgrade);
        }  
        else
        {
            if (NotEnoughCoins != null)
                NotEnoughCoins("npc_purchase");

            print("need more " + (npc.BuyCost - GameData.Instance.Coins) + " coins to purchase");
        }
    }

    private void PurchaseExtra()
    {

    }

    /// <summary>
    /// Routes the same way as OnBuyClick, also after the tap sound.
    /// </summary>
    public void OnUpgradeClick()
    {
        SFXManager.Instance.PlaySoundTap();
        switch (_categorie)
        {
            case 0://main weapon
            case 1://ammo
                UpgradeWeapon();
                break;
            case 2://npcs
                UpgradeNPC();
                break;
            case 3://episods 
                UpgradeExtra();
                break;
        }
    }

    private void UpgradeWeapon()
    {
        Weapon w = WeaponsManager.Instance.GetWeaponByName(_itemName);

        // Pays the level price, raises CurrentLevel and re-reads the upgrade price for the new
        // level before recomputing the buttons.
        if (w.RequiredCoinsForLevelupgrade <= GameData.Instance.Coins)
        {
            GameData.Instance.Coins -= w.RequiredCoinsForLevelupgrade;
            w.CurrentLevel++;
			PlayEffectUpgrade();
            string quantity = w.Count.ToString();
            if (w.Id == 1)
            {
                // The ∞ quantity for weapon Id 1 is replaced by TotalQuiver inside ShowInfo.
                quantity = "∞";
            }
            upgradeCostText.text = w.RequiredCoinsForLevelupgrade.ToString();

            ShowInfo(_categorie, _itemName, w.SubTitle, quantity, w.CurrentLevel, w.Description);

            ButtonState buttonState = ButtonState.Both;

            if (buyCostText.text == "0" && !w.CanUpgradeLevel)
                buttonState = ButtonState.None;
            else if (buyCostText.text == "0" && w.CanUpgradeLevel)
                buttonState = ButtonState.OnlyUpgrade;
            else if (buyCostText.text != "0" && !w.CanUpgradeLevel)
                buttonState = ButtonState.OnlyBuy;

            DisplayButton(buttonState);

        }
        else
        {
            if (NotEnoughCoins != null)
                NotEnoughCoins("weapon_upgrade");
            print("need more coins: " + (w.RequiredCoinsForLevelupgrade - GameData.Instance.Coins));
        }
        // Runs whether or not the upgrade was paid for, refreshing the ammo price text.
        buyCostText.text = w.RequiredCoinsForAmmoCountChange.ToString();
    }

    private void UpgradeNPC()
    {
        NPCCharacter npc = NPCManager.Instance.GetNpcCharacterByName(_itemName);
        print("Level: " + npc.Level + ", buy cost: " + npc.BuyCost);

        // Example: an NPC at Level 5 with enough coins goes to 6, shows Level: 7 and loses the
        // upgrade button.
        if (npc.BuyCost <= GameData.Instance.Coins)
        {
            GameData.Instance.Coins -= npc.BuyCost;


            npc.Level++;
            PlayEffectUpgrade();

            // Reparsed after the level change; ShowInfo blanks the ∞ quantity for NPCs.
            NPCManager.Instance.ParseData(1);
            ShowInfo(_categorie, _itemName, npc.SubTitle, "∞", npc.Level, npc.Description);

            if (npc.Level < 6)
            {
                DisplayButton(ButtonState.OnlyUpgrade);
                upgradeCostText.text = npc.BuyCost.ToString();

            }
            else
            {
                upgradeCostText.text = "0";
                DisplayButton(ButtonState.None);
            }

        }
        else
        {
            if (NotEnoughCoins != null)
                NotEnoughCoins("npc_upgrade");
            print("need more " + (npc.BuyCost - GameData.Instance.Coins) + " coins to purchase");
        }
    }

    /// <summary>
    /// Each state tweens both buttons to fixed anchored positions at y -207 and then sets which
    /// ones are active. A lone visible button is centred at x 0, a pair sits at -147 and 147, and
    /// hidden buttons still move to their side positions.
    /// </summary>
    private void DisplayButton(ButtonState buttonState)
    {
        switch (buttonState)
        {
            case ButtonState.None:
                buyButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-147, -207), 0.25f, false);
                upgradeButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(147, -207), 0.25f, false);
                buyButton.gameObject.SetActive(false);
                upgradeButton.gameObject.SetActive(false);
                break;
            case ButtonState.OnlyBuy:
                buyButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -207), 0.25f, false);
                upgradeButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(147, -207), 0.25f, false);
                buyButton.gameObject.SetActive(true);
                upgradeButton.gameObject.SetActive(false);
                break;
            case ButtonState.OnlyUpgrade:
                buyButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-147, -207), 0.25f, false);
                upgradeButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -207), 0.25f, false);
                buyButton.gameObject.SetActive(false);
                upgradeButton.gameObject.SetActive(true);

                break;
            case ButtonState.Both:
                buyButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-147, -207), 0.25f, false);
                upgradeButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(147, -207), 0.25f, false);
                buyButton.gameObject.SetActive(true);
                upgradeButton.gameObject.SetActive(true);
                break;

        }
	}


	private void UpgradeExtra()
    {

    }

    private void RemoveEvent()
    {
        SlotsButton.Selected -= OnSlotSelected;
    }

    /// <summary>
    /// Unsubscribes from the static Selected event so a destroyed panel is no longer called.
    /// </summary>
    private void OnDestroy()
    {
        RemoveEvent();
    }

    /// <summary>
    /// Which of the buy and upgrade buttons DisplayButton shows.
    /// </summary>
    public enum ButtonState
    {
        OnlyBuy, OnlyUpgrade, Both, None
    }

}

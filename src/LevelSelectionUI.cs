/*
 * Drives the scrolling level map. It collects the node views under the world object, loads node
 * data, works out how far the player has reached and scrolls there, and keeps the coin and potion
 * counters in step with game data. Initialize wires the buttons and data events once, and Show
 * then rebuilds the node list and layout each time it runs. The next and previous buttons scroll
 * three nodes at a time and are enabled or disabled from the content's x position, with -7050 as
 * the far limit.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public delegate void LevelSelectionUIEvent(Node node = null);
public class LevelSelectionUI : MonoBehaviour {

    public static event LevelSelectionUIEvent WheelOfFortuneDisplay;

	[SerializeField]
	private RectTransform Content;

	[SerializeField]
	private RectTransform world;

	[SerializeField]
	private List<NodeUI> nodeUI;

	private RootUI rootUI;
    [SerializeField]
    private Button bonusLevels;
    [SerializeField]
    private Button shopButton, addCoins, addMilks;
    [SerializeField]
    private Button next, previous, bonus;

    /// <summary>
    /// Index that scrolling is based on. ParseNodes sets it to the first locked node's Id minus 3.
    /// </summary>
    [SerializeField]
    private int currentLevel = -1;

    [SerializeField]
    private Text coinsText, potionsText;

    [SerializeField]
    private RectTransform shadow;

    [SerializeField]
    private int gap = 450;

    private float time = 0.5f;

    public void Initialize(RootUI rootUI){

        this.rootUI = rootUI;
        next.onClick.AddListener(OnNextNodeAddHandler);
        previous.onClick.AddListener(OnPreviousNodeAddHandler);
        bonus.onClick.AddListener(OnBonusButtonHandler);
        GameData.CoinsChanged += OnCoinsChangedHandler;
        GameData.PotionsChanged += OnPotionsChangedHandler;
    }

	private void OnCoinsChangedHandler(int coins){
		
		// The displayed text must parse as an integer. The counter animates with scrambled digits
		// only when the value differs, so repeated calls with the same value do nothing.
		if(coinsText != null && int.Parse(coinsText.text) != coins){
            coinsText.DOText(coins.ToString(), 0.25f, false, ScrambleMode.Numerals);
		}
	}
    private void OnPotionsChangedHandler(int potions){
		
		if(potionsText != null && int.Parse(potionsText.text) != potions){
            potionsText.DOText(potions.ToString(), 0.25f, false, ScrambleMode.Numerals);
		}
	}

    private void OnBonusButtonHandler()
    {
    }

    /// <summary>
    /// Each tap scrolls left by three nodes: with gap 450 that is 1350 units, over 0.5 seconds. A
    /// scroll still running is first finished, so a quick second tap goes on from its end.
    /// </summary>
    private void OnNextNodeAddHandler()
    {
        SFXManager.Instance.PlaySoundTap();
        // Completing the running tween also runs its OnComplete, so the interactable check below
        // sees the button states for the finished position.
        Content.DOKill(true);
        if (!next.interactable)
            return;
        Content.DOAnchorPosX(Content.anchoredPosition.x - 3 * gap, time).OnComplete(() => {

            previous.interactable = Content.anchoredPosition.x < 0f;
            // Next stays enabled down to -7050. Starting from 0, taps reach -1350, -2700, -4050,
            // -5400 and -6750 with next still on, and the tap to -8100 turns it off.
            next.interactable = Content.anchoredPosition.x >= -7050f;
        });
    }

    private void OnPreviousNodeAddHandler()
    {
        SFXManager.Instance.PlaySoundTap();
        Content.DOKill(true);
        if (!previous.interactable)
            return;
        Content.DOAnchorPosX(Content.anchoredPosition.x + 3 * gap, time).OnComplete(() => {
            
            previous.interactable = Content.anchoredPosition.x < 0f;
            next.interactable = Content.anchoredPosition.x >= -7050f;
        });
    }

	private void InitializeUI()
	{

		if(Content == null)
		{
			Content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
		}
		if(world == null)
		{
			world = Content.transform.Find("World").GetComponent<RectTransform>();
		}

		GetNodes();
        InitializeNodeData();
		ParseNodes();

        if (currentLevel >= 2)
        {
            // Scrolls to the reached level at gap units per level, so currentLevel 3 moves to
            // -1350. Below 2 the content keeps its position.
            Content.DOAnchorPosX(-currentLevel * gap, time);
        }

        OnCoinsChangedHandler(GameData.Instance.Coins);
        OnPotionsChangedHandler(GameData.Instance.Potions);

        int reachedLevel = currentLevel + 2;
        // Bonus levels unlock once currentLevel + 2 reaches the threshold. With currentLevel 3,
        // reachedLevel is 5.
        bonusLevels.interactable = reachedLevel >= GameData.Instance.BonusUnlocksAtLevel;

        if(shadow != null)
        {
            // The width shrinks by 450 per level from 11850, so currentLevel 3 gives 10500.
            shadow.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 11850 - currentLevel * 450);
        }

        print(string.Format("LevelSelectionUI -> InitializeUI :: currentLevel: {0}, anchor:: {1}", currentLevel, Content.anchoredPosition.x));

        // These use the position the scroll tween above ends at.
        float x = currentLevel >= 2 ? -currentLevel * gap : Content.anchoredPosition.x;
        previous.interactable = x < 0f;
        next.interactable = x >= -7050f;
    }

	private void GetNodes()
	{

		// Rebuilt on every Show from the direct children of world that carry a NodeUI, in child
		// order.
		nodeUI = new List<NodeUI> ();
		foreach(Transform child in world)
		{
			NodeUI nodeUI = child.GetComponent<NodeUI> ();
			if(nodeUI != null)
			{
				this.nodeUI.Add (nodeUI);
			}
		}
	}
    private void InitializeNodeData(){
		NodesManager.Instance.ParseData ();
    }
	private void ParseNodes()
	{
		// Needs at least one node in NodesManager, and at least as many nodes as node views,
		// because views are paired with nodes by index.
		int size = nodeUI.Count;

        Node node;
		// With every node unlocked, the map counts as reached up to the last one.
		currentLevel = NodesManager.Instance.Nodes[NodesManager.Instance.Nodes.Count - 1].Id - 2;
		for(int i = 0 ; i < NodesManager.Instance.Nodes.Count ; i++)
		{
            node = NodesManager.Instance.Nodes[i];
			if(node.Locked)
			{
                // For example, a first locked node with Id 6 gives currentLevel 3.
                currentLevel = node.Id-3;
                break;
			}
		}
		for(int i = 0 ; i < size ;i++)
		{
            node = NodesManager.Instance.Nodes[i];
			this.nodeUI [i].Initialize (node);
		}
	}
	public void Show()
	{

		this.gameObject.SetActive (true);
		InitializeUI ();
	}
    public void ShowWheelOfFortune(){
        if(WheelOfFortuneDisplay != null)
        {
            // Raised with a null node.
            WheelOfFortuneDisplay(null);
        }
    }

	public void Hide()
	{

		this.gameObject.SetActive (false);
    }
    private void OnDestroy(){
        next.onClick.RemoveListener(OnNextNodeAddHandler);
        previous.onClick.RemoveListener(OnPreviousNodeAddHandler);
        bonus.onClick.RemoveListener(OnBonusButtonHandler);
        GameData.CoinsChanged -= OnCoinsChangedHandler;
        GameData.PotionsChanged -= OnPotionsChangedHandler;
    }
}

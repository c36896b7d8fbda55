/*
 * A HUD card that charges toward an NPC's cost and spawns that NPC when clicked. Setting Activate
 * on an inactive card finds its child UI, looks up the character by the object's name, resets the
 * charge and subscribes to the shared click event. Fill then adds points and animates the gray
 * overlay down. On a spawn, every subscribed card, including the clicked one, subtracts the spent
 * cost from its own charge.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public delegate void NPCCardEvent (string objectName, int cost, NPCCard source);

public class NPCCard : MonoBehaviour
{
	[SerializeField]
	Image
		fillImage;
	[SerializeField]
	Text
		textValue;

	// INPC_Character data based on npc name.
	INPCCharacter myChar;
	float currentFill;
	Button button;

	public NPCHudUI npcHud;

	public static event NPCCardEvent NPCCard_Clicked;

	void Awake ()
	{
		gameObject.SetActive (false);
	}

	public void DispatchEvent ()
	{
		// Clicks do nothing until the charge covers the cost; the event is raised before the NPC
		// is generated.
		if (currentFill >= myChar.Cost) {
			string objectName = gameObject.name;
			if (NPCCard_Clicked != null) {
				NPCCard_Clicked (objectName, myChar.Cost, this);
			}

			BitStrap.Singleton<NPCManager>.Instance.Generate (objectName);
		}
	}

	void OnNPCCardClickedHandler (string objectName, int cost, NPCCard source)
	{
		if (fillImage != null) {
			// Each card pays the clicked card's cost, not its own: a charge of 5 minus a cost of 3
			// leaves 2.
			currentFill -= cost;

			if (currentFill <= 0) {
				currentFill = 0;
				button.interactable = false;
			}
			// The overlay shows the missing share: cost 4 with a charge of 3 gives 0.25.
			float fillAmount = 1 - (currentFill / myChar.Cost);

			fillImage.DOKill ();
			fillImage.fillAmount = fillAmount;

			print (gameObject.name + ", CurrentMilkProgress = " + npcHud.CurrentMilkProgress +
			"my cost = " + myChar.Cost + ", cost of other = " + cost
			+ "fillAmount = " + fillAmount + ", current fill = " + currentFill);
		}
	}

	// Fill the npc type i.e. increase its holding capacity
	// Automatic fill is taking place when player in running.
	public void Fill (int elixierPoints = 1)
	{
		if (!Activate) {
			return;
		}
		currentFill += elixierPoints;
        // With ElixierOnEnemy set, currentFill is capped at ElixierFillTime.
        if (GameData.Instance.ElixierOnEnemy && currentFill >= GameData.Instance.ElixierFillTime)
        {
            currentFill = GameData.Instance.ElixierFillTime;
        }

		// Any fill makes the button clickable, but DispatchEvent still checks the cost.
		button.interactable = true;

		float fillAmount = 1 - (currentFill / myChar.Cost);

		fillImage.DOKill ();
		fillImage.DOFillAmount (fillAmount, 0.2f).SetEase (Ease.Linear);

	}

	public bool Activate {
		set {
			// Setup runs only while the card is inactive, so setting this on an active card does
			// nothing.
			if (!gameObject.activeSelf) {
				fillImage = transform.Find ("grayScale").GetComponent<Image> ();
				textValue = transform.Find ("Text").GetComponent<Text> ();
				button = GetComponent<Button> ();

				myChar = BitStrap.Singleton<NPCManager>.Instance.GetNpcCharacterByName (name);
				textValue.text = myChar.Cost.ToString ();
				currentFill = 0;
				float fillAmount = 1 - (currentFill / myChar.Cost);

				fillImage.DOKill ();
				fillImage.DOFillAmount (fillAmount, 0.2f).SetEase (Ease.Linear);
				button.interactable = false;
				
				gameObject.SetActive (value);

				NPCCard_Clicked += OnNPCCardClickedHandler;
			}
		}
		get {
			return gameObject.activeSelf;
		}
	}

	// This is for NPCCards, we need to remove only thos cards who are hit, keeping others intact.
	public void Reset ()
	{
		// Zeroes the charge and shows the overlay fully gray without animating; the character and
		// the subscription stay as they were.
		fillImage = transform.Find ("grayScale").GetComponent<Image> ();
		button = GetComponent<Button> ();

		currentFill = 0;

		fillImage.DOKill ();
		fillImage.fillAmount = 1f;
		button.interactable = false;
	}

	//Clean Up
	void OnDestroy ()
	{
		// The event is static, so without this a destroyed card would stay subscribed.
		NPCCard_Clicked -= OnNPCCardClickedHandler;
	}
}

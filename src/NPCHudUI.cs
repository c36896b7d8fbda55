using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The NPC HUD: one NPCCard per ally. The cards of unlocked allies fill with elixir over time, or
/// by the kills' elixir points when GameData.ElixierOnEnemy is set; a full card summons its ally.
/// </summary>
public class NPCHudUI : MonoBehaviour
{
	[SerializeField]
	List<NPCCard> cards;

	// Seconds between two automatic fills of one elixir point.
	[SerializeField]
	float fillInterval = 1f;

	float currentMilkProgress;
	bool paused;
	Tutorial tutorial;
	NPCCard tutorialCard;

	void Awake ()
	{
		NPCCard.NPCCard_Clicked += OnNPCCardClickedHandler;
		HudUI.GAME_PAUSED += OnGamePausedHandler;
		PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
		CardFoundHandler.GAME_PAUSED += OnCardFoundHandler;
		// Leaving or replaying a round from the pause popup empties the cards.
		PauseUI.SHOW_MAIN_MENU += Hide;
		PauseUI.REPLAY += Hide;
	}

	/// <summary>Elixir gathered since the HUD was shown.</summary>
	public float CurrentMilkProgress { get { return currentMilkProgress; } }

	public void Show ()
	{
		foreach (NPCCard card in cards) {
			if (NPCManager.Instance.isUnlocked (card.name)) {
				card.Activate = true;
			}
		}
		tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById (4);
		StopCoroutine ("FillOverTime");
		StartCoroutine ("FillOverTime");
	}

	public void Hide ()
	{
		StopCoroutine ("FillOverTime");
		foreach (NPCCard card in cards) {
			card.Reset ();
		}
		currentMilkProgress = 0;
		paused = false;
		tutorial = null;
		tutorialCard = null;
	}

	/// <summary>A kill's elixir points; cards fill this way only when ElixierOnEnemy is set.</summary>
	public void Fill (int elixierPoints)
	{
		if (GameData.Instance.ElixierOnEnemy) {
			FillCards (elixierPoints);
		}
	}

	IEnumerator FillOverTime ()
	{
		while (true) {
			yield return new WaitForSeconds (fillInterval);
			if (!paused && !GameData.Instance.ElixierOnEnemy) {
				FillCards (1);
			}
		}
	}

	void FillCards (int points)
	{
		currentMilkProgress += points;
		foreach (NPCCard card in cards) {
			card.Fill (points);
		}
	}

	/// <summary>
	/// Tutorial hint 4 points at the first card that shows full (no grey left).
	/// </summary>
	void Update ()
	{
		if (tutorial == null || tutorialCard != null) {
			return;
		}
		foreach (NPCCard card in cards) {
			if (card.Activate && card.GetComponent<Button> ().interactable
			    && card.transform.Find ("grayScale").GetComponent<Image> ().fillAmount <= 0f) {
				tutorialCard = card;
				TutorialHandler.Instance.DisplayUI (4, card.transform.position);
				return;
			}
		}
	}

	void OnNPCCardClickedHandler (string objectName, int cost, NPCCard source)
	{
		if (tutorialCard != null && source == tutorialCard) {
			TutorialHandler.Instance.Complete (4);
			tutorial = null;
			tutorialCard = null;
		}
	}

	void OnGamePausedHandler ()
	{
		paused = true;
	}

	void OnGameUnPausedHandler ()
	{
		paused = false;
	}

	void OnCardFoundHandler (bool cardPaused)
	{
		paused = cardPaused;
	}

	void OnDestroy ()
	{
		NPCCard.NPCCard_Clicked -= OnNPCCardClickedHandler;
		HudUI.GAME_PAUSED -= OnGamePausedHandler;
		PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
		CardFoundHandler.GAME_PAUSED -= OnCardFoundHandler;
		PauseUI.SHOW_MAIN_MENU -= Hide;
		PauseUI.REPLAY -= Hide;
	}
}

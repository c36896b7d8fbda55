using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offered when the player dies: yes pays AttemptCount * 2 + 1 potions and goes on with the round,
/// no loses it.
/// </summary>
public class RevivePopup : PopupBase {

	[SerializeField]
	private Button yes, no;

	[SerializeField]
	private Text costText;

	private MainChar mainChar;

	private int cost;

	protected override void InitializeEvents ()
	{
		base.InitializeEvents ();

		yes.onClick.AddListener (OnYesHandler);
		no.onClick.AddListener (OnNoHandler);
	}

	public void Offer (MainChar mainChar)
	{
		this.mainChar = mainChar;
		cost = mainChar.AttemptCount * 2 + 1;

		if (costText != null) {
			costText.text = cost.ToString ();
		}

		Show ();
	}

	/// <summary>
	/// Yes stays off when the potions do not cover the cost.
	/// </summary>
	protected override void Shown ()
	{
		base.Shown ();
		yes.interactable = GameData.Instance.Potions >= cost;
	}

	private void OnYesHandler ()
	{
		SFXManager.Instance.PlaySoundTap ();
		Hide ();

		GameData.Instance.Potions -= cost;
		mainChar.AttemptCount++;
		mainChar.HandlePotionResponse (true);
	}

	private void OnNoHandler ()
	{
		SFXManager.Instance.PlaySoundTap ();
		Hide ();

		mainChar.HandlePotionResponse (false);
	}

	protected override void RemoveEvents ()
	{
		base.RemoveEvents ();

		yes.onClick.RemoveListener (OnYesHandler);
		no.onClick.RemoveListener (OnNoHandler);
	}
}

using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The scene's root script: sets up the menus and popups, starts a round for the level picked on
/// the map, and records the round's end before the map shows again.
/// </summary>
public class RootUI : MonoBehaviour {

	public static int selectedLevel;
	public static bool cleared;

	[SerializeField]
	private MainMenuUI mainMenuUI;

	[SerializeField]
	private LevelSelectionUI levelSelectionUI;

	[SerializeField]
	private GameInit gameInit;

	[SerializeField]
	private List<PopupBase> popups;

	[SerializeField]
	private RevivePopup revivePopup;

	[SerializeField]
	private GameObject roundInfo;

	[SerializeField]
	private Text roundTitle, roundDescription;

	[SerializeField]
	private float roundInfoTime = 2.5f;

	void Start ()
	{
		BonusDaysData.Instance.Initialize ();
		mainMenuUI.Initialize (this);
		levelSelectionUI.Initialize (this);
		levelSelectionUI.Show ();

		foreach (PopupBase popup in popups) {
			popup.Initialize (this);
		}

		NodeUI.LEVEL_SELECTED += OnLevelSelectedHandler;
		PauseUI.SHOW_SETTING_MENU += OnShowSettingMenuHandler;
		MainChar.GameWin += OnGameWinHandler;
		MainChar.GameLose += OnGameLoseHandler;
		MainChar.GamePotion += OnGamePotionHandler;

		SoundManager.Instance.PlayState (SoundManager.State.Menu);
	}

	private void OnLevelSelectedHandler (Node node)
	{
		selectedLevel = node.Id;
		cleared = node.Cleared;

		levelSelectionUI.Hide ();
		gameInit.StartRound ();
	}

	/// <summary>
	/// The main menu opens over the pause popup; its start button closes it again.
	/// </summary>
	private void OnShowSettingMenuHandler ()
	{
		mainMenuUI.Show ();
	}

	/// <summary>
	/// Shows the selected level's title and description for a moment at the start of a round.
	/// </summary>
	public void ShowRoundInfo ()
	{
		Node node = NodesManager.Instance.GetNodeById (selectedLevel);
		roundTitle.text = node.Title;
		roundDescription.text = node.Description;
		roundInfo.SetActive (true);

		StopCoroutine ("HideRoundInfo");
		StartCoroutine ("HideRoundInfo");
	}

	private IEnumerator HideRoundInfo ()
	{
		yield return new WaitForSeconds (roundInfoTime);
		roundInfo.SetActive (false);
	}

	public void ShowMainMenu ()
	{
		levelSelectionUI.Show ();
		SoundManager.Instance.PlayState (SoundManager.State.Menu);
	}

	/// <summary>
	/// The round's coins and the end bonus (x coins, y stars for the health left) are kept, and the
	/// level is stored as cleared, which unlocks the next one.
	/// </summary>
	private void OnGameWinHandler (MainChar mainChar)
	{
		Node node = NodesManager.Instance.GetNodeById (selectedLevel);
		Vector2 bonus = node.RoundEndData.GetBonusCoins (mainChar.TotalHealth);

		GameData.Instance.Coins += mainChar.RoundCoins + (int)bonus.x;
		NodesManager.Instance.ClearNode (selectedLevel, (int)bonus.y, true);

		levelSelectionUI.Show ();
	}

	/// <summary>
	/// The round's coins are kept; the play is counted with the node's own stars and clear, so an
	/// earlier clear is not lost.
	/// </summary>
	private void OnGameLoseHandler (MainChar mainChar)
	{
		Node node = NodesManager.Instance.GetNodeById (selectedLevel);

		GameData.Instance.Coins += mainChar.RoundCoins;
		NodesManager.Instance.ClearNode (selectedLevel, node.StarRating, node.Cleared);

		levelSelectionUI.Show ();
	}

	private void OnGamePotionHandler (MainChar mainChar)
	{
		revivePopup.Offer (mainChar);
	}

	void OnDestroy ()
	{
		NodeUI.LEVEL_SELECTED -= OnLevelSelectedHandler;
		PauseUI.SHOW_SETTING_MENU -= OnShowSettingMenuHandler;
		MainChar.GameWin -= OnGameWinHandler;
		MainChar.GameLose -= OnGameLoseHandler;
		MainChar.GamePotion -= OnGamePotionHandler;
	}
}

/*
 * Pause popup that opens when the HUD raises GAME_PAUSED. Once its closing animation finishes, it
 * raises the event matching the button that closed it. Each handler records lastAction before
 * calling Hide, and Closed, which the base calls after the close, dispatches on that value.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public delegate void PauseUIEvent();

public class PauseUI : PopupBase {

    public static event PauseUIEvent GAME_UN_PAUSED;
    public static event PauseUIEvent REPLAY;
    public static event PauseUIEvent SHOW_SETTING_MENU;
	public static event PauseUIEvent SHOW_MAIN_MENU;

	protected override void InitializeEvents()
	{
		
		HudUI.GAME_PAUSED += ShowPopup;
	}

	private void ShowPopup()
	{
        Show();
		// Plays the popup's animations at double speed.
		animator.timeScale = 2;
	}

    protected override void Shown(){
        base.Shown();
        // The first button is usable only once the node with Id 1 has been cleared.
        buttons[0].interactable = NodesManager.Instance.GetNodeById(1).Cleared;
    }

    public void HideUI()
    {
		lastAction = "unpause";
        Hide();
    }

    public void Replay()
    {
        lastAction = "replay";
        Hide();
    }

    public void Settings()
    {
		// Settings raises its event without hiding, so the popup stays open and Closed doesn't run
		// for this action.
		lastAction = "settings";
		SFXManager.Instance.PlaySoundTap();

        if(SHOW_SETTING_MENU !=null)
        {
            SHOW_SETTING_MENU();
        }
    }

    public void ShowLevelSelection()
    {
        lastAction = "level_selection";
        Hide();
    }

	protected override void Closed(){
		
        base.Closed();
        switch (lastAction)
        {
            case "unpause":
				SFXManager.Instance.PlaySoundTap();
                if (GAME_UN_PAUSED != null)
                {
                    GAME_UN_PAUSED();
                }
                break;
            case "replay":
				SFXManager.Instance.PlaySoundTap();
                if (REPLAY != null)
                {
                    REPLAY();
                }
                break;
            case "level_selection":
				SFXManager.Instance.PlaySoundTap();
				if (SHOW_MAIN_MENU != null)
				{
					SHOW_MAIN_MENU();
				}
				// Returning to level selection both raises the event and tells the root UI
				// directly.
				if(rootUI != null)
				{
					rootUI.ShowMainMenu();
				}
                break;
        }
	}

	protected override void RemoveEvents()
	{
		base.RemoveEvents();
		HudUI.GAME_PAUSED -= ShowPopup;
	}
}

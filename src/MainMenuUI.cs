/*
 * Drives the main menu panel. Initialize loads game data, copies the stored sound settings into
 * the two toggles, starts both audio managers and requests billing products, whose result is only
 * logged. The hack flag is held up while the toggles are set in code, so their change callbacks do
 * not write back to GameData. Hide fades the background, then moves the panel off-screen and
 * deactivates it; Show reactivates it and fades the background back in.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class MainMenuUI : MonoBehaviour
{
	[SerializeField]
	UnityEngine.UI.Image background;

	[SerializeField]
	RectTransform rectTrans;

	[SerializeField]
	RootUI rootUI;

	[SerializeField]
	Toggle sfx;

	[SerializeField]
	Toggle music;

	[SerializeField]
	Button start;

	//	do hack becasue setting on toggle triggers value change even if at the time of set unchanged
	[SerializeField]
	bool hack = true; // do not the inital on set trigger

	public MainMenuUI ()
	{
	}

	public void Initialize (RootUI rootUI)
	{
		this.rootUI = rootUI;
		
		GameData.Instance.Initialize ();

		TutorialHandler.Instance.Initialize ();

		hack = true;

		if (sfx != null)
			sfx.isOn = GameData.Instance.IsSfxOn;

		if (music != null)
			music.isOn = GameData.Instance.IsSoundOn;

		// Cleared only after both toggles are set; from here on, the toggle handlers save user
		// changes.
		hack = false;

		SoundManager.Instance.PlayBackgroundMusic (GameData.Instance.IsSoundOn);
		SFXManager.Instance.PlayBackgroundMusic (GameData.Instance.IsSfxOn);

		RequestBillingProducts ();
	}

	public void RequestBillingProducts ()
	{
		NPBinding.Billing.RequestForBillingProducts (NPSettings.Billing.Products);
	}

	void OnEnable ()
	{
		// Subscribed only while enabled, so a billing reply that arrives while the menu is
		// disabled is not logged.
		Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
	}

	void OnDisable ()
	{
		Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;

	}

	void OnDidFinishProductsRequest (BillingProduct[] _regProductsList, string _error)
	{
		if (_error != null) {
            ConsoleApp.LogError ("Something went wrong with billing");
		} else {
            ConsoleApp.Log ("Products recieved, ready for purchase!");
		}
	}

	public void OnSfxUpdate ()
	{
		if (sfx != null && !hack) {
			GameData.Instance.IsSfxOn = sfx.isOn;
		}

		// Playback is refreshed from the stored setting even while hack is set, so audio stays in
		// step without saving anything.
		SFXManager.Instance.PlayBackgroundMusic (GameData.Instance.IsSfxOn);
	}

	public void OnMusicUpdate ()
	{
		if (music != null && !hack) {
			GameData.Instance.IsSoundOn = music.isOn;
		}

		SoundManager.Instance.PlayBackgroundMusic (GameData.Instance.IsSoundOn);
	}

	public void OnMainMenuStart ()
	{
		if (rootUI != null) {
			Hide ();
		}
	}

	void Awake ()
	{
		background = GetComponent<UnityEngine.UI.Image> ();
		rectTrans = GetComponent<RectTransform> ();
	}

	public void Show ()
	{
		gameObject.SetActive (true);
		rectTrans.DOAnchorPosX (0, 0);
		background.DOFade (0.7f, 0.5f);
	}

	public void Hide ()
	{
		if (background != null) {
			background.DOFade (0f, 0.25f).OnComplete (MoveBG);
		}
	}

	void MoveBG ()
	{
		// Runs after the fade; the zero duration makes the move instant, and the object is then
		// deactivated.
		rectTrans.DOAnchorPosX (-1500, 0).OnComplete (DisableMe);
	}

	void DisableMe ()
	{
		gameObject.SetActive (false);
	}
}

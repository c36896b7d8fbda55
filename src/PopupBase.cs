/*
 * Base for animated popups. It moves the popup on screen, plays an open animation and reveals its
 * buttons; on hide it reverses this, then moves the popup off screen and deactivates it. With a
 * DragonBones armature, the open, stay and close states drive these steps through LOOP_COMPLETE
 * events, and without one, background fades drive them. Subclasses hook in through
 * InitializeEvents, UpdateDatabase, Shown, Closed and the state-start methods, and they set
 * lastAction so Closed can tell why the popup closed.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using DragonBones;
using System;

public class PopupBase : MonoBehaviour {

    [Header("Common Settings")]
    [SerializeField]
    protected Image background;
    protected Image backgroundImage;
    [SerializeField]
    protected RectTransform rectTrans;

	[SerializeField]
	protected DragonBones.Animation animator;

	[SerializeField]
	protected UnityArmatureComponent _armatureComponent;

	[SerializeField]
	protected RootUI rootUI;

	[SerializeField]
	protected List<Button> buttons;

    [SerializeField]
	protected List<Toggle> toggles;

    [SerializeField]
    protected List<UnityEngine.Transform> extraHidingPool;

	/// <summary>
	/// Set by subclasses before Hide and read in Closed. Awake resets it to empty.
	/// </summary>
	protected string lastAction;

	public string openingState = "open";
	public string closingState = "close";
	public string stayState = "stay";

    protected string targetAction;

    protected virtual void Awake(){
        _armatureComponent = GetComponentInChildren<UnityArmatureComponent>();
        background = GetComponent<Image>();
        rectTrans = GetComponent<RectTransform>();

        // Filled from direct children only when no list is assigned.
        if (buttons == null)
        {
            buttons = new List<Button>();
            foreach (UnityEngine.Transform child in transform)
            {
                Button button = child.GetComponent<Button>();
                if (button != null)
                {
                    buttons.Add(button);
                }
            }
        }
        if(toggles == null)
        {
            toggles = new List<Toggle>();
            foreach (UnityEngine.Transform child in transform)
            {
                Toggle toggle = child.GetComponent<Toggle>();
                if (toggle != null)
                {
                    toggles.Add(toggle);
                }
            }
        }

		InitializeEvents ();
        // Buttons start scaled to zero and non-interactable until the popup has opened.
        DisplayButtons(false, 0);

        lastAction = string.Empty;
    }

    protected virtual void UpdateDatabase(){
        
    }

	public void Initialize(RootUI rootUI){

        this.rootUI = rootUI;
        // Parks the popup 1500 units to the left and deactivates it once the zero-length move
        // completes.
        rectTrans.DOAnchorPosX(-1500,0).OnComplete(DisableMe);
        InitializeUI();
    }

	protected virtual void AnimationEventHandler(string type, EventObject eventObject)
	{
		switch (type)
		{

			case EventObject.LOOP_COMPLETE:
				// When the open state finishes, the stay state plays unless stayState is empty,
				// and the buttons are shown. When the close state finishes, the armature is hidden
				// and the popup closes.
				if(eventObject.animationState.name == openingState)
				{
					if(!string.IsNullOrEmpty(stayState))
					{
						PlayState(stayState);
					}
					StaticState();
				}
				else if(eventObject.animationState.name == closingState)
				{
					_armatureComponent.gameObject.SetActive(false);
					HidePopup();
				}
				break;
		}
	}
	protected virtual void InitializeUI()
	{

	}

	protected virtual void InitializeEvents()
	{

	}

	protected virtual void Shown()
	{
		
	}

	public virtual void Show(string targetAction = null)
	{
        
        this.targetAction = targetAction;
        UpdateDatabase();

        if(extraHidingPool != null && extraHidingPool.Count > 0)
        {
            foreach(UnityEngine.Transform child in extraHidingPool)
            {
                child.gameObject.SetActive(true);
            }
        }

		gameObject.SetActive (true);

        float duration = 0.25f;
		if (_armatureComponent != null) {

            // With an armature the slide on screen is instant and the open animation does the
            // showing. Without one, the popup slides in over 0.25 s while the background fades in.
            duration = 0f;

            background.DOFade(0.75f, 0.25f);

			_armatureComponent.gameObject.SetActive (true);

			animator = _armatureComponent.armature.animation;

            // Show can run many times, and this check keeps the handler registered only once.
            if (!_armatureComponent.HasEventListener (EventObject.LOOP_COMPLETE)) {
                _armatureComponent.AddEventListener (EventObject.LOOP_COMPLETE, AnimationEventHandler);
            }

			PlayState (openingState);
		}
		else
		{
            background.DOFade(1, 0.25f).OnComplete(()=> {
                StaticState();
            });

            if(backgroundImage != null)
            {
                backgroundImage.GetComponent<RectTransform>().DOPunchScale(Vector2.one, 0.25f, 10);
            }
		}
        rectTrans.DOAnchorPosX(0, duration);
	}
	protected virtual void StaticState(){
        DisplayButtons(true, 0.05f);
		Shown ();
	}

	private void PlayState(string stateName){
        if(animator != null)
        {
            animator.Play(stateName, 1);
        }

		// Compared after playing, so each state's start hook runs even when no animator is set.
		if(stateName.Equals(openingState))
		{
			OnOpenStateStart();
		}else if(stateName.Equals(stayState)){
			OnStayStateStart();
		}else if(stateName.Equals(closingState)){
			OnClosingStateStart();
		}
	}

	protected virtual void OnOpenStateStart(){
		
	}
	protected virtual void OnStayStateStart(){
		
	}
	protected virtual void OnClosingStateStart(){
		
	}

	private void HidePopup(){

        // Closed runs at once, before the fade finishes. The popup moves off screen and
        // deactivates only after the 0.25 s fade.
        background.DOFade(0, 0.25f).OnComplete(HideBackground);
        if(backgroundImage != null)
        {
            backgroundImage.GetComponent<RectTransform>().DOPunchScale(Vector3.zero, 0.25f, 10);
        }
        Closed ();
	}

    private void HideBackground(){
        rectTrans.DOAnchorPosX(-1500, 0).OnComplete(DisableMe);
    }

	public virtual void Hide(){
        ActivateButtons(false);
        DisplayButtons(false);
		// Called by name after the buttons' 0.25 s scale-down, so renaming Closing means changing
		// this string too.
		Invoke ("Closing", 0.25f);

        if(extraHidingPool != null && extraHidingPool.Count > 0)
        {
            foreach(UnityEngine.Transform child in extraHidingPool)
            {
                child.gameObject.SetActive(false);
            }
        }
	}

	private void Closing(){
		if(_armatureComponent != null)
		{
			PlayState(closingState);
		}else{
			HidePopup();
		}
	}

	protected virtual void Closed(){

	}

    protected virtual void ActivateButtons(bool state = false)
    {
        if (buttons != null && buttons.Count > 0)
        {
            foreach (Button button in buttons)
            {
                // Both enabled and interactable follow the state, so hidden buttons ignore clicks.
                button.enabled = state;
                button.interactable = state;
            }
        }
        if (toggles != null && toggles.Count > 0)
        {
            foreach (Toggle toggle in toggles)
            {
                toggle.interactable = state;
            }
        }
    }

    protected virtual void DisplayButtons(bool show, float time = 0.25f)
    {

		Vector3 scale = show ? Vector3.one : Vector3.zero;

		if (buttons != null && buttons.Count > 0) {
			foreach (Button button in buttons) {
				Animator anim = button.GetComponent<Animator>();
				// Each button's Animator runs only while the buttons are shown.
				if(anim != null){
					anim.enabled = show;
				}

				button.GetComponent<RectTransform>().DOScale(scale, time);
			}
		}
        if (toggles != null && toggles.Count > 0)
        {
            foreach (Toggle toggle in toggles)
            {
                toggle.GetComponent<RectTransform>().DOScale(scale, time);
            }
        }

        // Ends by matching interactability to visibility.
        ActivateButtons(show);
    }

    protected virtual void RemoveEvents()
    {
        if (_armatureComponent != null)
        {
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }

    protected virtual void OnDestroy(){
        // Subclasses extend RemoveEvents to drop their own subscriptions, and those also run here
        // on destroy.
        RemoveEvents();
    }

    protected virtual void DisableMe()
    {
        gameObject.SetActive(false);
    }
}

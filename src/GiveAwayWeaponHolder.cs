/*
 * Shows a tappable reward container that plays Appear, then Float, and removes itself once a Tap
 * or Disappear loop completes. Initialize places the GiveAwayWeapon under placeHolder with its
 * sprite hidden, starts an optional auto-close timer, hooks the main character's death and raises
 * Added. Reveal applies the reward and shows its icon, and OnDestroy raises Removed and undoes the
 * subscriptions. When tutorial 5 is unfinished, it is shown beside the container and marked
 * complete on reveal or destruction.
 */
using UnityEngine;
using System.Collections;
using BitStrap;
using System;

using System.Collections.Generic;
using DragonBones;

public delegate void GiveAwayWeaponHolderEvent(Weapon weapon);

[RequireComponent(typeof(Collider2D))]
public class GiveAwayWeaponHolder : MonoBehaviour
{

    [SerializeField]
    GiveAwayWeapon gaw;
    Collider2D coll;
    public static event GiveAwayWeaponHolderEvent Added;
    public static event GiveAwayWeaponHolderEvent Removed;

    [SerializeField]
    UnityArmatureComponent _armatureComponent;

    [SerializeField]
    DragonBones.Animation animator;

    [SerializeField]
    Transform placeHolder;

    Tutorial tutorial;

    int autoCloseTime = 5;
    /// <summary>
    /// A time of 0 disables auto close; otherwise CloseMe waits that many seconds.
    /// </summary>
    public void Initialize(GiveAwayWeapon gaw, int time = 0)
    {
        this.gaw = gaw;
        autoCloseTime = time;
        coll = GetComponent<Collider2D>();
        _armatureComponent = GetComponent<UnityArmatureComponent>();
        if (_armatureComponent != null)
        {
            animator = _armatureComponent.armature.animation;
            animator.Play("Appear", -1);
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }

        if (this.gaw != null)
        {            
            gaw.transform.SetParent(placeHolder, false);
            gaw.Enable = false;
        }

        if (autoCloseTime > 0)
        {
            // The coroutine is started by name so that StopCoroutine("CloseMe") can cancel it when
            // the container is removed earlier.
            StartCoroutine("CloseMe");
        }
        MainChar.Killed += OnMainCharacterKilledHandler;

        if (Added != null)
        {
            // Listeners get null when no reward was given, and for coin, health, potion or NPC
            // rewards, since those carry no weapon.
            Added(gaw != null ? gaw.WeaponInstance : null);
        }
        tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(5);

        if (tutorial != null)
        {
            // The collider stays off for one second, until DisplayTutorial turns it back on and
            // places the prompt half a unit right of and below the container.
            coll.enabled = false;
            Invoke("DisplayTutorial", 1);
        }
    }

    void DisplayTutorial()
    {
        if (tutorial != null)
        {
            coll.enabled = true;
            Vector3 tutorialTransform = new Vector3(transform.position.x + 0.5f, transform.position.y - 0.5f, transform.position.z);
            TutorialHandler.Instance.DisplayUI(5, tutorialTransform);
        }
    }

    protected virtual void OnMainCharacterKilledHandler(MainChar mainChar)
    {
        if (animator != null)
        {
            // Turning off the collider stops further taps while Disappear plays.
            coll.enabled = false;
            animator.Play("Disappear", -1);
        }
    }

    IEnumerator CloseMe()
    {
        yield return new WaitForSeconds(autoCloseTime);
        if (animator != null)
        {
            coll.enabled = false;
           animator.Play("Disappear", -1);
        }
    }

    public void Reveal()
    {
        if (animator != null)
            animator.Play("Tap", -1);
        if (tutorial != null)
        {
            TutorialHandler.Instance.Complete(5);
        }
        tutorial = null;
        // UpdateDataBase runs before the icon is shown; for weapons it also detaches the icon so
        // it outlives this container.
        gaw.UpdateDataBase();
        coll.enabled = false;
        string gawName = gaw.name;
        // NPC rewards unlock without an icon; all others turn the sprite on, which sends HUD
        // rewards flying to the HUD.
        if (gawName.Equals("Beaver") || gawName.Equals("Chicken") || gawName.Equals("Pig"))
        {
            print("not showing icon for NPC " + gawName);
        }
        else
        {
            gaw.Enable = true;
        }
    }

    void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case DragonBones.EventObject.LOOP_COMPLETE:
                if (animator != null)
                {
                    if (eventObject.animationState.name.Equals("Appear"))
                    {
                        animator.Play("Float", -1);
                    }
                    if(eventObject.animationState.name.Equals("Tap"))
                    {
                        // A finished Tap or Disappear loop cancels the timer and destroys the
                        // container, which in turn runs OnDestroy.
                        StopCoroutine("CloseMe");
                        Destroy(gameObject);
                    }
                    if(eventObject.animationState.name.Equals("Disappear"))
                    {
                        StopCoroutine("CloseMe");
                        Destroy(gameObject);
                    }
                }
            break;
        }
    }

    void OnDestroy()
    {
        // Completes the tutorial if the container goes away before being revealed, so the prompt
        // is not left pending.
        if (tutorial != null)
        {
            TutorialHandler.Instance.Complete(5);
        }
        tutorial = null;
        MainChar.Killed -= OnMainCharacterKilledHandler;

        if (Removed != null)
        {
            Removed(gaw != null ? gaw.WeaponInstance : null);
        }

        if (_armatureComponent != null)
        {
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }
}

using UnityEngine;
using DragonBones;

public delegate void CardFoundEvent (bool paused);

/// <summary>
/// Plays the card-found animation once when an ally card is picked up; the player is paused
/// (GAME_PAUSED true) while it plays and goes on (false) when its loop completes.
/// </summary>
public class CardFoundHandler : MonoBehaviour
{
	public static event CardFoundEvent GAME_PAUSED;

	[SerializeField]
	string cardFoundState = "CardFound";

	UnityArmatureComponent _armatureComponent;
	DragonBones.Animation animator;

	void Awake ()
	{
		_armatureComponent = GetComponent<UnityArmatureComponent> ();
		animator = _armatureComponent.armature.animation;
		_armatureComponent.AddEventListener (EventObject.LOOP_COMPLETE, AnimationEventHandler);
		GiveAwayWeapon.NPCFound += OnNPCFoundHandler;
	}

	void OnNPCFoundHandler (int count)
	{
		animator.Play (cardFoundState, 1);
		if (GAME_PAUSED != null) {
			GAME_PAUSED (true);
		}
	}

	void AnimationEventHandler (string type, EventObject eventObject)
	{
		if (type == EventObject.LOOP_COMPLETE && eventObject.animationState.name == cardFoundState) {
			if (GAME_PAUSED != null) {
				GAME_PAUSED (false);
			}
		}
	}

	void OnDestroy ()
	{
		GiveAwayWeapon.NPCFound -= OnNPCFoundHandler;
		if (_armatureComponent != null) {
			_armatureComponent.RemoveEventListener (EventObject.LOOP_COMPLETE, AnimationEventHandler);
		}
	}
}

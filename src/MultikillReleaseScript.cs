/*
 * Plays a one-shot DragonBones animation on this object's armature and destroys the object when
 * the first loop completes.
 */
using DragonBones;
using UnityEngine;

/// <summary>
/// Multikill release script.
/// This has implementation and initiation of multikill release function.
/// </summary>
public class MultikillReleaseScript : MonoBehaviour
{
	[SerializeField]
	protected
	UnityArmatureComponent
		_armatureComponent;
	[SerializeField]
	protected
	DragonBones.Animation
		animator;
	
	/// <summary>
	/// Without an armature component nothing plays and this script never destroys the object.
	/// </summary>
	public void Initialize (string anim = "Multikill_Text")
	{
		this._armatureComponent = GetComponent<UnityArmatureComponent> ();
		if (_armatureComponent != null) {
			animator = this._armatureComponent.armature.animation;
			
			// The listener is attached before playback starts, so the first loop completion is
			// caught.
			_armatureComponent.AddEventListener (EventObject.LOOP_COMPLETE, AnimationEventHandler);
			if (animator != null) {
				animator.Play (anim);
			}
		}
	}

	protected virtual void AnimationEventHandler (string type, EventObject eventObject)
	{
		switch (type) {
		case EventObject.LOOP_COMPLETE:
			Destroy (gameObject);
			break;
		}
	}
}

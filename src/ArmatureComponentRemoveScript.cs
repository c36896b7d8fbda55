using UnityEngine;
using DragonBones;

/// <summary>
/// A one-off effect (a larva rider's blast): plays one animation once and destroys itself after it.
/// </summary>
public class ArmatureComponentRemoveScript : MonoBehaviour
{
	[SerializeField]
	UnityArmatureComponent _armatureComponent;

	public void Initialize (string animationName)
	{
		_armatureComponent = GetComponent<UnityArmatureComponent> ();
		_armatureComponent.AddEventListener (EventObject.LOOP_COMPLETE, AnimationEventHandler);
		_armatureComponent.armature.animation.Play (animationName, 1);
	}

	void AnimationEventHandler (string type, EventObject eventObject)
	{
		Destroy (gameObject);
	}
}

/*
 * Shows one level node on the map: its label, a skeletal animation for its lock state and a star
 * animation for its rating. Initialize binds a node and picks both animations. A click on the
 * label's button raises LEVEL_SELECTED only for an unlocked node. An unlocking node plays its
 * unlock animation once, then switches to the unlocked animation when that loop completes.
 */
using UnityEngine;
using DragonBones;
using UnityEngine.UI;

public delegate void NodeUIEvent(Node node);

public class NodeUI : MonoBehaviour {

    public static event NodeUIEvent LEVEL_SELECTED;
		[SerializeField]
		protected DragonBones.Animation animator;

		private Node node;

		[SerializeField]
		protected Animator _starAnim;

		[SerializeField]
		protected UnityArmatureComponent _armatureComponent;

		[SerializeField]
		private Text textField;

		private Button button;

        private string openingState;

		void Awake(){
            // Needs a child named Text with a Button on it, plus a start_rating child with an
            // Animator unless one is assigned.
            _armatureComponent = GetComponentInChildren<UnityArmatureComponent>();

			if(_starAnim == null){
                _starAnim = transform.Find("start_rating").GetComponent<Animator>();
			}

            textField = transform.Find("Text").GetComponent<Text>();
			button = textField.GetComponent<Button>();
			button.onClick.AddListener (OnClickHandler);
		}

        /// <summary>
        /// These must match the animation names in the armature, since they are passed straight to
        /// Play and compared with the finished state's name.
        /// </summary>
        static string locked = "Locked";
        static string unlocked = "Unlocked";
        static string unlocking = "Unlocking";
        static string complete = "Played";

        protected virtual void AnimationEventHandler(string type, EventObject eventObject)
        {
            switch (type)
            {
                case EventObject.LOOP_COMPLETE:

                    if (eventObject.animationState.name.Equals(unlocking))
                    {
                        animator.Play(unlocked, -1);
                    }
                    break;

            }
        }

		private void OnClickHandler(){
			
            if(node.Locked == false && LEVEL_SELECTED != null)
			{
				LEVEL_SELECTED (node);
			}
		}

		public void Initialize( Node node){
			
			this.node = node;
			if(textField != null)
			{
				textField.text = node.Level;
			}
			if(_armatureComponent != null){

                openingState = locked;

                // Checked in order, so locked wins over cleared. An unlocked node counts as
                // unlocking until it has been played with at least one star; played with 2 stars
                // but not cleared, it gets Unlocked with static_2.
                if(node.Locked)
                {
                    _starAnim.Play("none");
                    openingState = locked;
                }
                else if (node.Cleared)
                {
                    openingState = complete;
                    _starAnim.Play("animated_" + node.StarRating);
                }
                else if(node.PlayedCount == 0 || node.StarRating == 0)
                {
                    openingState = unlocking;

                    _starAnim.Play("none");
                }
                else
                {
                    openingState = unlocked;
                    _starAnim.Play("static_" + node.StarRating);
                }

                animator = _armatureComponent.armature.animation;

                // Removing first keeps repeated Initialize calls from registering the handler
                // twice.
                _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
                _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);

                if(animator != null)
                {
                    // Played once, so the unlocking state ends and its LOOP_COMPLETE hands over to
                    // the unlocked state.
                    animator.Play(openingState, 1);
                }
			}
		}

		public Node Node{
			
			get{ 
				return node;
			}
		}
	}

/*
 * Turns a UIAction into a two-state toggle that shows one of two sprites on the spriteRenderer
 * inherited from UIAction. Each OnAction flips toggleState, updates the sprite and sends OnToggle
 * to the GameObject's components. Update and LateUpdate restore the matching sprite whenever the
 * renderer shows something else. They also run in edit mode, so inspector changes show at once.
 */
using UnityEngine;

namespace Tiny
{
    [RequireComponent(typeof(UIComponent))]
    [ExecuteInEditMode]
    public class UIToggleAction : UIAction
    {

        public bool toggleState = true;
        public Sprite toggleStateOn;
        public Sprite toggleStateOff;

        Sprite sprite
        {
            get
            {
                return toggleState ? toggleStateOn : toggleStateOff;
            }
        }

        public const string MESSAGE_ON_TOGGLE = @"OnToggle";

        // Use this for initialization
        void Start()
        {
            ToggleSprite();
        }

        // Update is called once per frame
        void Update()
        {
            if (spriteRenderer != null && spriteRenderer.sprite != sprite)
            {
                ToggleSprite();
            }
        }

        void LateUpdate()
        {
            // Runs again after every Update, so a sprite set by another script earlier in the
            // frame is replaced.
            if (spriteRenderer != null && spriteRenderer.sprite != sprite)
            {
                ToggleSprite();
            }
        }

        void OnAction()
        {
            toggleState = !toggleState;
            ToggleSprite();

            gameObject.SendMessage(MESSAGE_ON_TOGGLE, SendMessageOptions.DontRequireReceiver);
        }

        void Check()
        {
            if (spriteRenderer != null)
            {
                // Fills a missing state from the renderer's current sprite, so a toggle with only
                // one sprite assigned shows it in both states.
                if (toggleStateOn == null)
                    toggleStateOn = spriteRenderer.sprite;
                if (toggleStateOff == null)
                    toggleStateOff = spriteRenderer.sprite;
            }

            if (toggleStateOn == null)
                Debug.LogWarning("toggle state on missing");
            if (toggleStateOff == null)
                Debug.LogWarning("toggle state off missing");
            if (spriteRenderer == null)
                Debug.LogWarning("sprite render missing");
        }

        public void ToggleSprite()
        {
            Check();

            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = sprite;
            }
        }
    }
}

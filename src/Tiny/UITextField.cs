/*
 * Turns a world-space text object into an editable field. While this GameObject is UIComponent's
 * first responder, it opens a TouchScreenKeyboard, copies the keyboard's text into a TextMesh or
 * TextMeshPro child each frame, and shows a blinking cursor as a rich-text colour tag after the
 * text. Child text components are picked by order: the first holds the value, the second a hint
 * shown while empty, the third an optional error message. Their text is reached through reflection
 * so both component kinds work. Focus comes from a Released state, the becomeFirstResponder flag
 * or other code, and ends on done, on the keyboard closing, or when focus moves elsewhere.
 */
using UnityEngine;
using System;
using System.Reflection;

namespace Tiny
{
    [RequireComponent(typeof(UIComponent))]
    public class UITextField : MonoBehaviour
    {
        public bool becomeFirstResponder;
        public const string MESSAGE_ON_TEXT_CHANGED = @"OnTextChanged";

        public bool clearBeforEdit;

        public TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.ASCIICapable;
        public bool hideInputAboveKeyboard = true;

        public int maxLength = 20;
        public int maxCharCode = 256;

        public string cursor = "▏";
        /// <summary>
        /// Blink phases per second: at 2 the cursor alternates between visible and hidden every
        /// half second.
        /// </summary>
        public float cursorSpeed = 2;

        public bool autoDismissKeyboard = true;

        public Color inactive;
        public Color active;
        public Color error = new Color(1.0f, .15f, .15f);

        Component textComponent,
            hintTextComponent,
            errorTextComponent;
        PropertyInfo textMeshProperty;
        SpriteRenderer spriteRenderer;
        TouchScreenKeyboard keyboard;
        Component[] textComponents
        {
            get
            {
                // TextMesh children win, and TextMeshPro is searched only when there are none, so
                // the two kinds are never mixed; inactive children are included.
                Component[] components = GetComponentsInChildren<TextMesh>(true);
                if (components.Length == 0)
                    components = GetComponentsInChildren(Type.GetType("TMPro.TextMeshPro"), true);
                return components;
            }
        }
        Component textMesh
        {
            get
            {
                // Cached after the first hit; while no text child exists it stays null and is
                // searched again on each access.
                if (textComponent == null)
                {
                    var components = textComponents;
                    if (components.Length > 0)
                        textComponent = components[0];
                }
                return textComponent;
            }
        }

        Component hintTextMesh
        {
            get
            {
                if (hintTextComponent == null)
                {
                    var components = textComponents;
                    if (components.Length > 1)
                        hintTextComponent = components[1];
                }
                return hintTextComponent;
            }
        }

        Component errorTextMesh
        {
            get
            {
                if (errorTextComponent == null)
                {
                    var components = textComponents;
                    if (components.Length > 2)
                        errorTextComponent = components[2];
                }
                return errorTextComponent;
            }
        }

        PropertyInfo textProperty
        {
            get
            {
                if (textMeshProperty == null)
                {
                    // Taken from the main component's type and reused for the hint and error
                    // components, which share that type because they come from the same search.
                    textMeshProperty = textMesh.GetType().GetProperty("text");
                }
                return textMeshProperty;
            }
        }

        public string text
        {
            get
            {
                // Strips the cursor tag, so callers and the keyboard see only the typed value.
                return RemoveCursor((string)textProperty.GetValue(textMesh, null));
            }
            set
            {
                textProperty.SetValue(textMesh, value, null);
            }
        }

        public string hintText
        {
            get
            {
                return (string)textProperty.GetValue(hintTextMesh, null);
            }
            set
            {
                textProperty.SetValue(hintTextMesh, value, null);
            }
        }

        public string errorText
        {
            get
            {
                // The error component is optional: reads give null and writes are ignored when it
                // is absent.
                return errorTextMesh == null ? null : (string)textProperty.GetValue(errorTextMesh, null);
            }
            set
            {
                if (errorTextMesh != null) textProperty.SetValue(errorTextMesh, value, null);
            }
        }

        FieldInfo _truncateStateField;
        FieldInfo truncateStateField
        {
            get
            {
                if (_truncateStateField == null)
                {
                    Type type = textMesh.GetType();
                    FieldInfo[] fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                    foreach (var field in fields)
                    {
                        // Private field found by name; while it isn't found, the search repeats on
                        // each access.
                        if (field.Name == "m_isTextTruncated")
                        {
                            _truncateStateField = field;
                            break;
                        }
                    }
                }
                return _truncateStateField;
            }
            set
            {
                _truncateStateField = value;
            }
        }

        public bool truncated
        {
            get
            {
                return (bool)truncateStateField.GetValue(textMesh);
            }
        }


        string IvisibleCursor
        {
            get
            {
                // A fully transparent tag, so the cursor keeps its width while hidden and the text
                // doesn't shift as it blinks.
                return "<color=#00000000>" + cursor + "</color>";
            }
        }
        string VisibleCursor
        {
            get
            {
                return "<color=#" + active.ToHexStringRGB() + ">" + cursor + "</color>";
            }
        }

        public void DismissKeyboard()
        {
            if (keyboard != null)
            {
                keyboard.active = false;
            }
            RemoveCursor();
        }

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            // Reading textProperty here also finds and caches the main text component at startup.
            if (textProperty == null)
            {
                Debug.LogWarning("no text property found!");
            }
        }

        void OnDisable()
        {
            if (autoDismissKeyboard && UIComponent.IsFirstResponder(gameObject))
            {
                DismissKeyboard();
            }
        }

        void Update()
        {
            string text = this.text;

            bool focus = UIComponent.IsFirstResponder(gameObject);
            if (hintTextMesh != null)
                hintTextMesh.gameObject.SetActive(string.IsNullOrEmpty(text));

            if (string.IsNullOrEmpty(errorText))
            {
                // With an error set, the field is fully tinted while focused and halfway between
                // inactive and error otherwise.
                spriteRenderer.color = focus ? active : inactive;
            }
            else
            {
                spriteRenderer.color = focus ? error : Color.Lerp(inactive, error, .5f);
            }

            if (focus)
            {
                TouchScreenKeyboard.hideInput = hideInputAboveKeyboard;

                // The keyboard opens once per focus, seeded with the current value (cleared first
                // when clearBeforEdit is set).
                if (keyboard == null)
                {
                    if (clearBeforEdit)
                    {
                        this.text = string.Empty;
                    }
                    keyboard = TouchScreenKeyboard.Open(this.text, keyboardType, false, false, false);
                }

                // Extra input is cut on the keyboard itself, so the keyboard and the field hold
                // the same text.
                if (keyboard.text.Length > maxLength)
                {
                    keyboard.text = keyboard.text.Substring(0, maxLength);
                }

                // This write also drops the cursor tag appended last frame; it is added again
                // below.
                this.text = keyboard.text;

                // Fires the field's action and releases focus; the checks at the end of Update
                // then close the keyboard.
                if (keyboard.done)
                {
                    UIComponent.FireAction(gameObject);
                    UIComponent.firstResponder = null;
                    RemoveCursor();
                }

                // text was read with the cursor stripped, so only real edits differ; any edit
                // clears the error and sends OnTextChanged to this GameObject's components.
                if (text != this.text) // text has changed
                {
                    errorText = null;
                    SendMessage(MESSAGE_ON_TEXT_CHANGED, this.text, SendMessageOptions.DontRequireReceiver);
                }

                if (UIComponent.firstResponder != null) // to prevent spam
                {
                    // E.g. cursorSpeed 2 at Time.time 1.3 gives (int)2.6 = 2, which is even, so
                    // the cursor is visible.
                    bool visible = ((int)(cursorSpeed * Time.time)) % 2 == 0;
                    AddCursor(visible);
                }

            }
            else
            {
                // A one-shot request: the field takes focus the next time it is unfocused, then
                // the flag clears itself.
                if (becomeFirstResponder)
                {
                    UIComponent.firstResponder = gameObject;
                    becomeFirstResponder = false;
                }
            }

            // Closes the keyboard once focus has moved to another object or was cleared.
            if (!UIComponent.IsFirstResponder(gameObject) && keyboard != null)
            {
                keyboard.active = false;
            }

            // Also covers the user closing the keyboard from the system, which clears focus here
            // unless it has already moved to another object.
            if (keyboard != null && !keyboard.active)
            {
                keyboard = null;
                if (UIComponent.IsFirstResponder(gameObject)) UIComponent.firstResponder = null;
                RemoveCursor();
            }
        }

        /// <summary>
        /// A Released interaction makes this field the first responder, and the next Update opens
        /// the keyboard.
        /// </summary>
        void OnStateChange(UIInteractionState state)
        {
            if (state == UIInteractionState.Released)
            {
                UIComponent.firstResponder = gameObject;
            }
        }

        string AddCursor(string str, bool visible)
        {
            if (str == null) str = string.Empty;
            str += visible ? VisibleCursor : IvisibleCursor;
            return str;
        }

        void AddCursor(bool visible)
        {
            text = AddCursor(text, visible);
        }
        /// <summary>
        /// Strips one trailing cursor tag, visible or hidden; null becomes empty.
        /// </summary>
        string RemoveCursor(string str)
        {
            if (str == null) str = string.Empty;
            if (str.EndsWith(VisibleCursor))
            {
                str = str.Substring(0, str.Length - VisibleCursor.Length);
            }
            if (str.EndsWith(IvisibleCursor))
            {
                str = str.Substring(0, str.Length - IvisibleCursor.Length);
            }
            return str;
        }
        void RemoveCursor()
        {
            // Reads text through its getter, which strips the cursor, and stores that bare value
            // back.
            text = string.Empty + text;
        }
    }
}

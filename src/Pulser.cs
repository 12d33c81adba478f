/*
 * Blinks a sprite or text mesh between on and off color and scale, in phases of onDuration and
 * offDuration seconds after an initial delay. LateUpdate tracks time in the current phase, and the
 * color and scale properties write to whichever components Awake found.
 */
using UnityEngine;

public class Pulser : MonoBehaviour {
    public bool on = true;
    public bool pulsing = false;
    public bool smooth = true;
    public float delay = 0;
    public float onDuration = 0.5f;
    public Color onColor = Color.white;
    public float onScale = 1;
    public float offDuration = 0.5f;
    public Color offColor = new Color(1, 1, 1, 0);
    public float offScale = 1;
    SpriteRenderer spriteRenderer;
    TextMesh textMesh;
    float stateDuration = 0;
    /// <summary>
    /// Holds the previous frame's pulsing, so one more update runs after pulsing stops and applies
    /// the final state with f = 1.
    /// </summary>
    bool lastPulsing;

    public Color color {
        get {
            if (spriteRenderer != null) return spriteRenderer.color; 
            if (textMesh != null) return textMesh.color; 
            return Color.white;
        }
        set {
            if (spriteRenderer != null) spriteRenderer.color = value; 
            if (textMesh != null) textMesh.color = value;
        }
    }

    public float scale {
        get { return transform.localScale.x; }
        set { transform.localScale = new Vector3(value, value, value); }
    }

    void Awake() {
        spriteRenderer = GetComponent<SpriteRenderer>();
        textMesh = GetComponent<TextMesh>();
        lastPulsing = pulsing;
    }

    void LateUpdate() {
        delay -= Time.deltaTime;
        if (delay > 0) return;
        if (delay < 0) delay = 0;

        stateDuration += Time.deltaTime;
        if (pulsing || lastPulsing) {
            if (on && stateDuration > onDuration) {
                on = false;
                // Subtracting keeps the overshoot, so phase lengths don't drift with frame time.
                stateDuration -= onDuration;
            }
            if (!on && stateDuration > offDuration) {
                on = true;
                stateDuration -= offDuration;
            }

            float f = 1;
            if (smooth && pulsing) {
                // f runs from 0 to 1 through a phase, e.g. onDuration 0.5 and stateDuration 0.25
                // give f 0.5.
                f = on ? stateDuration / onDuration : stateDuration / offDuration;
            }
            color = Color.Lerp(on ? offColor : onColor, on ? onColor : offColor, f);
            scale = Mathf.Lerp(on ? offScale : onScale, on ? onScale : offScale, f);

        }
        lastPulsing = pulsing;
    }
}

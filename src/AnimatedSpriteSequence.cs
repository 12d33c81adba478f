/*
 * Steps a SpriteRenderer through an array of sprites at a fixed frame rate, driven by Update and
 * the frame delta time. A countdown timer decides when to advance, and the mode decides what
 * happens past the last frame: hold it and stop, wrap to the first, or walk back down.
 */
using UnityEngine;

public class AnimatedSpriteSequence : MonoBehaviour
{
    public enum Mode
    {
        Stop,
        Loop,
        Bounce,
    }

    public Sprite[] sequence;
    public bool animating = true;
    public float framesPerSecond = 10;
    public Mode mode = Mode.Loop;

    int frames { get { return (sequence.Length); } }
    Sprite sprite
    {
        get
        {
            return GetComponent<SpriteRenderer>().sprite;
        }
        set
        {
            GetComponent<SpriteRenderer>().sprite = value;
        }
    }

    int index = 0;
    float timeToNextFrame = 0.0f;
    int inc = 1;

    void Update()
    {
        if (animating)
        {
            // Clamps the countdown to one frame period, so raising framesPerSecond while running
            // takes effect at the next frame instead of after the old, longer wait.
            if (timeToNextFrame > (1.0f / framesPerSecond))
                timeToNextFrame = (1.0f / framesPerSecond);
            timeToNextFrame -= Time.deltaTime;

            if (timeToNextFrame < 0.0f)
            {
                // Adding the period instead of resetting keeps leftover time so the average rate
                // holds, but at most one frame advances per Update even after a long delta.
                timeToNextFrame += (1.0f / framesPerSecond);

                if (mode != Mode.Bounce)
                    inc = 1;
                index += inc;

                if (index < 0)
                {
                    index = 1;
                    inc = 1;
                }
                if (index > frames - 1)
                {
                    if (mode == Mode.Stop)
                    {
                        // Stop the animation. Switch to the last frame of the animation.
                        index = frames - 1;
                        animating = false;
                    }

                    if (mode == Mode.Loop)
                        index = 0;

                    // Only Bounce keeps inc at -1, and stepping below 0 turns it around to frame 1
                    // above; with 4 frames the order is 0,1,2,3,2,1,0,1,2,3.
                    if (mode == Mode.Bounce)
                    {
                        index = frames - 2;
                        inc = -1;
                    }
                }

                sprite = sequence[index];
            }
        }
    }
}

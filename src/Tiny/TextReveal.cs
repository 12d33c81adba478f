/*
 * Animates a TextMesh's text in steps: everything from letterIndex on sits inside the START/STOP
 * color tag, and LateUpdate advances letterIndex at lettersPerSecond once delay has run down.
 * Start pre-breaks the text with TextNewline.BreakText and disables TextNewline until the
 * animation ends, since it would otherwise reformat the tagged text every frame.
 */
using UnityEngine;

namespace Tiny
{
public class TextReveal : MonoBehaviour
{
    const string START = "<color=#0000>";
    const string STOP = "</color>";

    public bool start;
    public float delay;
    public float lettersPerSecond = 50;
    string originalText;
    int letterIndex;
    float revealTime;
    TextMesh textMesh;
    TextNewline textNewline;

    void Start ()
    {
        textNewline = GetComponent<TextNewline>();
        textNewline.enabled = false;
        textMesh = GetComponent<TextMesh>();
        // Tags are stripped first, so a Restart, which calls Start on text that is already tagged,
        // does not nest them.
        originalText = textNewline.BreakText(textMesh.text.Replace(START, string.Empty).Replace(STOP, string.Empty));
        textMesh.text = START + originalText + STOP;
        revealTime = 0;
        letterIndex = 0;
        revealTime = 0;
    }

    public void Restart (float delay = 0)
    {
        this.delay = delay;
        Start();
        start = true;
    }

    void LateUpdate ()
    {
        if (!start)
        {
            return;
        }

        delay -= Time.deltaTime;

        if (delay > 0)
        {
            return;
        }

        delay = 0;
        revealTime += Time.deltaTime;

        float timeToWait = 1.0f / lettersPerSecond;

        // Leftover time carries over: at 50 letters per second each letter takes 0.02 s, so a 0.05
        // s frame advances two letters and keeps 0.01 s.
        while (revealTime >= timeToWait)
        {
            ++letterIndex;
            revealTime -= timeToWait;
        }

        textMesh.richText = true;

        if (letterIndex < originalText.Length)
        {
            textMesh.text = originalText.Insert(letterIndex, START) + STOP;
        }
        else
        {
            textMesh.text = originalText;
            start = false;
            textNewline.enabled = true;
        }
    }

    public bool IsRevealing
    {
        get { return start && textMesh.text != originalText; }
    }
}
}

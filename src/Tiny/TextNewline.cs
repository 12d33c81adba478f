/*
 * Reformats a TextMesh's text each time its content changes: in rich-text mode <br> tags become
 * line breaks, a literal backslash-n always does, and with autoWordWrap every line longer than
 * maxCharacterInLine is wrapped. Update compares the mesh text with lastText, the string it last
 * wrote, so its own output is not processed again. BreakText passes each overlong line to
 * WordWrappedText, which packs words greedily and calls HyphenizeWord for words that must be
 * split. HyphenizeWord checks each candidate cut with IsHyphenAllowed, using fixed vowel, prefix,
 * suffix and letter-cluster tables. TextReveal calls BreakText directly while this component is
 * disabled.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tiny
{
public class TextNewline : MonoBehaviour
{
    void Start ()
    {
        textMesh = GetComponent<TextMesh>();
    }

    void Update ()
    {
        string text = textMesh.text;

        // After a pass the mesh holds exactly lastText, so nothing is redone until something else
        // assigns different text.
        if (text != lastText)
        {
            if (textMesh.richText)
            {
                text = text.Replace("<br>", System.Environment.NewLine);
            }

            text = BreakText(text);
            lastText = text;
            textMesh.text = text;
        }
    }

    public string BreakText (string text)
    {
        // Converts a literal backslash followed by n, not a newline character, so "A\nB" typed as
        // text becomes two lines; the inserted breaks are Environment.NewLine.
        text = text.Replace("\\n", System.Environment.NewLine);

        if (autoWordWrap)
        {
            // All three newline forms are split on, and the lines are rejoined with a plain \n, so
            // with autoWordWrap every break in the result is LF whatever Environment.NewLine is.
            string[] lines = text.Split(new string[] { System.Environment.NewLine, "\r\n", "\n" }, System.StringSplitOptions.None);
            text = string.Empty;

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];

                // Wrapping, and the maxLines limit inside WordWrappedText, apply to each source
                // line on its own, not to the whole text.
                if (line.Length > maxCharacterInLine)
                {
                    string[] wrapped = WordWrappedText(line, useHyphens);
                    line = string.Empty;

                    for (int j = 0; j < wrapped.Length; j++)
                    {
                        string wline = wrapped[j];
                        line += wline;

                        if (j < wrapped.Length-1)
                        {
                            line += "\n";
                        }
                    }
                }

                text += line;

                if (i < lines.Length-1)
                {
                    text += "\n";
                }
            }
        }

        return text;
    }

    /// <summary>
    /// Greedy word wrap for one line. With maxCharacterInLine 10 and no hyphens, "the quick brown
    /// fox" gives "the quick" (3+5 &lt; 10, 9 chars with the space). "brown" does not fit (9+5), so
    /// it opens a new line, and "fox" joins it. Text that already fits, or a limit of 1 or less,
    /// comes back as a single line.
    /// </summary>
    string[] WordWrappedText (string text, bool useHyphens)
    {
        if (text.Length <= maxCharacterInLine || maxCharacterInLine <= 1)
        {
            return new string[] { text };
        }

        string[] words = TokenizeWords(text);
        MonoBehaviour.print("wrap text: '" + text + "' (" + text.Length + " chars, " + words.Length + " words)");
        List<string> lines = new List<string>();
        string curLine = null;

        foreach (string word in words)
        {
            if (curLine == null && word.Length <= maxCharacterInLine)
            {
                // Start line with first wording
                curLine = word;
            }
            else
            {
                if (curLine == null)
                {
                    curLine = string.Empty;
                }

                // The strict < in the next test counts the joining space, so the joined line is at
                // most maxCharacterInLine long.
                if (curLine.EndsWith(" ") && curLine.Length + word.Length <= maxCharacterInLine)
                {
                    // Line ends with space character: must add word
                    curLine += word;
                }
                else if (curLine.Length + word.Length < maxCharacterInLine)
                {
                    // We can easily add another word
                    curLine += " " + word;
                }
                // at this point the regular word does not fit into line
                else if (useHyphens && curLine.Length + shortestSyllable < maxCharacterInLine && word.Length >= minWordLength || word.Length > maxCharacterInLine)
                {
                    // This branch runs for any word longer than a whole line, even with useHyphens
                    // off, because && binds tighter than || in its condition. Otherwise it needs
                    // useHyphens, a word of at least minWordLength chars and more than
                    // shortestSyllable free columns.
                    if (curLine.Length > 0 && !curLine.EndsWith(" ") && (!curLine.EndsWith("-") || curLine.EndsWith(" -")))
                    {
                        // Add some space before fraction, unless it starts the line
                        curLine += " ";
                    }

                    string[] fractions = HyphenizeWord(word);

                    foreach (string fraction in fractions)
                    {
                        // The strict < leaves room for the hyphen appended when this line is
                        // closed.
                        if (curLine.Length + fraction.Length < maxCharacterInLine)
                        {
                            // There is still room for one fraction on this line
                            curLine += fraction;
                        }
                        else
                        {
                            if (!curLine.EndsWith(" ") && !curLine.EndsWith("-"))
                            {
                                // Add missing hyphen
                                curLine += "-";
                            }

                            // The overflowing fraction opens the next line; for these lines
                            // maxLines is applied only by the trim further down.
                            lines.Add(curLine);
                            curLine = fraction;
                        }
                    }
                }
                else
                {
                    // Current line is at end
                    lines.Add(curLine);
                    curLine = word;

                    // Stops once maxLines lines are closed. curLine is still added after the loop,
                    // so the list ends one over the limit and the hyphen retry or the trim handles
                    // it. A maxLines of 0 never matches here, and the later check treats 0 or less
                    // as no limit.
                    if (lines.Count == maxLines)
                    {
                        break;
                    }
                }
            }
        }
            
        if (curLine != null)
        {
            lines.Add(curLine);
        }

        if (maxLines > 0 && lines.Count > maxLines)
        {
            // Retries once with hyphenation on; that call has useHyphens true, so it cannot retry
            // again.
            if (forceMaxLineHypens && !useHyphens)
            {
                return WordWrappedText(text, true);
            }

            while (lines.Count > maxLines)
            {
                lines.RemoveAt(lines.Count-1);
            }
        }
            
        return lines.ToArray();
    }

    string[] TokenizeWords (string text)
    {
        // Empty entries are dropped, so runs of spaces count as one separator and words are
        // rejoined with single spaces.
        return text.Split(new char[] { ' ', '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Lowercase only: IndexOfAny is case-sensitive, so a side whose only vowels are uppercase
    /// fails the vowel test in IsHyphenAllowed.
    /// </summary>
    static char[] vocals = new char[] { 'a', 'e', 'i', 'o', 'u', 'ä', 'ü', 'ö' };

    /// <summary>
    /// These prefix, suffix and cluster tables are used twice: HyphenizeWord cuts next to an entry,
    /// and IsHyphenAllowed refuses a cut whose surrounding letters spell one.
    /// </summary>
    static string[] knownPrefixes = new string[] {
        "an", "un", "um", "in", "me", "wo", "be", "ba",
        "su", "ab", "er", "em", "en", "fe", "per", "pro",
        "her", "bre", "mus", "vor", "ver", "ent"
    };

    static string[] knownSuffixes = new string[] {
        "en", "rt", "gs", "hn", "der", "ter", "ung", "ing",
        "lich", "mus", "ngs", "tum", "nen", "chen"
    };

    static string[] connections = new string[] {
        "ch", "ph", "ck", "pf", "br", "pl", "tr", "st",
        "gr", "sch"
    };

    static char[] seperators = new char[] { '-' };

    /// <summary>
    /// Returns the word's pieces in order, without added hyphens, and takes the first acceptable
    /// cut from left to right. A cut is acceptable after an existing dash, forced once the left
    /// part reaches maxCharacterInLine-1 chars, or next to a known table entry where
    /// IsHyphenAllowed agrees. The rest of the word is then rescanned; i is reset to 1 and the loop
    /// increment restarts the scan at 2. With shortestSyllable 2 and a limit of 20, "verstehen"
    /// yields ver, steh and en.
    /// </summary>
    string[] HyphenizeWord (string word)
    {
        List<string> fractions = new List<string>();

        if (word.Length >= shortestSyllable*2)
        {
            for (int i = 1; i < word.Length-1; i++)
            {
                int index = word.IndexOfAny(seperators);

                // An existing '-' at or past shortestSyllable splits the word where the left
                // fraction fits a line, and the dash stays on the left fraction.
                if (index >= shortestSyllable && index + 1 < maxCharacterInLine)
                {
                    MonoBehaviour.print("hypen by seperator: " + word.Substring(0, index+1));
                    fractions.Add(word.Substring(0, index+1));
                    word = word.Substring(index+1);
                    i = 1;
                    continue;
                }

                string first = word.Substring(0, i);
                string last = word.Substring(i);

                if (first.Length >= maxCharacterInLine-1)
                {
                    MonoBehaviour.print("forced hyphen: " + first);
                    fractions.Add(first);
                    word = last;
                    i = 1;
                    continue;
                }

                // textBeforeCut is the whole word up to the split point, so the prefix and suffix
                // checks see all the text before the cut and not only the current fraction.
                string textBeforeCut = first;

                for (int n = fractions.Count-1; n >= 0; n--)
                {
                    textBeforeCut = fractions[n] + textBeforeCut;
                }

                if (!IsHyphenAllowed(textBeforeCut, last))
                {
                    continue;
                }

                if (first != null)
                {
                    foreach (string prefix in knownPrefixes)
                    {
                        // Only the left side is lowercased; the right side is compared as written,
                        // so a capitalised right part never matches.
                        if (textBeforeCut.ToLower().EndsWith(prefix))
                        {
                            fractions.Add(first);
                            word = last;
                            first = null;
                            i = 1;
                            break;
                        }
                        else if (last.StartsWith(prefix))
                        {
                            fractions.Add(first);
                            word = last;
                            first = null;
                            i = 1;
                            break;
                        }
                    }
                }

                if (first != null)
                {
                    foreach (string suffix in knownSuffixes)
                    {
                        if (textBeforeCut.ToLower().EndsWith(suffix))
                        {
                            fractions.Add(first);
                            word = last;
                            first = null;
                            i = 1;
                            break;
                        }
                        else if (last.StartsWith(suffix))
                        {
                            fractions.Add(first);
                            word = last;
                            first = null;
                            i = 1;
                            break;
                        }
                    }
                }

                if (first != null)
                {
                    foreach (string connection in connections)
                    {
                        if (last.StartsWith(connection))
                        {
                            fractions.Add(first);
                            word = last;
                            first = null;
                            i = 1;
                            break;
                        }
                    }
                }
            }
        }

        // The remainder after the last cut is the final piece; the joined string built below only
        // feeds the log message.
        fractions.Add(word);
        word = string.Empty;

        foreach (string fraction in fractions)
        {
            if (!string.IsNullOrEmpty(word))
            {
                word += "-";
            }

            word += fraction;
        }

        MonoBehaviour.print("hyphenzie word: " + word);
        return fractions.ToArray();
    }

    /// <summary>
    /// Refuses a cut when either side is shorter than shortestSyllable or has no vowel, or when the
    /// right side has a dash within its first shortestSyllable+1 chars. It also refuses when the
    /// letters around the cut spell a table entry: first the pair across the cut, then that pair
    /// plus the second letter on the right. "ve" | "rstehen" gives er, a listed prefix, so it is
    /// refused; "ver" | "stehen" gives rs and rst, which are allowed.
    /// </summary>
    bool IsHyphenAllowed (string first, string last)
    {
        if (first.Length < shortestSyllable)
        {
            return false;
        }

        if (last.Length < shortestSyllable)
        {
            return false;
        }

        if (first.IndexOfAny(vocals) == -1)
        {
            return false;
        }

        if (last.IndexOfAny(vocals) == -1)
        {
            return false;
        }

        if (last.IndexOfAny(seperators) >= 0 && last.IndexOfAny(seperators) <= shortestSyllable)
        {
            return false;
        }

        string boundary = string.Empty;

        if (first.Length > 0)
        {
            boundary = first[first.Length-1] + boundary;
        }

        if (last.Length > 0)
        {
            boundary += last[0];
        }

        boundary = boundary.ToLower();

        foreach (string prefix in knownPrefixes)
        {
            if (boundary == prefix)
            {
                return false;
            }
        }

        foreach (string suffix in knownSuffixes)
        {
            if (boundary == suffix)
            {
                return false;
            }
        }

        foreach (string connection in connections)
        {
            if (boundary == connection)
            {
                return false;
            }
        }

        if (last.Length > 1)
        {
            boundary += last[1];
        }

        foreach (string prefix in knownPrefixes)
        {
            if (boundary == prefix)
            {
                return false;
            }
        }

        foreach (string suffix in knownSuffixes)
        {
            if (boundary == suffix)
            {
                return false;
            }
        }

        foreach (string connection in connections)
        {
            if (boundary == connection)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// maxLines of 0 or less means no line limit; maxCharacterInLine of 1 or less makes wrapping a
    /// no-op.
    /// </summary>
    public int maxLines;
    public bool autoWordWrap;
    public int maxCharacterInLine;
    public bool useHyphens;
    public bool forceMaxLineHypens;
    /// <summary>
    /// shortestSyllable is the smallest side a syllable cut may leave; words shorter than
    /// minWordLength are split only when longer than a whole line.
    /// </summary>
    public int minWordLength = 6;
    public int shortestSyllable = 2;

    TextMesh textMesh;
    string lastText;
}
}

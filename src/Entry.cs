/*
 * Serializable data for one entry: text, language, bundle id, flags and an audio clip. ToString
 * yields for example "x,en: Hello".
 */
using UnityEngine;
[System.Serializable]
public class Entry {
    public string text;
    public string language;
    public string bundleId;
    public bool custom;
    public bool downloading;
    public AudioClip clip;
    public string file;

    public override string ToString() {return string.Format("{0},{1}: {2}", bundleId, language, text);}
}

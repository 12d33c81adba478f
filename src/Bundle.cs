/*
 * Data record for one phrase bundle: an id, a language, an optional display name, a custom flag
 * and the list of phrase texts that BundleManager turns into playable entries. It is stored as
 * JSON in PlayerPrefs and supplies a short seal string for signed requests.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bundle : Sealable
{
    // ------------------------------------------------------------------
    // TinyJSON instantiates bundle, so constructor is required
    //
    Bundle() {}

    // ------------------------------------------------------
    public Bundle(string id, string language, string name = null, bool custom = false)
    {
        this.id = id;
        this.language = language;
        this.name = name;
        this.custom = custom;
    }

    // ------------------------------------------------------------------
    public string id;
    public string name;
    public string language;

    public bool custom; // default entries are not custom
    public List<string> items;

    // ------------------------------------------------------------------
    // Seals data for server side security check.
    //
    public string SealData()
    {
        // Only id and language go into the seal, so renaming a bundle or editing its items leaves
        // the seal unchanged.
        return string.Format("Bundle:{0};{1}", id, language);
    }

    // ------------------------------------------------------------------
    public override string ToString()
    {
        // Example: id Custom0, name Mine, language En, four items and custom set give
        // Custom0;Mine;En;4;custom. A null items list prints 0, and a null name prints as an empty
        // field.
        return string.Format("{0};{1};{2};{3};{4}", id, name, language, (items != null ? items.Count : 0), custom ? "custom" : "default");
    }
}

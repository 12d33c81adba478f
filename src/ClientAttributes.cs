/*
 * Serializable record of four client strings (device id, locale, bundle version and bundle id),
 * with a ToString that prints all of them.
 */
using UnityEngine;

// ----------------------------------------------------------------------
[System.Serializable]
public class ClientAttributes
{
    // ------------------------------------------------------------------
    public string deviceId;
    public string locale;
    public string bundleVersion;
    public string bundleId;

    // ------------------------------------------------------------------
    public override string ToString()
    {
        // Null fields print as empty values, so an unset field shows as its name and an equals
        // sign with nothing after.
        return string.Format("[ClientAttributes: deviceId={0}, locale={1}, bundleVersion={2}, bundleId={3}]", 
            deviceId, locale, bundleVersion, bundleId);
    }
}

/*
 * Generic result holder with a payload, an optional alert and an optional numeric error code, all
 * set only through the constructors. BundleManager's download callback treats a missing error code
 * together with a non-null payload as success.
 */
using UnityEngine;

// ----------------------------------------------------------------------
[System.Serializable]
public class JSONResult<T>
{
    // ------------------------------------------------------------------
    public JSONResult() {}

    // ------------------------------------------------------------------
    public JSONResult(T payload)
    {
        // Only the payload is set, so alert stays null and errorCode has no value.
        this.payload = payload;
    }

    // ------------------------------------------------------------------
    public JSONResult(T payload, JSONAlert alert, int? errorCode = null)
    {
        this.payload = payload;
        this.alert = alert;
        this.errorCode = errorCode;
    }

    // ------------------------------------------------------------------
    public JSONResult(JSONAlert alert, int? errorCode = null)
    {
        this.alert = alert;
        // With only an alert, the payload keeps the default of T, which is null for reference
        // types.
        this.errorCode = errorCode;
    }

    // ------------------------------------------------------------------
    public JSONAlert alert { get; private set; }

    // ------------------------------------------------------------------
    public int? errorCode { get; private set; }

    // ------------------------------------------------------------------
    public T payload { get; private set; }
}

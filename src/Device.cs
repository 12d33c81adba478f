/*
 * Snapshot of the running device, taken from Unity's SystemInfo and Application at construction,
 * plus a push token. The values cannot change afterwards, and they form the seal string that
 * SecureRequest hashes.
 */
using System;
using UnityEngine;

// -----------------------------------------------------
[System.Serializable]
public class Device : Sealable
{
    // -----------------------------------------------------
    public Device(string pushToken)
    {
        this.pushToken = pushToken;
        this.name = SystemInfo.deviceName;
        this.model = SystemInfo.deviceModel;
        this.os = SystemInfo.operatingSystem;
        this.platform = Application.platform.ToString();
        this.type = SystemInfo.deviceType.ToString();
    }

    // -----------------------------------------------------
    public string pushToken { get; private set; }
    public string name { get; private set; }
    public string model { get; private set; }
    public string type { get; private set; }
    public string os { get; private set; }
    public string platform { get; private set; }

    // -----------------------------------------------------
    public string SealData()
    {
        // The field order is part of the seal: type comes before platform, and os comes last.
        // Reordering changes every seal computed from a Device.
        return string.Format("Device:{0};{1};{2};{3};{4};{5}", pushToken, name, model, type, platform, os);
    }

    // -----------------------------------------------------
    public override string ToString()
    {
        // Returns the full seal string, so anything that prints a Device also prints its push
        // token.
        return SealData();
    }
}

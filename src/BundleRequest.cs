/*
 * A SecureRequest sealed with the bundle's SealData that also keeps the bundle itself alongside
 * the seal.
 */
using UnityEngine;

public class BundleRequest : SecureRequest
{
    public BundleRequest(Bundle bundle, string salt)
        : base(bundle, salt)
    {
        this.bundle = bundle;
    }

    public Bundle bundle { get; private set; }
}

/*
 * Removes its GameObject at once on enable when delay is zero or less, otherwise delay seconds
 * after Start; destroyOnlyInProduction skips both inside the editor.
 */
using UnityEngine;

public class Destroyer : MonoBehaviour
{
    public bool destroyOnlyInProduction;

    public float delay = 0;

    public Destroyer()
    {
    }

    void OnEnable()
    {
        if (destroyOnlyInProduction && Application.isEditor)
            return;
        if (delay <= 0)
            DestroyImmediate(gameObject);
    }

    void Start()
    {
        if (destroyOnlyInProduction && Application.isEditor)
            return;
        Destroy(gameObject, delay);
    }
}

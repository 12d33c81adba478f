/*
 * When the UIComponent on this object sends OnAction, goes through every entry and switches its
 * GameObject on or off, or flips it, according to the entry's mode.
 */
using UnityEngine;

namespace Tiny
{
public class ActivateAction : UIAction
{
    public SwitchConfig[] switchConfigs;

    void OnAction ()
    {
        foreach (SwitchConfig config in switchConfigs)
        {
            if (config.mode == Switch.enable)
            {
                config.gameObject.SetActive(true);
            }

            if (config.mode == Switch.disable)
            {
                config.gameObject.SetActive(false);
            }

            if (config.mode == Switch.toggle)
            {
                // Toggle reads activeSelf, not activeInHierarchy, so an object that is hidden only
                // by an inactive parent gets switched off.
                config.gameObject.SetActive(!config.gameObject.activeSelf);
            }
        }
    }

    public enum Switch
    {
        enable,
        disable,
        toggle
    }

    [System.Serializable]
    public struct SwitchConfig
    {
        public GameObject gameObject;
        public Switch mode;
    }
}
}

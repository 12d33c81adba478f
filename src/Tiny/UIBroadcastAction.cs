/*
 * On OnAction, broadcasts the named message to target and its children, or through
 * Toolkit.BroadcastAll when no target is set.
 */
using UnityEngine;

namespace Tiny
{
public class UIBroadcastAction : UIAction
{
    public GameObject target;
    public string broadcast;

    void OnAction ()
    {
        if (target != null)
        {
            target.BroadcastMessage(broadcast);
        }
        else
        {
            Toolkit.BroadcastAll(broadcast);
        }
    }
}
}

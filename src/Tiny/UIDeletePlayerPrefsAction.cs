/*
 * On OnAction, deletes every PlayerPrefs key and value.
 */
using UnityEngine;

namespace Tiny
{
public class UIDeletePlayerPrefsAction : UIAction
{
    void OnAction ()
    {
        PlayerPrefs.DeleteAll();
    }
}
}

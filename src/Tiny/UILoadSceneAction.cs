/*
 * On OnAction, loads the named scene, or reloads the current one when scene is null or empty.
 */
using UnityEngine;

namespace Tiny
{
public class UILoadSceneAction : UIAction
{
    public string scene;

    void OnAction ()
    {
        if (string.IsNullOrEmpty(scene))
        {
            Application.LoadLevel(Application.loadedLevel);
        }
        else
        {
            Application.LoadLevel(scene);
        }
    }
}
}

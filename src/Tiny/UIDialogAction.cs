/*
 * On OnAction, defers through Toolkit.InvokeDelayedAction a step that can first dispose the
 * showing top dialog and then toggles the assigned dialog: disposed if showing, otherwise shown.
 */
using UnityEngine;

namespace Tiny
{
public class UIDialogAction : UIAction
{
    public UIDialog dialog;
    public bool dismissTopDialog;

    void OnAction ()
    {
        Toolkit.InvokeDelayedAction(() =>
        {
            Dismiss();
        });
    }

    void Dismiss ()
    {
        if (dismissTopDialog && UIDialog.TopDialog != null && UIDialog.TopDialog.IsShowing)
        {
            UIDialog.TopDialog.Dispose();
        }

        if (dialog != null)
        {
            if (dialog.IsShowing)
            {
                dialog.Dispose();
            }
            else
            {
                dialog.Show();
            }
        }
    }
}
}

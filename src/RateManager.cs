/*
 * Decides when to show the rating dialog. A PlayerPrefs flag records whether the user has rated,
 * and until then the dialog is offered on every ratePullCount-th pull. OnPulled runs after each
 * pull and asks RateController to show it.
 */
using UnityEngine;

public class RateManager : MonoBehaviour 
{
    // ------------------------------------------------------------------
    public int ratePullCount;

    // ------------------------------------------------------------------
    public static bool rated
    {
        get
        {
            // Any nonzero stored value reads as rated, and a missing key reads as not rated.
            return (PlayerPrefs.GetInt(Key.RATED, 0)) == 0 ? false : true;
        }

        set
        {
            // Stored as 1 or 0 because PlayerPrefs has no boolean type.
            PlayerPrefs.SetInt(Key.RATED, value ? 1 : 0);
        }
    }

    // ------------------------------------------------------------------
    public static bool showRateDialog
    {
        get
        {
            // Uses the ratePullCount of the RateManager found in the scene. Example: with
            // ratePullCount 5 the dialog is due at pulls 5, 10, 15 and so on, and also when
            // pullCount is 0.
            var ratePullCount = Toolkit.FindObjectOfType<RateManager>(true).ratePullCount;
            return !rated && FlapController.pullCount % ratePullCount == 0;
        }
    }

    // ------------------------------------------------------------------
    void Start() {
        Debug.Log("rated = " + rated);
    }

    // ------------------------------------------------------------------
    void OnPulled()
    {
        // callback from FlapController
        // intentionally using SendMessage+OnPulled instead of SendMessage+Show
        // for portability!
        //
        if (showRateDialog)
        {
            Singelton<RateController>.Instance.Show();
        }
    }
}

/*
 * Start screen with play, Facebook and Google sign-in buttons whose click handlers the caller
 * supplies.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class HelloSceneViewPresenter : MonoBehaviour
{
    public Button facebookBtn;
    public Button googleBtn;
    public Button playBtn;
    public CircularProgress circularProgress;

    public HelloSceneViewPresenter() {
    }

    public void SetTranslation(Translation transl) {
        Text playTxt = playBtn.GetComponentInChildren<Text>();
        Text facebookTxt = facebookBtn.GetComponentInChildren<Text>();
        Text googleTxt = googleBtn.GetComponentInChildren<Text>();
        playTxt.text = transl.HELLO_SCENE_PLAY;
        facebookTxt.text = transl.HELLO_SCENE_SIGIN;
        googleTxt.text = transl.HELLO_SCENE_SIGIN;
        // Both sign-in buttons are hidden after their labels are set, so only the play button of
        // the three stays visible; handlers can still be attached to them but can't be reached by
        // clicking.
        facebookBtn.gameObject.SetActive(false);
        googleBtn.gameObject.SetActive(false);
    }

    public void SetPlayBtnAction(UnityAction action) {
        playBtn.onClick.AddListener(action);
    }

    public void SetFacebookBtnAction(UnityAction action) {
        facebookBtn.onClick.AddListener(action);
    }

    public void SetGoogleBtnAction(UnityAction action) {
        googleBtn.onClick.AddListener(action);
    }
}

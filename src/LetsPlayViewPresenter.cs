/*
 * Main-menu view that shows fruits, jam rate and lives from a player record, plus a lives timer
 * string supplied by the caller, and attaches caller actions to its four buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LetsPlayViewPresenter : MonoBehaviour
{
    public Button settingsButton;
    public Button helpButton;
    public Button startButton;
    public Button lifesMenuButton;
    public Text fruitsText;
    public Text jamText;
    public Text lifesText;
    public Text lifesTimerText;
    public CircularProgress circularProgress;

    public LetsPlayViewPresenter () {
    }

    public void UpdateUserData(PlayerModel.PlayerPOJO player) {
        // The int casts drop any fractional part before display, so 12.9 fruits shows as 12.
        fruitsText.text = (int)player.fruits + string.Empty;
        jamText.text = (int)player.jamrate + string.Empty;
        lifesText.text = player.lifes + string.Empty;
    }

    public void UpdateTimerText(string str) {
        lifesTimerText.text = str;
    }

    /// <summary>
    /// Each setter adds a listener, so repeated calls stack actions rather than replacing them.
    /// </summary>
    public void SetLifesMenuButtonAction(UnityAction action) {
        lifesMenuButton.onClick.AddListener (action);
    }

    public void SetSettingsButtonAction(UnityAction action) {
        settingsButton.onClick.AddListener (action);
    }

    public void SetHelpButtonAction(UnityAction action) {
        helpButton.onClick.AddListener (action);
    }

    public void SetStartButtonAction(UnityAction action) {
        startButton.onClick.AddListener (action);
    }

    public void SetTranslation(Translation transl) {
        startButton.GetComponentInChildren<Text>().text = transl.START_TEXT;
    }
}

/*
 * Sets the in-game menu's fruit count text and attaches click handlers to its jam and time
 * buttons; each call adds a listener, none are removed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MenuViewPresenter : MonoBehaviour
{
    public Text fruitsText;
    public Button jamButton;
    public Button timeButton;

    public void SetFruits(int fruits) {
        fruitsText.text = fruits + string.Empty;
    }

    public void SetJamButtonAction(UnityAction action) {
        jamButton.onClick.AddListener(action);
    }

    public void SetTimeButtonAction(UnityAction action) {
        timeButton.onClick.AddListener(action);
    }
}

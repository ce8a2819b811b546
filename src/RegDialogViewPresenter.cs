/*
 * Drives the name-entry dialog: labels its confirm button from a translation, attaches the confirm
 * handler, activates the dialog's object and returns the name typed into its field.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RegDialogViewPresenter : MonoBehaviour
{
    public InputField nameField;
    public Button confirmButton;

    public void SetTranslation(Translation transl) {
        confirmButton.GetComponentInChildren<Text>().text = transl.HELLO_SCENE_PLAY;
    }

    public void SetConfirmAction(UnityAction action) {
        confirmButton.onClick.AddListener(action);
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public string GetFieldValue() {
        return nameField.text;
    }
}

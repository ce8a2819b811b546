/*
 * Confirmation dialog: the caller supplies the prompt text and the confirm and cancel click
 * handlers, and the dialog is shown or hidden by activating its GameObject. While it is shown,
 * Escape hides it without running the cancel handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AreUSureDialogViewPresenter : MonoBehaviour
{
    public Button ConfirmButton;
    public Button CancelmButton;
    public Text ExitConfirmationText;

    void Start ()
    {
    }

    void Update ()
    {
        //For PC
        if (Input.GetKeyDown(KeyCode.Escape))
            Hide ();
    }

    public void SetTranslation(Translation transl)
    {
        ExitConfirmationText.text = transl.ARE_YOU_SURE;
    }

    /// <summary>
    /// Listeners accumulate, so calling this twice runs both actions on each click.
    /// </summary>
    public void SetConfirmButtonAction(UnityAction action)
    {
        ConfirmButton.onClick.AddListener (action);
    }

    public void SetCancelButtonAction(UnityAction action)
    {
        CancelmButton.onClick.AddListener(action);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

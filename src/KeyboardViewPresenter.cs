/*
 * On-screen keyboard for typing a word into inputText. SetKeyboardLang picks child 0 or 1 as the
 * active layout and installs a first-press callback with KeyBoardBtnViewPresenter. That callback
 * hides the help canvas and appends the letter. It then swaps itself for plain appending and wires
 * both remove buttons to deleteLetter, so deleting works only after the first key press.
 */
using UnityEngine;
using MySpace;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using UnityEngine.Events;

public class KeyboardViewPresenter : MonoBehaviour
{
    public GameObject keyboard;
    public Text inputText;
    public Button okButton;
    public Button ruRemove;
    public Button enRemove;
    public GameObject HelpCanvas;
    private Hashtable textEffectHT;
    private bool showHelp = true;

    public string GetInputText() {
        return inputText.text;
    }

    public void SetOkButtonAction(UnityAction action) {
        okButton.onClick.AddListener(action);
    }

    public void SetStartLetter(string letter) {
        inputText.text = letter;
    }

    public void SetKeyboardLang(int language) {
        // Language 0 keeps child 0; any other value keeps child 1, and the other layout is hidden.
        if (language == 0) {
            gameObject.transform.GetChild (1).gameObject.SetActive (false);
            keyboard = gameObject.transform.GetChild (0).gameObject;
        } else {
            gameObject.transform.GetChild (0).gameObject.SetActive (false);
            keyboard = gameObject.transform.GetChild (1).gameObject;
        }

        KeyBoardBtnViewPresenter.SetCallback(delegate(string letter) {
            HideHelpCanvas();
            showHelp = false;
            appendEditText (letter);
            KeyBoardBtnViewPresenter.SetCallback(appendEditText);

            // Existing listeners are cleared first, so afterwards each remove button has exactly
            // one deleteLetter handler.
            ruRemove.onClick.RemoveAllListeners();
            enRemove.onClick.RemoveAllListeners();
            ruRemove.onClick.AddListener(deleteLetter);
            enRemove.onClick.AddListener(deleteLetter);
        });
    }

    public void ShakeInputField() {
        iTween.ShakePosition(inputText.gameObject, GetWordEffectHT());
    }

    private void deleteLetter() {
        Effects.PlayKeyClickSound();
        // This keeps at least one character, so the start letter can't be erased: "ca" becomes
        // "c", and "c" stays.
        if (inputText.text.Length > 1) {
            inputText.text = inputText.text.Substring(0, inputText.text.Length - 1);
        }
    }

    private void appendEditText(string str) {
        inputText.text += str;
        Effects.PlayKeyClickSound ();
    }

    private Hashtable GetWordEffectHT() {
        // The shake parameters are built once and cached for later shakes.
        if (textEffectHT == null) {
            textEffectHT = new Hashtable();
            textEffectHT.Add("x", 0.5f);
            textEffectHT.Add ("y", 0.5f);
            textEffectHT.Add ("time", 0.5f);
        }
        return textEffectHT;
    }

    public void SetHelpTranslation(Translation trans) {
        HelpCanvas.GetComponentInChildren<Text>().text = trans.ENTER_THE_WORD;
    }

    public void HideHelpCanvas() {
        HelpCanvas.SetActive (false);
    }
}

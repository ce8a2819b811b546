/*
 * Language picker that marks the chosen language button with its check object, one check at a
 * time, and sizes both button labels from the English label's length.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CkeckLangViewPresenter : MonoBehaviour
{
    public Button[] langButtons;
    public GameObject[] langChecks;
    public Text menuNameText;
    private int checkedIndex;

    void Start ()
    {
        for(int i=0; i<langChecks.Length; i++) {
            langChecks [i].SetActive (false);
        }
        // checkedIndex defaults to 0, so the first language is checked unless CheckLang ran
        // earlier.
        CheckLang (checkedIndex);
    }

    public void SetTranslation(Translation transl) {
        menuNameText.text = transl.CHECK_LANG_MENU_NAME;
        langButtons[0].GetComponentInChildren<Text>().text = transl.LANG_TEXT_EN;
        langButtons[1].GetComponentInChildren<Text>().text = transl.LANG_TEXT_RU;

        // Example: a 240-wide button gives 240/1.2 = 200, and a 7-character label gives 200/7 =
        // 28, which both buttons get.
        int size = Utils.GetFontSize(
            (int)(langButtons[0].GetComponent<RectTransform>().rect.size.x / 1.2),
            transl.LANG_TEXT_EN.Length);
        langButtons[0].GetComponentInChildren<Text>().fontSize = size;
        langButtons[1].GetComponentInChildren<Text>().fontSize = size;
    }

    public void CheckLang(int i) {
        langChecks[checkedIndex].SetActive(false);
        langChecks[i].SetActive(true);
        checkedIndex = i;
    }
}

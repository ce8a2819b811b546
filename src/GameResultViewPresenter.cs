/*
 * End-of-game screen that fills localized labels, picks a ribbon sprite by index, shows the jam
 * and fruit scores, and forwards its five buttons' clicks to actions the caller supplies. Font
 * sizes come from Utils.GetFontSize, which divides an available width by a label length. Each
 * label group shares one size, worked out from a single reference label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameResultViewPresenter : MonoBehaviour
{
    public Button ExitButton;
    public GameObject ResultRibbon;
    public Text JamText;
    public Text Fruitstext;
    public Text JamRate;
    public Text FruitsNumber;
    public Button PlayButton;
    public Button ShareButton;
    public Text RateQuestion;
    public Button YesButton;
    public Button NotReallyButton;
    public Sprite[] Ribbons;

    void Start ()
    {
    }

    public void SetTranslation(Translation transl, int i) {
        JamText.text = transl.JAM;
        Fruitstext.text = transl.FRUITS;

        // Example: a parent 320 wide gives 320/1.6 = 200, and a six-character FRUITS text plus 3
        // gives 9, so both labels get 200/9 = 22.
        int size = Utils.GetFontSize(
            (int)(Fruitstext.transform.parent.gameObject.GetComponent<RectTransform>().rect.size.x / 1.6),
            transl.FRUITS.Length + 3);
        JamText.fontSize = size;
        Fruitstext.fontSize = size;      

        PlayButton.GetComponentInChildren<Text>().text = transl.PLAY_AGAIN;
        ShareButton.GetComponentInChildren<Text>().text = transl.SHARE;
        // Here the button width is multiplied by 1.3 before dividing by the PLAY_AGAIN length, and
        // the share label reuses the result.
        size = Utils.GetFontSize(
            (int)(1.3 * PlayButton.GetComponent<RectTransform>().rect.size.x),
            transl.PLAY_AGAIN.Length);
        PlayButton.GetComponentInChildren<Text>().fontSize = size;
        ShareButton.GetComponentInChildren<Text>().fontSize = size;


        RateQuestion.text = transl.DO_U_ENJOY;        
        YesButton.GetComponentInChildren<Text>().text = transl.YES;
        NotReallyButton.GetComponentInChildren<Text>().text = transl.NOT_REALLY;
        size = Utils.GetFontSize(
            (int)NotReallyButton.GetComponent<RectTransform>().rect.size.x,
            transl.NOT_REALLY.Length);
        YesButton.GetComponentInChildren<Text>().fontSize = size;
        NotReallyButton.GetComponentInChildren<Text>().fontSize = size;

        // i must be a valid index into Ribbons.
        ResultRibbon.GetComponent<Image>().sprite = Ribbons[i];
    }

    public void SetScore(int jam, int fruits) {
        JamRate.text = jam + string.Empty;
        FruitsNumber.text = fruits + string.Empty;
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Listeners accumulate on the button, so repeat calls add handlers rather than replace them.
    /// </summary>
    public void SetExitButtonAction(UnityAction action) {
        ExitButton.onClick.AddListener (action);
    }

    public void SetPlayButtonAction(UnityAction action) {
        PlayButton.onClick.AddListener (action);
    }

    public void SetShareButtonAction(UnityAction action) {
        ShareButton.onClick.AddListener (action);
    }

    public void SetYesButtonAction(UnityAction action) {
        YesButton.onClick.AddListener (action);
    }

    public void SetNotReallyButtonAction(UnityAction action) {
        NotReallyButton.onClick.AddListener (action);
    }
}

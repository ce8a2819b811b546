/*
 * Out-of-lives panel that shows localized texts and the prices for buying a life with fruits or
 * bucks. It offers the video-ad button only if an ad is ready when Show runs. The fruits and ad
 * buttons log an Analytics event before the caller's action. Start hides the panel, and Escape or
 * Hide deactivates it, plays the key click sound and clears the flag that IsVisible reports.
 */
using UnityEngine;
using MySpace;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class CanvasLifeViewPresenter : MonoBehaviour
{
    public Text mainText;
    public Text textGetOneLife;
    public Text textGetThreeLifes;
    public Text timerText;
    public Button fruitsBuyButton;
    public Button bucksBuyButton;
    public Button AdVideoBtn;

    private bool isVisible;

    void Start ()
    {
        Hide ();
    }

    void Update ()
    {
        //For PC
        if (Input.GetKeyDown(KeyCode.Escape))
            Hide ();
    }

    public void SetTranslation(Translation transl) {
        mainText.text = transl.NO_LIFES_LEFT;
        textGetOneLife.text = transl.GET_ONE_LIFE;
        textGetThreeLifes.text = transl.GET_ALL_LIFES;
    }

    public void SetFruitsBuyButtonAction(UnityAction action) {
        // This listener is added first, so the event recording whether an ad was ready at click
        // time is logged before the caller's action runs.
        fruitsBuyButton.onClick.AddListener(() => {
            if (Advertisement.IsReady(null)) {
                Analytics.CustomEvent("BuyLifesFruits - Ad ready", new Dictionary<string, object>());
            } else {
                Analytics.CustomEvent("BuyLifesFruits - Ad not ready", new Dictionary<string, object>());
            }
        });
        fruitsBuyButton.onClick.AddListener (action);
    }

    public void SetLifePriceFruits(int price) {
        fruitsBuyButton.GetComponentInChildren<Text>().text = price + string.Empty;
    }

    public void SetLifePriceBucks(int price) {
        // The price Text must sit on the first child of the bucks button, while the fruits button
        // searches all of its children.
        bucksBuyButton.transform.GetChild (0).gameObject.GetComponent<Text> ().text = price + string.Empty;
    }

    public void Show() {
        isVisible = true;
        gameObject.SetActive (true);

        // Ad readiness is checked once per Show; if an ad becomes ready while the panel is open,
        // the button stays hidden until Show runs again.
        if (Advertisement.isReady(null)) {
            Debug.Log("UAd Ready");
            Analytics.CustomEvent("UAd ready", new Dictionary<string, object>());
            textGetThreeLifes.gameObject.SetActive(true);
            AdVideoBtn.gameObject.SetActive (true);
        } else {
            Debug.Log("UAd Not Ready");
            textGetThreeLifes.gameObject.SetActive(false);
            AdVideoBtn.gameObject.SetActive (false);
        }
    }

    public void AdVideoBtnClickListener(UnityAction action) {
        AdVideoBtn.onClick.AddListener (() => {
            Analytics.CustomEvent("UAd btn click", new Dictionary<string, object>());
        });
        AdVideoBtn.onClick.AddListener (action);
    }

    public void Hide() {
        Effects.PlayKeyClickSound ();
        isVisible = false;
        gameObject.SetActive (false);
    }

    public bool IsVisible() {
        return isVisible;
    }
}

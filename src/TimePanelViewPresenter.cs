/*
 * Sets the timer text to whole seconds and the bar's fill amount, which Unity keeps between 0 and
 * 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimePanelViewPresenter : MonoBehaviour
{
    public Text timerText;
    public Image timeBar;

    public void SetTimerText(int seconds) {
        timerText.text = seconds + string.Empty;
    }

    public void SetTimeBarFill(float fill) {
        timeBar.fillAmount = fill;
    }
}

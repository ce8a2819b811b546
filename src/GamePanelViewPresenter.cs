/*
 * Chat-like word list: each word becomes a copy of the left or right prefab, depending on whether
 * the local player sent it, with name, icon and word filled in. The list then scrolls to the
 * newest entry. It also appends "has left" notices and shows the opponent count.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePanelViewPresenter : MonoBehaviour
{
    public GameObject WordViewLeft;
    public GameObject WordViewRight;
    public GameObject SmbLeftText;
    public GameObject ContentPanel;
    public Text OpponentsText;

    public void AddWord(string word, string playerName, Sprite playerIcon, bool isYourWord) {
        GameObject prefab;
        if (isYourWord) {
            prefab = WordViewRight;
        } else {
            prefab = WordViewLeft;
        }

        GameObject newListEntity = Instantiate(prefab);
        WordViewPresenter wordView = newListEntity.GetComponent<WordViewPresenter> ();
        wordView.playerName.text = playerName;
        wordView.word.text = word;   
        wordView.playerIcon.sprite = playerIcon;
        // Passing false keeps the prefab's local layout instead of preserving its world position
        // under the new parent.
        newListEntity.transform.SetParent(ContentPanel.transform, false);

        Debug.Log("word" + word + "added");

        // Zero is the bottom of the vertical scroll range, so the view jumps to the end of the
        // list.
        ContentPanel.GetComponentInParent<ScrollRect> ().verticalNormalizedPosition = 0;
    }

    public void AddSmbLeftMessage(string message, Translation translation) {
        GameObject newSmbLeft = Instantiate(SmbLeftText);
        Text text = newSmbLeft.GetComponent<Text> ();
        text.text = message + " " + translation.HAS_LEFT;
        newSmbLeft.transform.SetParent(ContentPanel.transform, false);
    }

    public void ShowTextOpponents() {
        OpponentsText.gameObject.SetActive(true);
    }

    public void HideTextOpponents() {
        OpponentsText.gameObject.SetActive(false);
    }

    public void SetTextOpponents(int count, Translation transl) {
        OpponentsText.text = transl.OPPONENTS + count;
    }
}

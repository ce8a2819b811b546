/*
 * Holds the player-name text, word text and player icon of an entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordViewPresenter : MonoBehaviour
{
    public Text playerName;
    public Text word;
    public Image playerIcon;
}

/*
 * Holds the icon and name text of one lobby player-list entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerListEntityViewPresenter : MonoBehaviour
{
    public Image playerIcon;
    public Text playerName;
}

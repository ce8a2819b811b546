/*
 * Lobby view listing joined players. Each player becomes a prefab copy with an icon, full name and
 * a GameObject name equal to the player id, which RemovePlayerFromList later looks up. The start
 * button appears only for the admin, and the button handlers and localized texts come from the
 * caller.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LobbyViewPresenter : MonoBehaviour
{
    public Button backButton;
    public Button helpButton;
    public Button settingsButton;
    public Button startButton;
    public Text fruitsText;
    public Text jamText;
    public Text listJoinedText;
    public GameObject playerPrefab;
    public GameObject listContentPanel;
    public CircularProgress circularProgress;

    public LobbyViewPresenter()
    {
    }

    void Start ()
    {
    }

    void Update ()
    {
    }

    public void SetBackButtonAction(UnityAction action) {
        backButton.onClick.AddListener(action);
    }

    public void SetHelpButtonAction(UnityAction action) {
        helpButton.onClick.AddListener(action);
    }

    public void SetSettingsButtonAction(UnityAction action) {
        settingsButton.onClick.AddListener(action);
    }

    public void SetStartButtonAction(UnityAction action) {
        startButton.onClick.AddListener(action);
    }

    public void SetTranslation(Translation transl) {
        startButton.GetComponentInChildren<Text>().text = transl.START_TEXT;
        listJoinedText.text = transl.LIST_ALREADY_JOINED;
    }

    public void SetUpMenu(PlayerModel.PlayerPOJO player) {
        fruitsText.text = (int)player.fruits + string.Empty;
        jamText.text = (int)player.jamrate + string.Empty;
    }

    public void AddPlayerToList(MyWebSocket.WSPlayer player, Sprite[] userPics) {
        GameObject newListEntity = Instantiate(playerPrefab);
        newListEntity.SetActive (true);
        PlayerListEntityViewPresenter playerListEntityViewPresenter = newListEntity.GetComponent<PlayerListEntityViewPresenter> ();

        //Icon
        string strPic = player.photourl.Substring(3, player.photourl.Length - 3);
        int picNumber = System.Convert.ToInt32 (strPic);
        // Indexes past the end of the sprite array fall back to sprite 0.
        if (picNumber >= userPics.Length) {
            picNumber = 0;
        }
        playerListEntityViewPresenter.playerIcon.sprite = userPics[picNumber];
        //Name
        playerListEntityViewPresenter.playerName.text = player.fname + " " + player.lname;
        //Id
        playerListEntityViewPresenter.name = player.playerid;

        newListEntity.transform.SetParent(listContentPanel.transform, false);
    }

    public void RemovePlayerFromList(string id) {
        try {
            // This detaches the entry from the list instead of destroying it; for an unknown id
            // Find returns null, and the resulting exception is caught and logged.
            listContentPanel.transform.Find (id).parent = null;
        } catch (System.Exception e) {
            Debug.Log (e.Message);
        }
    }

    public void SetAdminButton(bool IsAdmin) {
        startButton.gameObject.SetActive(IsAdmin);
    }
}

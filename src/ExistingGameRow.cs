/*
 * Fills one list row for a multiplayer game, showing the opponent's name, online state, result and
 * time since the last turn, along with the opponent's avatar. Init stores the game info,
 * subscribes to the static DoomstarUser.onAvatarLoaded event and calls Refresh. Refresh asks for
 * the avatar at once; if it is not ready yet, the event handler fills it in later. Reset clears
 * click listeners and unsubscribes from that event, so each Init has to be paired with a Reset
 * before the row is used again, or the handler runs once per subscription.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExistingGameRow : MonoBehaviour {
    public RawImage mainImage;
    public RawImage placeholderImage;
    public Button mainBtn;
    public GameObject onlineInd;
    public GameObject offlineInd;
    public TMP_Text opponentNameLbl;
    public TMP_Text lastTurnTitleLbl;
    public TMP_Text lastTurnLbl;

    public MultiplayerGameInfo multiplayerGameInfo { get; private set; }

    public event Action<MultiplayerGameInfo> onClick;

    private string oppSteamId;

    public void Init(MultiplayerGameInfo multiplayerGameInfo) {
        this.multiplayerGameInfo = multiplayerGameInfo;
        
        mainImage.texture = null;
        mainImage.gameObject.SetActive(false);

        DoomstarUser.onAvatarLoaded += DoomstarUser_onAvatarLoaded;
        Refresh();

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Only the MEDIUM avatar of the opponent stored by the last Refresh is used. The y scale of -1
    /// flips the texture vertically, as in Refresh.
    /// </summary>
    private void DoomstarUser_onAvatarLoaded(DoomstarUser.AvatarSize avatarSize, ulong id, Texture2D texture) {
        Debug.Log($"DoomstarUser_onAvatarLoaded - avatarSize:{avatarSize}, id:{id}, texture:{texture}");
        if (id.ToString() == oppSteamId && avatarSize == DoomstarUser.AvatarSize.MEDIUM) {
            mainImage.texture = texture;
            mainImage.rectTransform.localScale = new Vector3(1f, -1f, 1f);
            // The texture is converted to a bool here, which is true when it is non-null, so the
            // placeholder shows until an avatar arrives.
            mainImage.gameObject.SetActive(mainImage.texture);
            placeholderImage.gameObject.SetActive(!mainImage.texture);
        }
    }

    public void Refresh() {
        bool isMyTurn = multiplayerGameInfo.turnId == DoomstarUser.me.id;
        bool isPlayer1 = multiplayerGameInfo.player1Id == DoomstarUser.me.id;
        // This is a victory only for an ended game that the local player's slot won. For example,
        // if the player is player 1 and winnerId equals player1Id, the label reads "You won!".
        bool isVictory = multiplayerGameInfo.status == MultiplayerGameInfo.Status.Ended && (isPlayer1 ? multiplayerGameInfo.player1Id == multiplayerGameInfo.winnerId : multiplayerGameInfo.player2Id == multiplayerGameInfo.winnerId);
        bool isOtherUserOnline = isPlayer1 ? multiplayerGameInfo.player2Online : multiplayerGameInfo.player1Online;

        onlineInd.SetActive(isOtherUserOnline);
        offlineInd.SetActive(!isOtherUserOnline);
        // The title is reset on every refresh so that a row reused after an ended game does not
        // keep "You won!" or "You lost".
        lastTurnTitleLbl.text = "Last turn";

        // An open game has no opponent yet, so the offline indicator is hidden and the password is
        // shown when one is set.
        if (multiplayerGameInfo.status == MultiplayerGameInfo.Status.Open) {
            offlineInd.SetActive(false);
            if (string.IsNullOrEmpty(multiplayerGameInfo.password)) {
                opponentNameLbl.text = "[WAITING]";
            } else {
                opponentNameLbl.text = "[WAITING]\n<size=-10>Password: " + multiplayerGameInfo.password + "</size>";
            }
        } else if (multiplayerGameInfo.status == MultiplayerGameInfo.Status.Ended) {
            opponentNameLbl.text = (isPlayer1 ? multiplayerGameInfo.player2Name : multiplayerGameInfo.player1Name) + "\n<size=-12>" + ((isPlayer1 ? multiplayerGameInfo.player2Online : multiplayerGameInfo.player1Online) ? "[ONLINE]" : "<#777777>[OFFLINE]</color>") + "</size>";
            lastTurnTitleLbl.text = isVictory ? "You won!" : "You lost";
        } else {
            opponentNameLbl.text = (isPlayer1 ? multiplayerGameInfo.player2Name : multiplayerGameInfo.player1Name) + "\n<size=-12>" + ((isPlayer1 ? multiplayerGameInfo.player2Online : multiplayerGameInfo.player1Online) ? "[ONLINE]" : "<#777777>[OFFLINE]</color>") + "</size>";
        }
        opponentNameLbl.text = opponentNameLbl.text;

        // The server gives lastEdited in UTC.
        DateTime dateTimeNow = DateTime.UtcNow;
        lastTurnLbl.text = (dateTimeNow - multiplayerGameInfo.lastEdited).TotalSeconds.FormatTimeSingle() + " ago";

        oppSteamId = isPlayer1 ? multiplayerGameInfo.player2SteamID : multiplayerGameInfo.player1SteamID;
        // When the opponent has no Steam id, the avatar state is left as Init or Reset set it.
        if (oppSteamId.Length > 0) {
            mainImage.texture = DoomstarUser.GetAvatarTexture(DoomstarUser.AvatarSize.MEDIUM, true, oppSteamId);
            mainImage.rectTransform.localScale = new Vector3(1f, -1f, 1f);
            mainImage.gameObject.SetActive(mainImage.texture);
            placeholderImage.gameObject.SetActive(!mainImage.texture);
        }
    }

    public void Reset() {
        onClick = null;
        DoomstarUser.onAvatarLoaded -= DoomstarUser_onAvatarLoaded;

        mainImage.texture = null;
        mainImage.gameObject.SetActive(false);
        placeholderImage.gameObject.SetActive(true);
    }
    
    public void Click() {
        onClick?.Invoke(multiplayerGameInfo);
    }
}

/*
 * Shows the end-of-match panel for a multiplayer game, with the winning player's name looked up by
 * its id, and offers a return to the multiplayer menu.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameUIFinishedMultiplayerPanel : MonoBehaviour {
    public TMP_Text titleLbl;

    public Button mainMenuBtn;

    public void ReturnToMainMenu() {
        SceneManager.instance.ReturnToMultiplayerMenu();
    }

    public void Activate(Game game) {
        Player winningPlayer = game.GetPlayerById(game.winningPlayerId);

        titleLbl.text = winningPlayer.name + " was victorious!";

        gameObject.SetActive(true);
    }
}

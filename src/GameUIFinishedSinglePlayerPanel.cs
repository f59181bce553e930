/*
 * Shows the end of a single-player game. The AI character from the game settings posts its defeat
 * or victory line in player 2's chat, and the title is picked from the finish state and the
 * result. The panel then shows the opponent's avatar, and offers a replay only after a loss.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameUIFinishedSinglePlayerPanel : MonoBehaviour {
    public TMP_Text titleLbl;
    public RawImage profileImg;

    public Button tryAgainBtn;
    
    private void Awake() {
        tryAgainBtn.onClick.AddListener(() => {
            SceneManager.instance.ReplayGame();
        });
    }

    public void Activate(Game game) {
        Scenario scenario = Scenario.GetScenarioById(game.settings.scenarioId);

        GameUIManager.instance.player2Panel.chatBox.Display(new List<string>() {
            Lexicon.GetCharacterText(
                game.IsPlayerVictory()
                    ? Lexicon.CharacterTextType.Defeat
                    : Lexicon.CharacterTextType.Victory,
                game.settings.ai.character
            )
        },
        -1f);

        if (game.finishState == Game.FinishState.TIMED_OUT) {
            titleLbl.text = (game.IsPlayerVictory() ? "You won because of enemy passivity!" : "You lost due to not attacking!");
        } else {
            // A loss whose finish state is DRAWN is worded as mutual destruction.
            titleLbl.text = game.IsPlayerVictory() ? "You defeated " + game.settings.ai.character.GetName() + "!" : (game.finishState == Game.FinishState.DRAWN ? "You and " + game.settings.ai.character.GetName() + " destroyed each other!" : game.settings.ai.character.GetName() + " defeated you!");
        }
        
        Player oppPlayer = Player.me.GetOpponent();
        profileImg.texture = oppPlayer.GetAvatarTexture();
        // Steam avatars get a y scale of -1 so they display upright; other avatars keep the normal
        // scale.
        profileImg.rectTransform.localScale = oppPlayer.IsSteamUser() ? new Vector3(1f, -1f, 1f) : new Vector3(1f, 1f, 1f);

        gameObject.SetActive(true);
    }
}

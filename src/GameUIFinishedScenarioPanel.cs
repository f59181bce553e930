/*
 * Shows the end of a campaign scenario. The AI character posts its defeat or victory line in
 * player 2's chat box, and the title is set from the finish state and the result. The opponent's
 * avatar is shown, and either a next-scenario button or a try-again button is offered.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameUIFinishedScenarioPanel : MonoBehaviour {
    public TMP_Text titleLbl;
    public RawImage profileImg;

    public Button nextScenarioBtn;
    public Button tryAgainBtn;

    private Scenario nextScenario;
    
    private void Awake() {
        nextScenarioBtn.onClick.AddListener(() => {
            SceneManager.instance.ReturnToCampaignMenu();
        });
        tryAgainBtn.onClick.AddListener(() => {
            SceneManager.instance.ReplayGame();
        });
    }
    
    public void Activate(Game game) {
        Scenario scenario = Scenario.GetScenarioById(game.settings.scenarioId);

        // The character's line is the opposite of the player's result: the AI speaks its Defeat
        // text when the player wins.
        GameUIManager.instance.player2Panel.chatBox.Display(new List<string>() {
            Lexicon.GetCharacterText(
                game.IsPlayerVictory() 
                    ? Lexicon.CharacterTextType.Defeat 
                    : Lexicon.CharacterTextType.Victory,
                scenario.gameSettings.ai.character
            )
        }, 
        -1f);

        if (game.finishState == Game.FinishState.TIMED_OUT) {
            titleLbl.text = (game.IsPlayerVictory() ? "You won because of enemy passivity!" : "You lost due to not attacking!");
        } else {
            // When the finish is not a timeout, a loss whose state is DRAWN gets the "destroyed
            // each other" title instead of "defeated you".
            titleLbl.text = (game.IsPlayerVictory() ? "You defeated " + scenario.gameSettings.ai.character.GetName() + "!" : (game.finishState == Game.FinishState.DRAWN ? "You and " + scenario.gameSettings.ai.character.GetName() + " destroyed each other!" : scenario.gameSettings.ai.character.GetName() + " defeated you!"));
        }

        Player oppPlayer = Player.me.GetOpponent();
        profileImg.texture = oppPlayer.GetAvatarTexture();
        // Avatars of Steam users are flipped vertically with a y scale of -1, while other avatars
        // keep the normal scale.
        profileImg.rectTransform.localScale = oppPlayer.IsSteamUser() ? new Vector3(1f, -1f, 1f) : new Vector3(1f, 1f, 1f);

        nextScenario = Scenario.GetNextScenario(scenario);

        // The next-scenario button appears only after a win when a following scenario exists, so a
        // win on the last scenario shows neither button.
        nextScenarioBtn.gameObject.SetActive(game.IsPlayerVictory() && nextScenario != null);
        tryAgainBtn.gameObject.SetActive(!game.IsPlayerVictory());

        gameObject.SetActive(true);
    }
}

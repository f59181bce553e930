/*
 * Skirmish menu where the player picks an AI character and a game mode, then starts a one-off AI
 * game. ProcessOpen restores the last character and mode from PlayerPrefs, draws one panel per
 * character and shows the lock state for the selected one. DoGame saves both choices under the
 * same keys and builds the game settings in its close callback. A character is playable only when
 * the conditions of its first campaign scenario are met.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MiroRix.UI;
using System.Collections.Generic;
using TMPro;

public class SkirmishMenuWindow : DoomstarWindow
{
    public ScenarioPanel scenarioPanelPrefab;
    public Transform contentView;
    public Button backBtn;
    public Button startGameBtn;
    public Toggle standardTgl;
    public Toggle fullTgl;
    public TextMeshProUGUI lockedLbl;

    [Header("Character")]
    public TMP_Text titleLbl;
    public TMP_Text subTitleLbl;

    private List<ScenarioPanel> characterPanels = new List<ScenarioPanel>();
    private List<Scenario> scenarios = new List<Scenario>();
    private AI.Character selectedCharacter;
    private Game.Mode selectedMode;

    protected override void Enable()
    {
        base.Enable();
        backBtn.onClick.AddListener(DoBack);
        startGameBtn.onClick.AddListener(DoGame);
    }

    protected override void Disable()
    {
        base.Disable();
        backBtn.onClick.RemoveListener(DoBack);
        startGameBtn.onClick.RemoveListener(DoGame);
    }

    /// <summary>
    /// Only a toggle turning on sets the mode, so a toggle turning off leaves the mode unchanged.
    /// </summary>
    public void OnToggleStandard(bool isOn)
    {
        if (isOn)
        {
            SetMode(Game.Mode.INTRO);
        }
    }

    public void OnToggleFull(bool isOn)
    {
        if (isOn)
        {
            SetMode(Game.Mode.FULL);
        }
    }

    private void SetMode(Game.Mode mode)
    {
        selectedMode = mode;
    }

    void DoGame()
    {
        // These keys are read back in ProcessOpen, so the next open starts on the same character
        // and mode.
        PlayerPrefs.SetInt("skirmishLastCharacter", (int)selectedCharacter);
        PlayerPrefs.SetInt("skirmishLastMode", (int)selectedMode);

        // The lambda reads selectedCharacter and selectedMode when it runs, not when it is
        // created.
        SetCloseFunc(() =>
        {
            // The AI tuning is fixed, with expert setup; only the character and mode come from the
            // menu.
            GameSettings gameSettings = new GameSettings()
            {
                type = Game.Type.AI,
                ai = new AI()
                {
                    character = selectedCharacter,
                    maxPercentile = 0.1f,
                    maxWeightDifference = 2f,
                    aggression = 0.5f,
                    setupIntelligence = AI.SetupIntelligence.EXPERT
                },
                mode = selectedMode
            };

            SceneManager.instance.CreateGame(gameSettings);
        });
        CloseSelf();
    }

    void DoBack()
    {
        WindowManager.instance.OpenWindow<MainMenuWindow>();
    }

    public void Redraw()
    {
        DrawCharacters();
    }

    private void DrawCharacters()
    {
        // Destroying from the front until the list is empty clears the panels of an earlier draw
        // before new ones are made.
        while (characterPanels.Count > 0)
        {
            Destroy(characterPanels[0].gameObject);
            characterPanels.RemoveAt(0);
        }

        IEnumerable<AI.Character> characterValues = EnumUtil.GetValues<AI.Character>();

        foreach (AI.Character character in characterValues)
        {
            ScenarioPanel characterPanel = this.CustomInstantiate(scenarioPanelPrefab, false);
            characterPanel.transform.SetParent(contentView);
            characterPanel.transform.localScale = Vector3.one;


            // Each character needs at least one campaign scenario, since index 0 is read to decide
            // its lock state.
            bool unLocked = Condition.HasMetConditions(DoomstarUser.me, Scenario.GetScenariosByCharacter(character)[0].conditions);
            characterPanel.Init(character, unLocked);
            characterPanel.UpdateSelected(selectedCharacter == character);
            characterPanel.gameObject.SetActive(true);
            // characterPanel is declared in the loop body, so each listener captures its own
            // panel.
            characterPanel.button.onClick.AddListener(() => {
                OnSelectCharacter(characterPanel);
            });
            characterPanels.Add(characterPanel);
        }
    }

    private void OnSelectCharacter(ScenarioPanel scenarioPanel)
    {
        selectedCharacter = scenarioPanel.character;
        for (int i = 0; i < characterPanels.Count; i++)
        {
            characterPanels[i].UpdateSelected(characterPanels[i].character == selectedCharacter);
        }
        RefreshCharacter();
    }

    private void RefreshCharacter()
    {
        titleLbl.text = Lexicon.GetCharacterText(Lexicon.CharacterTextType.Name, selectedCharacter); ;
        subTitleLbl.text = Lexicon.GetCharacterText(Lexicon.CharacterTextType.Tagline, selectedCharacter);

        // The start button and both mode toggles show only when the character is unlocked;
        // otherwise the lock label shows.
        bool unLocked = Condition.HasMetConditions(DoomstarUser.me, Scenario.GetScenariosByCharacter(selectedCharacter)[0].conditions);
        startGameBtn.gameObject.SetActive(unLocked);
        lockedLbl.gameObject.SetActive(!unLocked);
        standardTgl.gameObject.SetActive(unLocked);
        fullTgl.gameObject.SetActive(unLocked);


        if (!unLocked)
        {
            // The message names the enum value one below the selected one: selecting the character
            // with value 2 gives a message naming value 1.
            AI.Character previousCharacter = (AI.Character)((int)selectedCharacter - 1);
            lockedLbl.text = "Defeat " + previousCharacter.GetName() + " in campaign mode to unlock " + selectedCharacter.GetName();
        }
    }

    protected override IEnumerator ProcessOpen(WindowParams parameters)
    {
        // Without a saved choice, the user's current campaign character is the default.
        selectedCharacter = (AI.Character)PlayerPrefs.GetInt("skirmishLastCharacter", (int) DoomstarUser.me.GetCurrentCharacter());
        // The stored value, intro mode by default, is cast straight to Game.Mode.
        selectedMode = (Game.Mode)PlayerPrefs.GetInt("skirmishLastMode", (int)Game.Mode.INTRO);
        Redraw();
        // Redraw here only rebuilds the panels, so RefreshCharacter is called separately to fill
        // the labels and the lock state.
        RefreshCharacter();
        // Each toggle is on only when the restored mode matches it: a saved FULL turns fullTgl on
        // and standardTgl off.
        standardTgl.isOn = (selectedMode == Game.Mode.INTRO) ? true : false;
        fullTgl.isOn = (selectedMode == Game.Mode.FULL) ? true : false;

        return base.ProcessOpen(parameters);
    }

    void Update()
    {

    }
}

/*
 * Campaign menu that lists one panel per AI character, shows the chosen character's scenarios as
 * buttons, and details the selected scenario. Opening reads the user's current character, and
 * Redraw rebuilds the panels. RefreshCharacter then rebuilds the scenario buttons and picks a
 * scenario. RefreshScenario fills the detail labels or shows a lock message. selectedCharacter,
 * scenarios and selectedScenario are shared, so each refresh must run after the field it reads is
 * set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MiroRix.UI;
using System.Collections.Generic;
using TMPro;

// This is the Campaign mode menu

public class SinglePlayerMenuWindow : DoomstarWindow
{
    public ScenarioPanel	scenarioPanelPrefab;
    public Transform		contentView;
    public Button			backBtn;

    [Header("Character")]
    public TMP_Text			titleLbl;
    public TMP_Text			subTitleLbl;

    [Header("Scenario")]
    public GameObject       scenarioContentsGrp;
    public TMP_Text         scenarioTitleLbl;
    public TMP_Text         scenarioBoardSizeLbl;
    public TMP_Text         scenarioShipCountLbl;
    public TMP_Text         scenarioBodyLbl;
    public Button           startGameBtn;
    public TextMeshProUGUI  lockedLbl;
    public GameObject       scenarioGrp;
    /// <summary>
    /// A fixed pool of buttons: one is shown per scenario and the rest are hidden, so scenarios
    /// past the pool's size get no button.
    /// </summary>
    public List<ScenarioButton> scenarioButtons;

    private List<ScenarioPanel>         characterPanels = new List<ScenarioPanel>();
    private List<Scenario>              scenarios = new List<Scenario>();
    private AI.Character                selectedCharacter;
    private Scenario                    selectedScenario;
    private int                         selectedScenarioIndex = 0;

    protected override void Enable ()
    {
        base.Enable();
        backBtn.onClick.AddListener(DoBack);
        startGameBtn.onClick.AddListener(DoGame);
    }

    protected override void Disable ()
    {
        base.Disable();
        backBtn.onClick.RemoveListener(DoBack);
        startGameBtn.onClick.RemoveListener(DoGame);
    }

    private void OnToggleCustom(bool isOn)
    {
        if(isOn)
        {
        }
    }

    void DoGame()
    {
        SetCloseFunc(() =>
        {
            // The lambda reads selectedScenario when it runs, not when it is created.
            WindowManager.instance.OpenWindow<ScenarioBriefWindow>(new ScenarioBriefWindowParams() { scenario = selectedScenario });
        });
        // SetCloseFunc comes first so the callback is in place when the window closes.
        CloseSelf();
    }

    void DoBack()
    {
        WindowManager.instance.OpenWindow<MainMenuWindow>();
    }

    public void Redraw() {
        DrawCharacters();
        RefreshCharacter();
    }

    private void DrawCharacters ()
    {
        // Removing from the front until the list is empty destroys every old panel before new ones
        // are made.
        while(characterPanels.Count > 0)
        {
            Destroy(characterPanels[0].gameObject);
            characterPanels.RemoveAt(0);
        }

        IEnumerable<AI.Character> characterValues = EnumUtil.GetValues<AI.Character>();

        foreach (AI.Character character in characterValues)
        {
            ScenarioPanel	characterPanel = this.CustomInstantiate(scenarioPanelPrefab, false);
            characterPanel.transform.SetParent(contentView);
            characterPanel.transform.localScale = Vector3.one;

            // A character counts as unlocked when the user meets its first scenario's conditions.
            // Each character needs at least one scenario, since index 0 is read.
            bool unLocked = Condition.HasMetConditions(DoomstarUser.me, Scenario.GetScenariosByCharacter(character)[0].conditions);
            characterPanel.Init(character, unLocked);
            characterPanel.UpdateSelected(selectedCharacter == character);
            characterPanel.gameObject.SetActive(true);
            // characterPanel is declared inside the loop, so each listener captures its own panel.
            characterPanel.button.onClick.AddListener(() => {
                OnSelectCharacter(characterPanel);
            });
            characterPanels.Add(characterPanel);
        }
    }

    private void OnSelectCharacter(ScenarioPanel scenarioPanel)
    {
        selectedCharacter = scenarioPanel.character;
        for(int i = 0; i < characterPanels.Count; i++)
        {
            characterPanels[i].UpdateSelected(characterPanels[i].character == selectedCharacter);
        }
        RefreshCharacter();
    }

    private void RefreshCharacter()
    {
        scenarios = Scenario.GetScenariosByCharacter(selectedCharacter);
        // Scenario 0 is the fallback. The loop below replaces it with each unlocked scenario, so
        // the last unlocked one wins: with A and B unlocked and C locked, B is selected.
        selectedScenario = scenarios[0];

        for (int i = 0; i < scenarioButtons.Count; i++)
        {
            ScenarioButton button = scenarioButtons[i];
            if (i < scenarios.Count)
            {
                Scenario scenario = scenarios[i];
                bool unLocked = Condition.HasMetConditions(DoomstarUser.me, scenario.conditions);
                if (unLocked) { selectedScenario = scenario; }
                // The last flag marks the final scenario. With 3 scenarios and 5 buttons, buttons
                // 0 to 2 show, button 2 is marked last, and buttons 3 and 4 are hidden.
                button.Init(i, DoomstarUser.me.HasCompletedScenario(scenario.id), unLocked, (i == scenarios.Count - 1));
                button.gameObject.SetActive(true);
            }
            else
            {
                button.gameObject.SetActive(false);
            }
        }
      
        titleLbl.text = Lexicon.GetCharacterText(Lexicon.CharacterTextType.Name, selectedCharacter); ;
        subTitleLbl.text = Lexicon.GetCharacterText(Lexicon.CharacterTextType.Tagline, selectedCharacter);

        RefreshScenario();
    }

    private void RefreshScenario()
    {
        bool unLocked = Condition.HasMetConditions(DoomstarUser.me, selectedScenario.conditions);
        scenarioGrp.SetActive(unLocked);

        if (unLocked)
        {
            // Title and intro fields are localization terms resolved through I2 Localization.
            scenarioTitleLbl.text = I2.Loc.ScriptLocalization.Get(selectedScenario.titleText);
            scenarioBodyLbl.text = I2.Loc.ScriptLocalization.Get(selectedScenario.introText);
            // Populate runs before the board size and the p2 starting entity count are read from
            // these settings; the size label shows width by length, such as 8x12.
            selectedScenario.gameSettings.Populate();
            scenarioBoardSizeLbl.text = selectedScenario.gameSettings.boardWidth + "x" + selectedScenario.gameSettings.boardLength;
            scenarioShipCountLbl.text = selectedScenario.gameSettings.p2StartingEntities.Count.ToString();
        }

        startGameBtn.gameObject.SetActive(unLocked);
        lockedLbl.gameObject.SetActive(!unLocked);

        if (!unLocked)
        {
            // The lock message names the enum value one below the selected one: for a character
            // with value 3 it names value 2.
            AI.Character previousCharacter = (AI.Character)((int)selectedCharacter - 1);
            lockedLbl.text = "Defeat " + previousCharacter.GetName() + " to unlock " + selectedCharacter.GetName();
        }
    }

    public void ClickScenario(int index)
    {
        selectedScenarioIndex = index;
        // index must be below scenarios.Count. Only the detail area refreshes, and the scenario
        // buttons keep their state.
        selectedScenario = scenarios[index];

        RefreshScenario();
    }
    protected override IEnumerator ProcessOpen(WindowParams parameters)
    {
        selectedCharacter = DoomstarUser.me.GetCurrentCharacter();
        // Redraw then runs RefreshCharacter, which picks selectedScenario again from the
        // character's list.
        selectedScenario = DoomstarUser.me.GetCurrentScenario();
        Redraw();
        return base.ProcessOpen(parameters);
    }

    void Update ()
    {
    }
}

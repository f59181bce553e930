/*
 * Debug panel whose controls read and write the static DevTools flags, wipe the local user, and
 * launch a chosen test scenario. Each toggle is set from its flag before its listener is added. A
 * change writes the flag back and refreshes the live game or the open campaign menu where one is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;
using MiroRix.UI;

public class DevPanel : MonoBehaviour
{
    public Button                   closeBtn;
    public Toggle                   showOppositionChk;
    public Toggle                   unlockScenariosChk;
    public Toggle                   aiPlayMovesChk;
    public Dropdown                 testScenariosDrp;
    public Button                   testScenarioBtn;
    public Button                   clearPrefsBtn;

	void Awake ()
	{
        closeBtn.onClick.AddListener(() => { gameObject.SetActive(false); });

        clearPrefsBtn.onClick.AddListener(() => { DoomstarUser.me.FullWipe(); });

        // Setting isOn before AddListener keeps this initial sync from running the handler.
        showOppositionChk.isOn = DevTools.isShowOppositionEntities;
        showOppositionChk.onValueChanged.AddListener((bool val) => {

            DevTools.isShowOppositionEntities = val;
            // Outside a match Game.instance is null, and only the flag is stored.
            if (Game.instance != null)
            {
                Game.instance.ToggleEnemyVisibility(val);
            }
        });

        unlockScenariosChk.isOn = DevTools.isUnlockScenarios;
        unlockScenariosChk.onValueChanged.AddListener((bool val) => {

            DevTools.isUnlockScenarios = val;

            Window window = WindowManager.instance.GetCurrentWindow();
            if(window != null && window is SinglePlayerMenuWindow)
            {
                (window as SinglePlayerMenuWindow).Redraw();
            }
        });

        aiPlayMovesChk.isOn = DevTools.isAIPlayMoves;
        aiPlayMovesChk.onValueChanged.AddListener((bool val) => {

            DevTools.isAIPlayMoves = val;
        });

        // Options are added in Scenario.testScenarios order, so the dropdown's selected value
        // indexes that array directly below.
        testScenariosDrp.options = new System.Collections.Generic.List<Dropdown.OptionData>();
        foreach(var scenario in Scenario.testScenarios)
        {
            testScenariosDrp.options.Add(new Dropdown.OptionData() { text = scenario.titleText });
        }
        testScenarioBtn.onClick.AddListener(() => {
            WindowManager.instance.CloseAllWindows();
            SceneManager.instance.CreateGame(Scenario.testScenarios[testScenariosDrp.value].gameSettings);
            gameObject.SetActive(false);
        });
    }

}

/*
 * Configures a private multiplayer game before starting it. The ruleset toggles call SetMode,
 * which loads the ship collections for that mode and redraws the pooled ship items. The setup-mode
 * toggles call SetSetupMode, which sets the ship limit. Each ship item raises onChangeAmount,
 * which edits a collection's quantity within the limit and refreshes the count label and start
 * button. CLickStartGame turns the chosen mode, setup and quantities into GameSettings.
 */
using System.Collections;
using System.Collections.Generic;
using MiroRix.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;

public class CreatePrivateGameWindow : DoomstarWindow
{
    public AvailableShipItem avilableShipItemPfb;
    public Transform availableShipsHolder;
    public GameObject startingTilesTitle;
    public GameObject startingTilesToggles;
    public GameObject gap;

    public TextMeshProUGUI shipTotalLbl;

    #region toggles
    public Toggle standardTgl;
    public Button startBtn;
    #region custom
    public Toggle inner2Tgl;
    public Toggle full3Tgl;
    #endregion
    #endregion
    #region runtime variables
    // Ships.
    private List<AvailableShipItem> availableShipItems = new List<AvailableShipItem>();
    // Data.
    private List<BoardEntityCollection> boardEntityCollections = new List<BoardEntityCollection>();
    #region game options
    // Current ship limit.
    private int currentLimit;
    /// <summary>
    /// Drives which start rules apply and whether ship quantities can be edited and fleets built.
    /// </summary>
    private Game.Mode currentMode;
    /// <summary>
    /// Only read in custom mode, both to build fleets and to restore the matching starting-tiles
    /// toggle.
    /// </summary>
    private Game.SetupMode setupMode;
    #endregion
    #endregion

    #region window setup
    #region open
    protected override IEnumerator ProcessOpen(WindowParams parameters)
    {
        // Items must be adopted before the toggle below is set, because any mode change calls
        // RefreshShips, which indexes availableShipItems.
        Create();
        // The window opens with the standard ruleset toggle turned on.
        standardTgl.isOn = true;
        return base.ProcessOpen(parameters);
    }
    #endregion
    /// <summary>
    /// Takes over every pooled AvailableShipItem from AssetsManager, parents it under the holder at
    /// unit scale and subscribes to its amount changes.
    /// </summary>
    private void Create()
    {
        int len = AssetsManager.instance.existingAvailableShipItems.Count;
        for (int i = 0; i < len; i++)
        {
            AvailableShipItem item = AssetsManager.instance.existingAvailableShipItems[i];
            item.transform.SetParent(availableShipsHolder);
            item.transform.localScale = Vector3.one;
            item.onChangeAmount += Item_onChangeAmount;
            availableShipItems.Add(item);
        }
    }

    // Response to a ship item changing ship totals.
    private void Item_onChangeAmount(BoardEntityCollection collection, int change)
    {
        // Increases are accepted only while the total is below the limit; for example, with a
        // limit of 6 and a total of 6, a +1 is ignored. Until SetSetupMode runs, currentLimit is
        // 0, so every increase is refused.
        if (change > 0 && GetCurrentTotal() < currentLimit)
        {
            collection.quantity += change;
        }
        else if (change < 0)
        {
            // Decreases stop at zero, so a quantity never goes negative through a single step.
            if (collection.quantity > 0)
            {
                collection.quantity += change;
            }
        }

        RefreshShipCountDisplay();
        RefreshShips();
    }

    /// <summary>
    /// Get current total ship count.
    /// </summary>
    /// <returns></returns>
    private int GetCurrentTotal()
    {
        int result = 0;
        // The total is the sum of all collection quantities and is 0 when there are no
        // collections.
        for (int i = boardEntityCollections.Count - 1; i >= 0; i--)
        {
            result += boardEntityCollections[i].quantity;
        }
        return result;
    }

    /// <summary>
    /// Calculate and the number of current ships, vs the number allowed by ship settings.
    /// Enable the start button acc(ord)ingly
    /// </summary>
    private void RefreshShipCountDisplay()
    {
        int total = GetCurrentTotal();
        // For example, 7 ships against a limit of 6 reads "(7/6)" and turns red. At or under the
        // limit the label is grey.
        shipTotalLbl.text = "(" + total + "/" + currentLimit + ")";
        if (total > currentLimit)
        {
            shipTotalLbl.color = Color.red;
        }
        else
        {
            shipTotalLbl.color = Color.gray;
        }
        // Starting is always allowed outside custom mode. In custom mode the total must be within
        // the limit and the command-ship collection must have a quantity above zero.
        startBtn.interactable =
            //the mode is not custom
            currentMode != Game.Mode.CUSTOM
            //or the ships fit the limit and there are command ships to use
            || (total <= currentLimit
            && boardEntityCollections.Find(_c => _c.boardEntityType == BoardEntity.Type.COMMAND_SHIP).quantity > 0)
            ;
    }

    private void HideAll()
    {
        for (int i = availableShipItems.Count - 1; i >= 0; i--)
        {
            availableShipItems[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Set up a ship item for each collection, hide others.
    /// </summary>
    private void RefreshShips()
    {
        // Hiding every item first leaves only the first Count items visible, one for each
        // collection.
        HideAll();
        int count = boardEntityCollections.Count;
        for (int i = 0; i < count; i++)
        {
            // The flag passed to Init is true only in custom mode and only for types other than
            // the command ship.
            availableShipItems[i].Init(boardEntityCollections[i], currentMode == Game.Mode.CUSTOM && boardEntityCollections[i].boardEntityType != BoardEntity.Type.COMMAND_SHIP);
        }
    }
    #endregion
    #region close
    public override void FinaliseDestroy()
    {
        base.FinaliseDestroy();
        // Returns the pooled ship items to AssetsManager after the base window teardown.
        AssetsManager.instance.ResetAvailableShipItems();
    }
    #endregion

    private void SetMode(Game.Mode mode)
    {
        currentMode = mode;
        // The starting-tiles controls, gap and ship total label are shown only in custom mode.
        startingTilesTitle.SetActive(currentMode == Game.Mode.CUSTOM);
        startingTilesToggles.SetActive(currentMode == Game.Mode.CUSTOM);
        gap.SetActive(currentMode == Game.Mode.CUSTOM);
        shipTotalLbl.gameObject.SetActive(currentMode == Game.Mode.CUSTOM);
        // Replaces the collections, so quantities edited under a previous mode are not carried
        // over.
        boardEntityCollections = GameSettings.GetBoardEntityCollections(currentMode);
        RefreshShips();
        RefreshShipCountDisplay();
        // Switching back to custom turns on the toggle matching the setupMode already stored, so
        // the UI and the limit agree.
        if (currentMode == Game.Mode.CUSTOM)
        {
            if (setupMode == Game.SetupMode.INSET_2)
            {
                inner2Tgl.isOn = true;
            }
            if (setupMode == Game.SetupMode.FULL_3)
            {
                full3Tgl.isOn = true;
            }
        }
    }

    private void SetSetupMode(Game.SetupMode setupMode)
    {
        this.setupMode = setupMode;
        // The limit depends only on the setup mode, so changing the ruleset keeps it.
        currentLimit = GameSettings.GetBoardEntityLimit(setupMode);
        RefreshShipCountDisplay();
    }

    #region ui callbacks
    public void ClickClose()
    {
        // Back opens the multiplayer menu rather than just closing this window.
        WindowManager.instance.OpenWindow<MultiplayerMenuWindow>();
    }
    #region scenario
    #region setup mode
    /// <summary>
    /// The toggles report both on and off changes, so only the newly turned-on one acts.
    /// </summary>
    public void OnChangeInner2(bool isOn)
    {
        if (isOn)
        {
            SetSetupMode(Game.SetupMode.INSET_2);
        }
    }

    public void OnChangeFull3(bool isOn)
    {
        if (isOn)
        {
            SetSetupMode(Game.SetupMode.FULL_3);
        }
    }

    #endregion
    #region ruleset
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

    public void OnToggleCustom(bool isOn)
    {
        if (isOn)
        {
            SetMode(Game.Mode.CUSTOM);
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// Builds the settings from the current state, hands them to SceneManager and then closes this
    /// window.
    /// </summary>
    public void CLickStartGame()
    {
        // Game settings.
        GameSettings settings = new GameSettings
        {
            type = Game.Type.MULTIPLAYER,
            mode = currentMode,
            multiplayerAccessType = Game.MultiplayerAccessType.PRIVATE,
            boardWidth = Board.DEFAULT_WIDTH,
            boardLength = Board.DEFAULT_LENGTH,
        };

        // Custom ships.
        if (settings.mode == Game.Mode.CUSTOM)
        {
            // Only custom games set starting bounds, the fixed black holes and the fleets here.
            settings.ApplyStartingBounds(setupMode);

            // Four black holes are placed at fixed positions and start visible.
            settings.neutralBoardEntities.Add(new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(2, 3), BoardEntity.State.VISIBLE));
            settings.neutralBoardEntities.Add(new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(5, 4), BoardEntity.State.VISIBLE));
            settings.neutralBoardEntities.Add(new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(7, 4), BoardEntity.State.VISIBLE));
            settings.neutralBoardEntities.Add(new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(10, 5), BoardEntity.State.VISIBLE));

            // Ships for both players.
            for (int i = 0; i < boardEntityCollections.Count; i++)
            {
                BoardEntityCollection collection = boardEntityCollections[i];
                for (int j = 0; j < collection.quantity; j++)
                {
                    // Each player gets one hidden, unplaced entity for every unit of quantity, so
                    // both fleets are identical.
                    settings.p1StartingEntities.Add(new BoardEntity(collection.boardEntityType, null, BoardEntity.State.HIDDEN));
                    settings.p2StartingEntities.Add(new BoardEntity(collection.boardEntityType, null, BoardEntity.State.HIDDEN));
                }
            }
        }
        // Start game.
        SceneManager.instance.CreateGame(settings);
        CloseSelf();
    }
    #endregion
}

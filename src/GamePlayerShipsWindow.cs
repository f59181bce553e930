/// <summary>
/// Lists one player's ships in three groups, each with a count and one panel per collection: hidden
/// from the opponent, seen by the opponent, and destroyed. The params class carries the player.
/// ProcessOpen stores it and calls Refresh, which removes earlier panels, sorts the player's board
/// entities and fills the three content views with panels taken from AssetsManager. The panel
/// handout is reset through ResetExistingShipPanels when the window is finally destroyed.
/// </summary>
public class GamePlayerShipsWindowParams : MiroRix.UI.WindowParams
{
    public Player player;
}

public class GamePlayerShipsWindow : DoomstarWindow
{
    public GamePlayerShipsPanel shipsPanelPfb;
    public UnityEngine.UI.Button closeBtn;
    public TMPro.TMP_Text headerLbl;

    public UnityEngine.Transform hiddenContentView;
    public UnityEngine.Transform visibleContentView;
    public UnityEngine.Transform destroyedContentView;
    public TMPro.TMP_Text hiddenNumberLbl;
    public TMPro.TMP_Text hiddenNotAvailableLbl;
    public TMPro.TMP_Text visibleNumberLbl;
    public TMPro.TMP_Text destroyedNumberLbl;

    /// <summary>
    /// Panels placed by the last Refresh, kept so the next Refresh can remove them before adding
    /// new ones.
    /// </summary>
    private System.Collections.Generic.List<GamePlayerShipsPanel> shipPanels = new System.Collections.Generic.List<GamePlayerShipsPanel>();
    private GamePlayerShipsWindowParams param;

    protected override void Enable()
    {
        base.Enable();
        closeBtn.onClick.AddListener(DoClose);
    }
    protected override void Disable()
    {
        base.Disable();
        closeBtn.onClick.RemoveListener(DoClose);
    }

    private void DoClose()
    {
        CloseSelf();
    }

    private void Refresh()
    {
        // The header reads YOUR FLEET for the local player; for anyone else it is the player's
        // name followed by 'S FLEET, in upper case.
        string fleetTitle = param.player.IsMe() ? "Your Fleet" : param.player.name + "'s Fleet";
        headerLbl.text = fleetTitle.ToUpper();

        System.Collections.Generic.List<BoardEntity> allPlayerShips = Game.instance.board.GetAllEntities().FindAll(ent => ent.owner == param.player);

        // Alive ships are split by whether the opponent can see them, so each alive ship lands in
        // exactly one of hidden or visible. Dead ships go to destroyed whatever their sight state.
        System.Collections.Generic.List<BoardEntity> hiddenShips = allPlayerShips.FindAll(ent => ent.IsAlive() && !ent.CanPlayerSee(param.player.GetOpponent()));
        System.Collections.Generic.List<BoardEntity> visibleShips = allPlayerShips.FindAll(ent => ent.IsAlive() && ent.CanPlayerSee(param.player.GetOpponent()));
        System.Collections.Generic.List<BoardEntity> destroyedShips = allPlayerShips.FindAll(ent => !ent.IsAlive());
        hiddenNumberLbl.text = hiddenShips.Count.ToString();
        visibleNumberLbl.text = visibleShips.Count.ToString();
        destroyedNumberLbl.text = destroyedShips.Count.ToString();

        while(shipPanels.Count > 0)
        {
            Destroy(shipPanels[0].gameObject);
            shipPanels.RemoveAt(0);
        }

        System.Collections.Generic.List<BoardEntityCollection> hiddenCollections = BoardEntity.CreateBoardEntityCollections(hiddenShips);
        System.Collections.Generic.List<BoardEntityCollection> visibleCollections = BoardEntity.CreateBoardEntityCollections(visibleShips);
        System.Collections.Generic.List<BoardEntityCollection> destroyedCollections = BoardEntity.CreateBoardEntityCollections(destroyedShips);

        // The hidden count is always filled in, but hidden panels only appear when the game's
        // settings show fleets; otherwise a not-available label takes their place.
        hiddenNotAvailableLbl.gameObject.SetActive(!Game.instance.settings.isShowFleets);
        if (Game.instance.settings.isShowFleets)
        {
            for (int i = 0; i < hiddenCollections.Count; i++)
            {
                GamePlayerShipsPanel shipPanel = AssetsManager.instance.GetNextExistingShipPanel();
                shipPanel.transform.SetParent(hiddenContentView);
                // SetParent keeps world scale by default, so local scale is reset to one to size
                // the panel by the content view.
                shipPanel.transform.localScale = UnityEngine.Vector3.one;
                shipPanel.Init(param.player, hiddenCollections[i]);
                shipPanel.gameObject.SetActive(true);
                shipPanels.Add(shipPanel);
            }
        }

        for (int i = 0; i < visibleCollections.Count; i++)
        {
            GamePlayerShipsPanel shipPanel = AssetsManager.instance.GetNextExistingShipPanel();
            shipPanel.transform.SetParent(visibleContentView);
            shipPanel.transform.localScale = UnityEngine.Vector3.one;
            shipPanel.Init(param.player, visibleCollections[i]);
            shipPanel.gameObject.SetActive(true);
            shipPanels.Add(shipPanel);
        }

        for (int i = 0; i < destroyedCollections.Count; i++)
        {
            GamePlayerShipsPanel shipPanel = AssetsManager.instance.GetNextExistingShipPanel();
            shipPanel.transform.SetParent(destroyedContentView);
            shipPanel.transform.localScale = UnityEngine.Vector3.one;
            shipPanel.Init(param.player, destroyedCollections[i]);
            shipPanel.gameObject.SetActive(true);
            shipPanels.Add(shipPanel);
        }
    }

    protected override System.Collections.IEnumerator ProcessOpen(MiroRix.UI.WindowParams parameters)
    {
        // Parameters must be GamePlayerShipsWindowParams carrying a player. Any other type leaves
        // param null, and Refresh then cannot read the player.
        param = parameters as GamePlayerShipsWindowParams;
        Refresh();
        return base.ProcessOpen(parameters);
    }

    public override void FinaliseDestroy()
    {
        base.FinaliseDestroy();
        // Resets AssetsManager's panel handout after the base teardown, pairing with the
        // GetNextExistingShipPanel calls made by Refresh.
        AssetsManager.instance.ResetExistingShipPanels();
    }
}

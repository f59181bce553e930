using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The human player's board input: the square or ship under the mouse, found by a ray from the
/// camera. During placement a click picks an unplaced ship from its selection square, places it on
/// a square of the deployment zone or takes a placed ship back; on the player's turn it selects a
/// ship, highlights the squares it can reach and adds a click on one of them to the turn action.
/// </summary>
public class InputManager : MonoBehaviour
{
    public static InputManager instance;

    private Game game;
    private Game.State gameState;
    private BoardEntity selectedBoardEntity;
    private BoardEntity autoSelectBoardEntity;
    private List<TurnActionMove> validMoves = new List<TurnActionMove>();
    private BoardTileRender hoverTileRender;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Selects an entity for the local player when the game requires that move (a light fighter
    /// that must go on from a minefield). It is also reached while the AI's moves are worked out,
    /// so only the local player's entity on its turn counts, and the selection waits for the
    /// action being processed to end.
    /// </summary>
    public void AutoSelectBoardEntity(BoardEntity boardEntity)
    {
        if (boardEntity.owner == Player.me && Game.instance.IsMyTurn())
        {
            autoSelectBoardEntity = boardEntity;
        }
    }

    private void Update()
    {
        var currentGame = SceneManager.instance != null ? SceneManager.instance.game : null;
        if (currentGame != game || (game != null && game.state != gameState))
        {
            // A new game or a new phase starts with nothing selected.
            game = currentGame;
            gameState = game != null ? game.state : Game.State.PLACEMENT;
            selectedBoardEntity = autoSelectBoardEntity = null;
            validMoves.Clear();
            GameUIManager.instance.OnSelectedBoardEntity(null);
        }
        if (game == null)
        {
            return;
        }

        bool canAct = game.state == Game.State.IN_PROGRESS && game.IsMyTurn() && !game.isProcessingTurnAction;
        if (game.state == Game.State.IN_PROGRESS && !canAct)
        {
            selectedBoardEntity = null;
            validMoves.Clear();
        }
        if (canAct && autoSelectBoardEntity != null)
        {
            SelectBoardEntity(autoSelectBoardEntity);
            autoSelectBoardEntity = null;
        }

        BoardTileRender tileRender = null;
        BoardEntityRender entityRender = null;
        RaycastHit hit;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
        {
            tileRender = hit.transform.GetComponentInParent<BoardTileRender>();
            entityRender = hit.transform.GetComponentInParent<BoardEntityRender>();
        }
        UpdateHover(tileRender);

        if (!Input.GetMouseButtonDown(0) || (tileRender == null && entityRender == null))
        {
            return;
        }

        // A ship stands for its square, or for its selection square while unplaced.
        BoardPosition position = tileRender != null ? tileRender.boardPosition : entityRender.boardEntity.position;
        BoardEntity clickedBoardEntity = entityRender != null ? entityRender.boardEntity : null;
        if (position == null && clickedBoardEntity == null)
        {
            clickedBoardEntity = GetSelectionSquareEntity(tileRender);
        }

        if (game.state == Game.State.PLACEMENT)
        {
            ClickPlacement(position, clickedBoardEntity);
        }
        else if (canAct && position != null)
        {
            ClickTurn(position);
        }
    }

    private void UpdateHover(BoardTileRender tileRender)
    {
        if (hoverTileRender != tileRender && hoverTileRender != null)
        {
            hoverTileRender.SetHoverState(BoardTileRender.HoverState.None);
        }
        hoverTileRender = tileRender;
        if (tileRender != null)
        {
            tileRender.SetHoverState(BoardTileRender.HoverState.Hover);
        }
    }

    /// <summary>
    /// The unplaced ships of one type stand on one selection square beside the board.
    /// </summary>
    private BoardEntity GetSelectionSquareEntity(BoardTileRender selectionTileRender)
    {
        return game.board.GetUnplacedSelectionEntities(Player.me).Find(ent =>
            Mathf.Abs(GameRender.instance.GetBoardEntityRenderByEntity(ent).transform.position.x - selectionTileRender.transform.position.x) < GameRender.BOARD_SIZE_FACTOR / 2f);
    }

    private void ClickPlacement(BoardPosition position, BoardEntity clickedBoardEntity)
    {
        var board = game.board;
        if (position == null)
        {
            if (clickedBoardEntity != null && clickedBoardEntity.owner == Player.me)
            {
                SelectBoardEntity(clickedBoardEntity);
            }
            return;
        }

        var tileRender = GameRender.instance.GetBoardTileRenderByPosition(position);
        var placedBoardEntity = board.GetBoardEntityByPositionAndPlayer(position, Player.me);
        if (placedBoardEntity != null && placedBoardEntity.preselectedPosition == null)
        {
            board.RemoveEntityOnPlacementTile(Player.me, placedBoardEntity);
            tileRender.SetBaseState(BoardTileRender.GetMyBasePlacementState());
            SelectBoardEntity(placedBoardEntity);
        }
        else if (selectedBoardEntity != null && board.PlaceEntityOnSelectionPosition(Player.me, selectedBoardEntity, position, true))
        {
            tileRender.SetBaseState(BoardTileRender.BaseState.None);
            // The next ship of the same type stays in hand.
            var sameType = board.GetUnplacedSelectionEntities(Player.me, selectedBoardEntity.type);
            SelectBoardEntity(sameType.Count > 0 ? sameType[0] : null);
        }
        GameRender.instance.UpdateAllEntities();
    }

    private void ClickTurn(BoardPosition position)
    {
        var tileRender = GameRender.instance.GetBoardTileRenderByPosition(position);
        if (selectedBoardEntity != null && tileRender.pathState == BoardTileRender.PathState.Valid)
        {
            var move = validMoves.Find(_move => _move.endPosition == position);
            game.AddTurnActionMove(selectedBoardEntity, move);
            // A move to an empty square next to a black hole may go on from there.
            if (game.board.GetBoardEntitiesByPosition(position).Count == 0)
            {
                ShowMoves(selectedBoardEntity.GetPossibleActionMoves(false, game.currentTurnAction, game.GetCurrentMoveLastSelectedPosition()));
            }
            return;
        }

        var boardEntities = game.board.GetBoardEntitiesByPosition(position);
        var myBoardEntities = boardEntities.FindAll(ent => ent.owner == Player.me);
        // A second click on a square with two of my fighters selects the other one.
        var boardEntity = myBoardEntities.Find(ent => ent != selectedBoardEntity) ?? (myBoardEntities.Count > 0 ? myBoardEntities[0] : boardEntities.Find(ent => true));
        SelectBoardEntity(boardEntity);
    }

    private void SelectBoardEntity(BoardEntity boardEntity)
    {
        selectedBoardEntity = boardEntity;
        validMoves.Clear();
        if (game.state == Game.State.IN_PROGRESS)
        {
            // A new selection starts the move over.
            game.ClearCurrentTurnAction();
            if (boardEntity != null && game.GetValidBoardEntitiesToAct(Player.me).Exists(action => action.type == TurnAction.Type.MOVE && action.boardEntity == boardEntity))
            {
                ShowMoves(boardEntity.GetPossibleActionMoves());
            }
        }
        GameUIManager.instance.OnSelectedBoardEntity(boardEntity);
    }

    private void ShowMoves(List<TurnActionMove> moves)
    {
        validMoves = moves.FindAll(move => game.board.IsValidBoardPosition(move.endPosition));
        foreach (var move in validMoves)
        {
            GameRender.instance.GetBoardTileRenderByPosition(move.endPosition).SetPathState(BoardTileRender.PathState.Valid);
        }
    }
}

using UnityEngine;

/// <summary>
/// Shows one board entity: on its square when placed, at its selection slot beside the board when
/// not, hidden when destroyed.
/// </summary>
public class BoardEntityRender : MonoBehaviour
{
    public BoardEntity boardEntity { get; private set; }
    /// <summary>
    /// True while an Animate* call runs; the game waits on it.
    /// </summary>
    public bool isAnimating { get; private set; }

    private Vector3 selectionPosition;
    private bool isVisible = true;
    private bool isQuantityShown;
    private int quantity;

    public void Init(BoardEntity boardEntity)
    {
        this.boardEntity = boardEntity;
        UpdateVisibility();
    }

    public void CustomUpdate()
    {
        if (boardEntity.state == BoardEntity.State.DESTROYED)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        if (boardEntity.position != null)
        {
            transform.position = GameRender.instance.GetBoardTileRenderByPosition(boardEntity.position).transform.position;
        }
        else
        {
            transform.position = selectionPosition;
        }
    }

    public void SetSelectionPosition(Vector3 position)
    {
        selectionPosition = position;
        if (boardEntity.position == null)
        {
            transform.position = position;
        }
    }

    public void UpdateVisibility()
    {
        isVisible = boardEntity.CanPlayerSee(Player.me);
    }

    public void UpdateFighterStatus()
    {
    }

    public void ToggleQuantity(bool isShown)
    {
        isQuantityShown = isShown;
    }

    public void UpdateQuantity(int quantity)
    {
        this.quantity = quantity;
    }

    public void AnimateMove(BoardPosition endPosition, BoardPosition nextPosition, BoardPosition prevPosition)
    {
    }

    public void AnimateIntoMinefield()
    {
    }

    /// <summary>
    /// type: 11 minefield, 0 lone attacker, 1 defender, 2 second fighter, 3 fighter already there.
    /// </summary>
    public void AnimateConflictPrep(int type)
    {
    }

    public void AnimateConflict(int destroyedCount)
    {
    }

    public void AnimatePostConflict()
    {
    }

    public void AnimateActivation()
    {
    }
}

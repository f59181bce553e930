using System.Collections;
using UnityEngine;

/// <summary>
/// Shows one board entity: on its square when placed, at its selection slot beside the board when
/// not (only the local player's), hidden when destroyed; as its type when the local player can see
/// it, else as an unknown ship. Every Animate* runs over time and keeps isAnimating true until it
/// ends; the game waits on it.
/// </summary>
public class BoardEntityRender : MonoBehaviour
{
    private const float MOVE_TIME = 0.5f;
    private const float SHORT_TIME = 0.3f;
    private const float CONFLICT_TIME = 1f;

    public GameObject knownFighterIcon;

    public BoardEntity boardEntity { get; private set; }
    public bool isAnimating { get; private set; }
    public bool isVisible { get; private set; }
    /// <summary>
    /// The count badge of the unplaced ships stacked here; 0 when the badge is hidden.
    /// </summary>
    public int quantity { get { return isQuantityShown ? shownQuantity : 0; } }

    private Vector3 selectionPosition;
    private bool isQuantityShown;
    private int shownQuantity;
    private Coroutine animation;

    public void Init(BoardEntity boardEntity)
    {
        this.boardEntity = boardEntity;
        UpdateVisibility();
        UpdateFighterStatus();
    }

    public void CustomUpdate()
    {
        gameObject.SetActive(boardEntity.IsAlive() && (boardEntity.position != null || boardEntity.owner == Player.me));
        if (gameObject.activeSelf)
        {
            transform.position = boardEntity.position != null ? GetSquarePosition(boardEntity.position) : selectionPosition;
        }
    }

    public void SetSelectionPosition(Vector3 position)
    {
        selectionPosition = position;
        CustomUpdate();
    }

    public void UpdateVisibility()
    {
        isVisible = boardEntity.CanPlayerSee(Player.me);
    }

    public void UpdateFighterStatus()
    {
        knownFighterIcon.SetActive(boardEntity.isKnownFighter);
    }

    public void ToggleQuantity(bool isShown)
    {
        isQuantityShown = isShown;
    }

    public void UpdateQuantity(int quantity)
    {
        shownQuantity = quantity;
    }

    public void AnimateMove(BoardPosition endPosition, BoardPosition nextPosition, BoardPosition prevPosition)
    {
        Animate(MOVE_TIME, GetSquarePosition(endPosition), null, false);
    }

    public void AnimateIntoMinefield()
    {
        Animate(SHORT_TIME, transform.position, null, false);
    }

    /// <summary>
    /// type: 11 minefield, 0 lone attacker, 1 defender, 2 second fighter, 3 fighter already there.
    /// </summary>
    public void AnimateConflictPrep(int type)
    {
        Animate(type == 11 ? 0f : SHORT_TIME, transform.position, null, false);
    }

    /// <summary>
    /// A ship that survives fires, a destroyed one explodes and is hidden when the explosion ends.
    /// </summary>
    public void AnimateConflict(int destroyedCount)
    {
        Animate(CONFLICT_TIME, transform.position, boardEntity.IsAlive() ? boardEntity.GetAttackSFX() : boardEntity.GetExplosionSFX(), true);
    }

    public void AnimatePostConflict()
    {
        Animate(SHORT_TIME, boardEntity.position != null ? GetSquarePosition(boardEntity.position) : transform.position, null, true);
    }

    public void AnimateActivation()
    {
        Animate(CONFLICT_TIME, transform.position, null, false);
    }

    private Vector3 GetSquarePosition(BoardPosition position)
    {
        return GameRender.instance.GetBoardTileRenderByPosition(position).transform.position;
    }

    private void Animate(float time, Vector3 target, string sfx, bool isUpdatedAtEnd)
    {
        if (animation != null)
        {
            StopCoroutine(animation);
        }
        isAnimating = gameObject.activeInHierarchy;
        if (isAnimating)
        {
            animation = StartCoroutine(AnimateCo(time, target, sfx, isUpdatedAtEnd));
        }
    }

    private IEnumerator AnimateCo(float time, Vector3 target, string sfx, bool isUpdatedAtEnd)
    {
        if (!string.IsNullOrEmpty(sfx))
        {
            AudioManager.instance.PlayOneShotById(sfx);
        }
        Vector3 start = transform.position;
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(start, target, t / time);
            yield return null;
        }
        transform.position = target;
        isAnimating = false;
        animation = null;
        if (isUpdatedAtEnd)
        {
            CustomUpdate();
        }
    }

    private void OnDisable()
    {
        // A hidden ship's animation is over, so nothing waits on it.
        isAnimating = false;
        animation = null;
    }
}

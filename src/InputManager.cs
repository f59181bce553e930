using UnityEngine;

/// <summary>
/// The human player's board input.
/// </summary>
public class InputManager : MonoBehaviour
{
    public static InputManager instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Selects an entity for the local player when the game requires that move (a light fighter
    /// that must go on from a minefield).
    /// </summary>
    public void AutoSelectBoardEntity(BoardEntity boardEntity)
    {
    }
}

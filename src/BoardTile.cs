/*
 * Represents one board cell: its position, an optional corner tag, and several per-entity AI
 * values keyed by BoardEntity. Init or PopulateFromJSON sets the position. Only the position is
 * serialised, under the key "p", so the corner and every AI dictionary are lost in a JSON round
 * trip. ResetAI empties all six AI tables so values from an earlier pass don't carry over.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardTile : IJSONEncodable, IJSONEntity
{
    /// <summary>
    /// None is the value for a tile that is not tagged as a corner.
    /// </summary>
    public enum Corner
    {
        None,
        TopLeft,
        TopRight,
        BottomRight,
        BottomLeft
    }

    public Corner corner;

    /// <summary>
    /// Each AI table maps an entity to a value for this tile. They are created once per tile and
    /// cleared in place by ResetAI rather than replaced.
    /// </summary>
    public Dictionary<BoardEntity, float> aiSubsequentDanger = new Dictionary<BoardEntity, float>();
    public Dictionary<BoardEntity, float> aiEstimatedDefence = new Dictionary<BoardEntity, float>();
    public Dictionary<BoardEntity, float> aiSubsequentAttackingPotential = new Dictionary<BoardEntity, float>();
    public Dictionary<BoardEntity, float> aiAttackingPower = new Dictionary<BoardEntity, float>();
    public Dictionary<BoardEntity, float> aiDefendingPower = new Dictionary<BoardEntity, float>();
    public Dictionary<BoardEntity, TurnAction> aiBlackHolesUsedPosition = new Dictionary<BoardEntity, TurnAction>();

    /// <summary>
    /// The private setter means position changes only through Init or PopulateFromJSON.
    /// </summary>
    public BoardPosition position { get; private set; }

    public void Init(BoardPosition position)
    {
        this.position = position;
    }

    public void ResetAI()
    {
        this.aiSubsequentDanger.Clear();
        this.aiEstimatedDefence.Clear();
        this.aiSubsequentAttackingPotential.Clear();
        this.aiAttackingPower.Clear();
        this.aiDefendingPower.Clear();
        this.aiBlackHolesUsedPosition.Clear();
    }

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        this.position = json.Get<BoardPosition>("p");
    }

    public virtual string ConvertToJSON()
    {
        JSONWrapper json = new JSONWrapper();

        // The IJSONEncodable overload of Put nests the position as its own JSON.
        json.Put("p", position);

        return json.ConvertToJSON();
    }
}

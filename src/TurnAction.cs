#region Header
using System;
using System.Collections.Generic;

#endregion

/// <summary>
/// A TurnAction represents a player move
/// </summary>

public class TurnAction : IJSONEncodable, IJSONEntity
{
	#region Public Enums
	public enum Type
	{
		MOVE,
		PROCESS_CONFLICTS,
		RESOLVE_FIGHTER_VICTORY,
        ACTIVATE_ENTITY,
        REVEAL_ENTITY
	}
	#endregion

	#region Public Members
	//only required fields for turnaction to be active
	public Type type;
	public int boardEntityId;
    public int targetBoardEntityUId;

	public List<TurnActionMove> subMoves = new List<TurnActionMove>();

    public BoardPosition startPosition;
    public BoardPosition targetPosition;
    public BoardEntity boardEntity;
    public float aiWeight;
	#endregion

	#region Constructors
	public TurnAction()
	{
	}
    #endregion

    #region Public API
    /// <summary>
    /// aiWeight is not copied, so the clone starts at 0. Sub-moves and boardEntity are shared with
    /// the original.
    /// </summary>
    public TurnAction Clone()
    {//note: this is a shallow clone - it copy the lists, not their content
        return new TurnAction
                    {
                        type = type,
                        boardEntityId = boardEntityId,
                        targetBoardEntityUId=targetBoardEntityUId,
                        startPosition = startPosition,
                        targetPosition = targetPosition,
                        subMoves = new List<TurnActionMove>(subMoves),
                        boardEntity = boardEntity
                    };
    }
	#endregion

	#region Queries
	/// <summary>
	/// Empty depends only on sub-moves, whatever the type, so a PROCESS_CONFLICTS action with no
	/// sub-moves also counts as empty.
	/// </summary>
	public bool IsEmpty()
	{
        return subMoves.Count == 0;
    }
    #endregion

    #region Serialization


    /// <summary>
    /// Only type, entity id, positions and sub-moves round-trip; targetBoardEntityUId, boardEntity and
    /// aiWeight keep whatever the object already held.
    /// </summary>
    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        // A missing "t" key reads as MOVE.
        type = json.GetEnum<TurnAction.Type>("t", TurnAction.Type.MOVE);
        boardEntityId = json.GetInt("bE");

        startPosition = json.Get<BoardPosition>("sP");
        targetPosition = json.Get<BoardPosition>("tP");

        subMoves.Clear();
        // Replaces the list instance rather than refilling it, so the earlier Clear has no lasting
        // effect on the result.
        subMoves = json.GetList<TurnActionMove>("sM");

    }

    /// <summary>
    /// Keys must stay identical to those read in PopulateFromJSON. Type is written by name, so
    /// renaming an enum member breaks saved data.
    /// </summary>
    public virtual string ConvertToJSON()
    {
        JSONWrapper wrapper = new JSONWrapper();
        wrapper.Put("t", type.ToString());
        wrapper.Put("bE", boardEntityId);

        wrapper.Put("sP", startPosition);
        wrapper.Put("tP", targetPosition);
        wrapper.Put("sM", subMoves);


        return wrapper.ConvertToJSON();
    }
    #endregion

    #region String API
    #endregion

    #region Private API
    #endregion
}

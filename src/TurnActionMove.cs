/*
 * One step of a turn move, holding its end position, blackHoleUId, transShipId and a retreat flag,
 * written to and read from JSON under short keys.
 */
#region Header
using System;

#endregion


/// <summary>
/// Describes a move action in the game.
/// </summary>
public class TurnActionMove : IJSONEncodable, IJSONEntity
{
	#region Public Members
	public BoardPosition endPosition;
	public int blackHoleUId;
    public int transShipId;

    public bool isRetreat;

    /// <summary>
    /// Neither JSON method touches boardEntity, so after loading it stays null and ToString prints
    /// nothing for it.
    /// </summary>
    public BoardEntity boardEntity;
	#endregion

	#region Constructors
	#endregion

	#region Public API
	#endregion

	#region Queries
	#endregion

	#region Public Classes
	#endregion

	#region Serialization
	public override string ToString()
	{
		return "SequenceMove[" + boardEntity + "] endPos:" + endPosition;
	}


    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        endPosition = json.Get<BoardPosition>("eP");
        blackHoleUId = json.GetInt("bHUId");
        transShipId = json.GetInt("tSId");

        // A missing "iR" key reads as false, so a step that was never a retreat still loads.
        isRetreat = json.GetBool("iR",false);

    }

    /// <summary>
    /// These keys must match the ones PopulateFromJSON reads.
    /// </summary>
    public virtual string ConvertToJSON()
    {
        JSONWrapper wrapper = new JSONWrapper();
        wrapper.Put("eP", endPosition);
        wrapper.Put("bHUId", blackHoleUId);
        wrapper.Put("tSId", transShipId);
        wrapper.Put("iR", isRetreat);

        return wrapper.ConvertToJSON();
    }
	#endregion

	#region String API
	#endregion

	#region Private API
	#endregion
}

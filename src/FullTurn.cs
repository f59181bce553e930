/*
 * Extends Turn with a boardData string that is serialised under "boardData" after the base fields.
 */
using System.Collections.Generic;
using UnityEngine;
public class FullTurn : Turn
{
    public override void Clear()
    {
        base.Clear();
        // Cleared to an empty string after the base state is cleared.
        boardData = string.Empty;
    }

    public Turn ConvertToTurn()
    {
        Turn returnValue = new Turn();
        returnValue.playerId = playerId;
        // Shares the same actions list rather than copying it, so changes through either turn show
        // in both.
        returnValue.actions = actions;
        return returnValue;
    }

    public FullTurn Clone()
    {
        FullTurn returnValue = new FullTurn();
        returnValue.playerId = playerId;
        // Copies the list but not the TurnAction objects in it.
        returnValue.actions = new List<TurnAction>(actions);
        returnValue.boardData = boardData;
        return returnValue;
    }

    public string boardData;

    public override void PopulateFromJSON(JSONWrapper json)
    {
        base.PopulateFromJSON(json);

        boardData = json.GetString("boardData");
    }

    override protected void CreateJSON()
    {
        base.CreateJSON();

        baseJson.Put("boardData", boardData);
    }
}

using System.Collections.Generic;

/// <summary>
/// One player's turn: the actions taken, in order.
/// </summary>
public class Turn : IJSONEncodable, IJSONEntity
{
    public int playerId;
    public List<TurnAction> actions = new List<TurnAction>();

    /// <summary>
    /// The JSON being written; ConvertToJSON creates it and CreateJSON overrides add to it.
    /// </summary>
    protected JSONWrapper baseJson;

    public bool IsEmpty()
    {
        return actions.Count == 0;
    }

    public virtual void Clear()
    {
        // A new list, as a turn in the history may share the old one.
        actions = new List<TurnAction>();
    }

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        playerId = json.GetInt("playerId");
        actions = json.GetList<TurnAction>("actions") ?? new List<TurnAction>();
    }

    public string ConvertToJSON()
    {
        baseJson = new JSONWrapper();
        CreateJSON();
        return baseJson.ConvertToJSON();
    }

    protected virtual void CreateJSON()
    {
        baseJson.Put("playerId", playerId);
        baseJson.Put("actions", actions);
    }
}

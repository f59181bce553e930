/*
 * JSONList stores a list of JSON-encodable items under the single key "list", both when reading
 * and when writing.
 */
using System;
using System.Collections.Generic;

[AttributeUsage(AttributeTargets.All)]
public class JSONAttribute : Attribute
{
}

public class JSONList<T> : IJSONEncodable, IJSONEntity where T: class, IJSONEncodable, IJSONEntity, new()
{
    public List<T> data = new List<T>();

    public void PopulateFromJSON(JSONWrapper json)
    {
        // Clearing first drops items from an earlier populate before Get fills the list.
        data.Clear();
        json.Get<T>("list", ref data);
    }

    public string ConvertToJSON()
    {
        JSONWrapper json = new JSONWrapper();
        json.Put<T>("list", data);
        return json.ConvertToJSON();
    }
}

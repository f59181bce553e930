/*
 * Holds a rectangle as four integer bounds and writes and reads them through JSONWrapper under the
 * keys minX, minY, maxX and maxY.
 */
using UnityEngine;

public class BoardRect : IJSONEncodable, IJSONEntity
{
    public int minX;
    public int minY;
    public int maxX;
    public int maxY;

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        json.Get("minX", ref minX);
        json.Get("minY", ref minY);
        json.Get("maxX", ref maxX);
        json.Get("maxY", ref maxY);
    }

    /// <summary>
    /// Writes the same four keys that PopulateFromJSON reads, so the output can be read back.
    /// </summary>
    public virtual string ConvertToJSON()
    {
        JSONWrapper json = new JSONWrapper();

        json.Put("minX", minX);
        json.Put("minY", minY);
        json.Put("maxX", maxX);
        json.Put("maxY", maxY);

        return json.ConvertToJSON();
    }
}

/// <summary>
/// A computer opponent: which character it is and how it weighs and picks its moves.
/// </summary>
public class AI : IJSONEncodable, IJSONEntity
{
    /// <summary>
    /// In campaign order: each character unlocks the next, and the soundtracks follow this order.
    /// </summary>
    public enum Character
    {
        Admiral,
        Alien,
        CaptainLondi,
        Daniel
    }

    public enum SetupIntelligence
    {
        BASIC,
        GOOD,
        EXPERT
    }

    public Character character = Character.Admiral;
    /// <summary>
    /// Share of the best-weighted moves it picks from at random.
    /// </summary>
    public float maxPercentile = 0.1f;
    /// <summary>
    /// A move trailing the best one by more than this is never picked.
    /// </summary>
    public float maxWeightDifference = 2f;
    /// <summary>
    /// Multiplies the weight of attacking moves; 1 is neutral.
    /// </summary>
    public float aggression = 1f;
    /// <summary>
    /// Added to the aggression each turn until it captures a ship.
    /// </summary>
    public float aggressionInc = 0.05f;
    public SetupIntelligence setupIntelligence = SetupIntelligence.GOOD;

    public void PopulateFromJSON(JSONWrapper json)
    {
        character = json.GetEnum<Character>("character", character);
        maxPercentile = json.GetFloat("maxPercentile", maxPercentile);
        maxWeightDifference = json.GetFloat("maxWeightDifference", maxWeightDifference);
        aggression = json.GetFloat("aggression", aggression);
        aggressionInc = json.GetFloat("aggressionInc", aggressionInc);
        setupIntelligence = json.GetEnum<SetupIntelligence>("setupIntelligence", setupIntelligence);
    }

    public string ConvertToJSON()
    {
        JSONWrapper json = new JSONWrapper();
        json.Put("character", character.ToString());
        json.Put("maxPercentile", maxPercentile);
        json.Put("maxWeightDifference", maxWeightDifference);
        json.Put("aggression", aggression);
        json.Put("aggressionInc", aggressionInc);
        json.Put("setupIntelligence", setupIntelligence.ToString());
        return json.ConvertToJSON();
    }
}

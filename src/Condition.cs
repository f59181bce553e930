/*
 * Describes a requirement checked against a DoomstarUser. The only type is COMPLETED_SCENARIO,
 * where int1 holds a scenario id. HasMetConditions and GetUnmetConditions both pass each entry
 * through HasMetCondition; the first stops at the first failure, the second collects every failure
 * in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class Condition
{
    public enum Type
    {
        COMPLETED_SCENARIO
    }

    public Type type;
    public int int1;

    /// <summary>
    /// An empty list counts as met and returns true.
    /// </summary>
    public static bool HasMetConditions(DoomstarUser doomstarUser, List<Condition> conditions)
    {
        for (int i=0 ; i<conditions.Count ; i++)
        {
            if (!HasMetCondition(doomstarUser, conditions[i]))
            {
                return false;
            }
        }

        return true;
    }

    public static List<Condition> GetUnmetConditions(DoomstarUser doomstarUser, List<Condition> conditions)
    {
        List<Condition> unmetConditions = new List<Condition>();

        for (int i = 0; i < conditions.Count; i++)
        {
            if (!HasMetCondition(doomstarUser, conditions[i]))
            {
                unmetConditions.Add(conditions[i]);
            }
        }

        return unmetConditions;
    }

    /// <summary>
    /// A type with no case here counts as unmet.
    /// </summary>
    private static bool HasMetCondition(DoomstarUser doomstarUser, Condition condition)
    {
        switch (condition.type)
        {
            case Type.COMPLETED_SCENARIO:
            {
                return doomstarUser.HasCompletedScenario(condition.int1);
            }
        }

        return false;
    }

    public string GetText()
    {
        switch (this.type)
        {
            case Type.COMPLETED_SCENARIO:
            {
                // Names the AI character of the scenario whose id is int1; for int1 = 3, scenario
                // 3 is looked up and its AI character's name follows "Defeat ".
                return "Defeat " + Lexicon.GetCharacterText(Lexicon.CharacterTextType.Name, Scenario.GetScenarioById(this.int1).gameSettings.ai.character);
            }
        }

        // Fallback text for a type with no case above.
        return "Unmatched conditioned";
    }
}

/*
 * Process switches only on resultType; for RECORD_ACHIEVEMENT it casts int1 to an AchievementID
 * and records that achievement, so int1 must hold a valid achievement ID.
 */
using static AI;
using UnityEngine;

public class Trigger { 
    public enum Type{
        WIN

    }
    public enum ResultType
    {
        RECORD_ACHIEVEMENT
    }
    public Trigger.Type type;
    public ResultType resultType;
    public int int1;

    public Trigger() { }
    public void Process()
    {
        switch (resultType)
        {
            case ResultType.RECORD_ACHIEVEMENT:
                {
                    DoomstarAchievements.RecordAchievement((AchievementID)int1);
                }
                break;
        }
    }

}

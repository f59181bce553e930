/// <summary>
/// Steam achievements; each name is its Steam key. The first four are the campaign ones that
/// scenario triggers give by number.
/// </summary>
public enum AchievementID
{
    ADMIRAL_D,
    ALIEN_B,
    CAPTAIN_LONDI_B,
    DANIEL_C,
    COMPLETE_SKIRMISH,
    COMPLETE_PRIVATE,
    WIN_FLAWLESS,
    WIN_1_TURN,
    WIN_3_TURNS,
    WIN_5_TURNS,
    WIN_FIGHTER,
    WIN_DOOMSTAR,
    DESTROY_DOOMSTAR,
    DESTROY_MINEFIELD
}

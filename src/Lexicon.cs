using System.Collections.Generic;

/// <summary>
/// What each AI character says and is called. Victory is its line when it wins, Defeat when it
/// loses; the Conflict lines follow a fight from its side.
/// </summary>
public static class Lexicon
{
    public enum CharacterTextType
    {
        Name,
        Tagline,
        Hello,
        Intro,
        Thinking,
        Victory,
        Defeat,
        ConflictWon,
        ConflictLost,
        ConflictDrawn
    }

    // One line per CharacterTextType, in its order.
    private static readonly Dictionary<AI.Character, string[]> characterTexts = new Dictionary<AI.Character, string[]>
    {
        { AI.Character.Admiral, new[] {
            "The Admiral", "Commander of the Home Fleet", "Welcome aboard, cadet.",
            "Let us see what the academy taught you.", "Hmm, let me consider...",
            "A fine effort, but the day is mine.", "Well fought. You have earned your command.",
            "A clean strike!", "A costly loss.", "Both ships lost. War is cruel." } },
        { AI.Character.Alien, new[] {
            "The Alien", "Voice of the Outer Swarm", "Greetings, small one.",
            "Your fleet will join the swarm.", "The swarm considers...",
            "The swarm grows.", "Impossible... the swarm retreats.",
            "Consumed.", "A drone is lost.", "Mutual ruin." } },
        { AI.Character.CaptainLondi, new[] {
            "Captain Londi", "Pirate of the Rim", "Ahoy there!",
            "Hand over your ships and nobody gets hurt.", "Let me count my odds...",
            "Your fleet makes a fine prize!", "Blast! You win this time.",
            "Plundered!", "Ouch, that one hurt.", "Nobody wins that one." } },
        { AI.Character.Daniel, new[] {
            "Daniel", "Master of the Doomstar", "So, you made it this far.",
            "Now face the Doomstar.", "Calculating...",
            "As I predicted.", "This was not in my calculations.",
            "Expected.", "An acceptable loss.", "Even." } }
    };

    /// <summary>
    /// Never null: an unknown character or type gives an empty string.
    /// </summary>
    public static string GetCharacterText(CharacterTextType type, AI.Character character)
    {
        string[] texts;
        if (!characterTexts.TryGetValue(character, out texts) || (int)type < 0 || (int)type >= texts.Length)
        {
            return string.Empty;
        }
        return texts[(int)type];
    }
}

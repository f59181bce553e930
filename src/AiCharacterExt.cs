/*
 * Extension methods on AI.Character that look up its display name, victory chat and defeat chat
 * through Lexicon.GetCharacterText, differing only in the text type passed.
 */
using UnityEngine;

public static class AiCharacterExt
{
    public static string GetName(this AI.Character character)
    {
        return Lexicon.GetCharacterText(Lexicon.CharacterTextType.Name, character);
    }

    public static string GetVictoryChat(this AI.Character character)
    {
        return Lexicon.GetCharacterText(Lexicon.CharacterTextType.Victory, character);
    }

    public static string GetDefeatedChat(this AI.Character character)
    {
        return Lexicon.GetCharacterText(Lexicon.CharacterTextType.Defeat, character);
    }
}

/// <summary>
/// Named characters, with NONE for when no character applies.
/// </summary>
public enum CharacterEnum
{
    HIFIVE,
    GENE,
    JAILBREAK,
    NONE
}

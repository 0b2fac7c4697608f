/// <summary>
/// Kinds of solo node: normal goodie box, rare goodie box, or power-up.
/// </summary>
public enum SoloNodeType
{
    Normal_Goodie_Box,
    Rare_Goodie_Box,
    PowerUp
}

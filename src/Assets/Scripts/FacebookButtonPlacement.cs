/// <summary>
/// The places a Facebook button can go: Title or Settings.
/// </summary>
public enum FacebookButtonPlacement
{
    Title,
    Settings
}

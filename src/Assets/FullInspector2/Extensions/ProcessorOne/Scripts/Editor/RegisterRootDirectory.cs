/// <summary>
/// Implements fiSettingsProcessor so that Process sets Full Inspector's root directory to a fixed
/// asset path.
/// </summary>
public class UpdateFullInspectorRootDirectory : FullInspector.fiSettingsProcessor {
    public void Process() {
		FullInspector.fiSettings.RootDirectory = "Assets/FullInspector2/";
    }
}

// Stand-in for the Swrve SDK's SwrveComponent and SwrveSDK (remote config from a local file, see DESIGN.md).
namespace SwrveUnity
{
    public class SwrveComponent
    {
        public static readonly SwrveComponent Instance = new SwrveComponent();

        public readonly SwrveSDK SDK = new SwrveSDK();
    }

    public class SwrveSDK
    {
        public readonly global::SwrveUnity.ResourceManager.SwrveResourceManager ResourceManager =
            new global::SwrveUnity.ResourceManager.SwrveResourceManager();
    }
}

// Stand-in for Full Inspector's FullInspector.fiSettings (see DESIGN.md).
namespace FullInspector
{
    public static class fiSettings
    {
        public static string RootDirectory;
    }
}

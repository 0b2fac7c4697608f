// Stand-in for Full Inspector's FullInspector.fiSettingsProcessor (see DESIGN.md).
namespace FullInspector
{
    public interface fiSettingsProcessor
    {
        void Process();
    }
}

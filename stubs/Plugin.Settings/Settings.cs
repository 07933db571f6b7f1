// Stand-in for Plugin.Settings: only its two namespaces, Plugin.Settings and
// Plugin.Settings.Abstractions, are imported by the app; nothing of them is called.
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
    }
}

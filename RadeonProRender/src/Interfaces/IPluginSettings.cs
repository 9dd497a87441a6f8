/*
 * Exposes the plugin's lighting, viewer and data-conversion settings, plus a call that opens the
 * log directory.
 */
using RadeonProRender.Models.Settings;

namespace RadeonProRender.Interfaces
{
    internal interface IPluginSettings
    {
        LightingSettings LightingSettings { get; }
        RprViewerSettings RprViewerSettings { get; }
        ConvertDataSettings DataConvertSettings { get; }
        void OpenLogDirectory();
    }
}

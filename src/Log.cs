using BepInEx.Logging;

namespace GorpMod
{
    /// <summary>
    /// Writes the mod's messages through the plug-in's logger.
    /// </summary>
    internal static class Log
    {
        static ManualLogSource logSource;

        internal static void Init(ManualLogSource logSource)
        {
            Log.logSource = logSource;
        }

        internal static void Warning(object data)
        {
            logSource.LogWarning(data);
        }
    }
}

using BepInEx;
using GorpMod.Characters.Enemies.Gorp;

namespace GorpMod
{
    /// <summary>
    /// The plug-in that BepInEx loads: it keeps the instance, hands the logger to Log and sets up
    /// the boss.
    /// </summary>
    [BepInPlugin("com.Midenor.GorpMod", "GorpMod", "1.0.0")]
    public class GorpPlugin : BaseUnityPlugin
    {
        public static GorpPlugin instance;

        void Awake()
        {
            instance = this;
            Log.Init(Logger);
            new GorpCharacter().Initialize();
        }
    }
}

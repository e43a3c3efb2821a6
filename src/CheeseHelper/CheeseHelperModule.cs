/*
 * Registers the Everest module and keeps the single constructed instance in a static field; Load
 * and Unload do nothing.
 */
using FMOD.Studio;

namespace Celeste.Mod.CheeseHelper;

public class CheeseHelperModule : EverestModule {
    public static CheeseHelperModule Instance;

    public CheeseHelperModule() {
            Instance = this;
        }

    public override void Load()
        {
        }

    public override void Unload()
        {
        }
}

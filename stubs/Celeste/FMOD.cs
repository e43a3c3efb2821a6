// Stand-in for FMOD's wrapper in the game's Celeste.dll, and for the Pico-8 namespace that the mod imports: nothing plays here.
namespace FMOD.Studio {
    public class EventInstance {
    }
}

namespace Celeste.Pico8 {
    internal class Emulator {
    }
}

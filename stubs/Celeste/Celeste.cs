// Stand-in for the game's part of Celeste.dll: only the types and members that CheeseHelper calls.
// Levels, session flags, solids and the player do what the mod needs; sound and text write what they play or draw.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FMOD.Studio;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste;

public class Celeste {
    /// <summary>
    /// Freezes nothing here, whereas the game's Celeste.Freeze pauses gameplay for the given time.
    /// </summary>
    public static void Freeze(float time) {
    }
}

public class Level : Scene {
    public Session Session = new Session();
    public DisplacementRenderer Displacement = new DisplacementRenderer();

    /// <summary>
    /// Does nothing here, whereas the game shakes the camera.
    /// </summary>
    public void Shake(float time = 0.3f) {
    }
}

public class Session {
    public readonly HashSet<string> Flags = new HashSet<string>();
    public bool GrabbedGolden;

    public bool GetFlag(string flag) => Flags.Contains(flag);

    public void SetFlag(string flag, bool setTo = true) {
        if (setTo) Flags.Add(flag);
        else Flags.Remove(flag);
    }
}

public class DisplacementRenderer {
    public void AddBurst(Vector2 position, float duration, float radiusFrom, float radiusTo, float alpha = 1f, Func<float, float> alphaEaser = null, Func<float, float> radiusEaser = null) {
    }
}

public class EntityData {
    public Vector2 Position;
    public Dictionary<string, object> Values = new Dictionary<string, object>();

    public string Attr(string key, string defaultValue = "") => Values.TryGetValue(key, out object value) ? value.ToString() : defaultValue;

    public float Float(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object value) ? float.Parse(value.ToString(), CultureInfo.InvariantCulture) : defaultValue;

    public bool Bool(string key, bool defaultValue = false) => Values.TryGetValue(key, out object value) ? bool.Parse(value.ToString()) : defaultValue;
}

public enum DashCollisionResults {
    NormalCollision,
    Rebound
}

public delegate DashCollisionResults DashCollision(Player player, Vector2 direction);

public class Solid : Entity {
    // What the game calls when the dashing player runs into this solid.
    public DashCollision OnDashCollide;
    Vector2 remainder;

    /// <summary>
    /// The safe argument is ignored here, whereas the game's Solid stores it.
    /// </summary>
    public Solid(Vector2 position, float width, float height, bool safe) : base(position) {
        Collider = new Hitbox(width, height);
    }

    public bool MoveHCollideSolids(float moveH, bool thruDashBlocks, Action<Vector2, Vector2, Solid> onCollide = null) => Move(ref remainder.X, moveH, Vector2.UnitX);

    public bool MoveVCollideSolids(float moveV, bool thruDashBlocks, Action<Vector2, Vector2, Solid> onCollide = null) => Move(ref remainder.Y, moveV, Vector2.UnitY);

    // Moves whole pixels along the axis, keeping the fraction for later; stops before another solid and says so.
    bool Move(ref float counter, float amount, Vector2 axis) {
        counter += amount;
        int pixels = (int)Math.Round(counter);
        counter -= pixels;
        for (int step = Math.Sign(pixels); pixels != 0; pixels -= step) {
            if (CollideFirst<Solid>(Position + axis * step) != null) {
                counter = 0f;
                return true;
            }
            Position += axis * step;
        }
        return false;
    }
}

public class Player : Entity {
    public Vector2 Speed;
    public int Dashes = 1;

    public Player(Vector2 position) : base(position) {
        Collider = new Hitbox(8f, 11f, -4f, -11f);
    }

    public override void Update() {
        base.Update();
        foreach (Entity entity in Scene.Entities.Where(entity => entity.Collidable))
            foreach (PlayerCollider collider in entity.Components.OfType<PlayerCollider>())
                if (Hitbox.Overlap(collider.Collider ?? entity.Collider, entity.Position, Collider, Position)) collider.OnCollide(this);
    }

    /// <summary>
    /// Only logs and removes the player here. The game's Die also spawns a dead body and returns
    /// it.
    /// </summary>
    public void Die(Vector2 direction) {
        Console.WriteLine("Player died");
        RemoveSelf();
    }

    /// <summary>
    /// snapUp and sidesOnly are ignored here, though the game's ExplodeLaunch uses them.
    /// </summary>
    public Vector2 ExplodeLaunch(Vector2 from, bool snapUp = true, bool sidesOnly = false) {
        Speed = (Center - from).SafeNormalize() * 280f;
        Console.WriteLine($"Player launched at speed {Speed}");
        return Speed;
    }
}

public class PlayerCollider : Component {
    public Action<Player> OnCollide;
    public Collider Collider;

    /// <summary>
    /// featherCollider is ignored here, whereas the game uses it while the player flies as a
    /// feather.
    /// </summary>
    public PlayerCollider(Action<Player> onCollide, Collider collider = null, Collider featherCollider = null) {
        OnCollide = onCollide;
        Collider = collider;
    }
}

public class TalkComponent : Component {
    // What the game calls when the player talks to the entity.
    public Action<Player> OnTalk;
    public Entity UI;

    /// <summary>
    /// bounds, drawAt and hoverDisplay are ignored here. The game only lets the player talk inside
    /// bounds.
    /// </summary>
    public TalkComponent(Rectangle bounds, Vector2 drawAt, Action<Player> onTalk, object hoverDisplay = null) {
        OnTalk = onTalk;
    }
}

public class SoundSource : Component {
    public SoundSource Play(string path, string param = null, float value = 0f) {
        Console.WriteLine($"Sound: {path}");
        return this;
    }
}

public static class Audio {
    public static readonly Dictionary<string, float> MusicParams = new Dictionary<string, float>();

    public static EventInstance Play(string path) {
        Console.WriteLine($"Audio: {path}");
        return null;
    }

    public static EventInstance Play(string path, Vector2 position) => Play(path);

    public static bool SetMusic(string path, bool startPlaying = true, bool allowFadeOut = true) {
        Console.WriteLine($"Music: {path}");
        return true;
    }

    // Written only when the value changes, since the mod sets it every frame.
    public static void SetMusicParam(string path, float value) {
        if (MusicParams.TryGetValue(path, out float old) && old == value) return;
        MusicParams[path] = value;
        Console.WriteLine($"Music param {path}: {value}");
    }
}

public static class ActiveFont {
    public static void DrawOutline(string text, Vector2 position, Vector2 justify, Vector2 scale, Color color, float stroke, Color strokeColor) =>
        Console.WriteLine($"Text: {text}");
}

public static class GFX {
    public static Atlas Game = new Atlas();
    public static SpriteBank SpriteBank = new SpriteBank();
}

public class SaveData {
    public static SaveData Instance;
    public string Name;
}

public static class Tags {
    public static BitTag HUD = new BitTag(1);
}

public static class Input {
    public static VirtualButton MenuConfirm = new VirtualButton();
}

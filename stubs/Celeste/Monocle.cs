// Stand-in for the Monocle engine that lives in the game's Celeste.dll: only what CheeseHelper calls.
// Scenes, entities, components and hitbox collisions run for real in frames of 1/60 s; drawing does nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Celeste.Mod;
using Microsoft.Xna.Framework;

namespace Monocle;

public static class Engine {
    public static Scene Scene;
    /// <summary>
    /// Fixed at one frame of 1/60 s here, whereas the engine's DeltaTime also follows the game's
    /// time rate.
    /// </summary>
    public static float DeltaTime = 1f / 60f;
    public static Pooler Pooler = new Pooler();
}

public class Pooler {
    /// <summary>
    /// Always builds a new entity here, whereas the engine's Pooler hands back pooled instances.
    /// </summary>
    public T Create<T>() where T : Entity, new() => new T();
}

public class Scene {
    public readonly List<Entity> Entities = new List<Entity>();
    readonly List<Entity> toAdd = new List<Entity>();
    readonly List<Entity> toRemove = new List<Entity>();
    public float TimeActive;
    public Tracker Tracker;

    public Scene() {
        Tracker = new Tracker(this);
    }

    public void Add(Entity entity) => toAdd.Add(entity);

    public void Remove(Entity entity) => toRemove.Add(entity);

    // Adds and removals asked for during a frame take effect here, between frames.
    public void UpdateLists() {
        Entity[] removed = toRemove.Distinct().ToArray(), added = toAdd.Distinct().ToArray();
        toRemove.Clear();
        toAdd.Clear();
        foreach (Entity entity in removed)
            if (Entities.Remove(entity)) entity.Removed(this);
        foreach (Entity entity in added) {
            Entities.Add(entity);
            entity.Added(this);
        }
        foreach (Entity entity in added) entity.Awake(this);
    }

    public virtual void Update() {
        UpdateLists();
        TimeActive += Engine.DeltaTime;
        foreach (Entity entity in Entities)
            if (entity.Active) entity.Update();
        UpdateLists();
    }

    public virtual void Render() {
        foreach (Entity entity in Entities)
            if (entity.Visible) entity.Render();
    }
}

public class Tracker {
    readonly Scene scene;

    public Tracker(Scene scene) {
        this.scene = scene;
    }

    /// <summary>
    /// Scans every entity of the scene here, so [Tracked] is not needed. The engine's Tracker keeps
    /// lists only for tracked types.
    /// </summary>
    public T GetEntity<T>() where T : Entity => scene.Entities.OfType<T>().FirstOrDefault();
}

[AttributeUsage(AttributeTargets.Class)]
public class TrackedAttribute : Attribute {
    public TrackedAttribute(bool inherited = false) {
    }
}

public class BitTag {
    public readonly int Value;

    public BitTag(int value) {
        Value = value;
    }

    public static implicit operator int(BitTag tag) => tag.Value;
}

public class Entity {
    public Vector2 Position;
    public Scene Scene;
    public Collider Collider;
    public bool Active = true, Visible = true, Collidable = true;
    public int Depth, Tag;
    public readonly List<Component> Components = new List<Component>();

    public Entity(Vector2 position) {
        Position = position;
    }

    public Entity() {
    }

    public Vector2 Center => Collider is Hitbox box ? Position + box.Position + new Vector2(box.Width, box.Height) / 2f : Position;

    public void Add(Component component) {
        Components.Add(component);
        component.Entity = this;
    }

    public void RemoveSelf() => Scene?.Remove(this);

    public T SceneAs<T>() where T : Scene => Scene as T;

    public virtual void Added(Scene scene) => Scene = scene;

    /// <summary>
    /// Does nothing here, whereas the engine's Entity.Awake passes the call on to each component's
    /// EntityAwake.
    /// </summary>
    public virtual void Awake(Scene scene) {
    }

    public virtual void Removed(Scene scene) => Scene = null;

    public virtual void SceneBegin(Scene scene) {
    }

    public virtual void SceneEnd(Scene scene) {
    }

    public virtual void Update() {
        foreach (Component component in Components)
            if (component.Active) component.Update();
    }

    public virtual void Render() {
        foreach (Component component in Components)
            if (component.Visible) component.Render();
    }

    public bool CollideCheck<T>() where T : Entity => CollideFirst<T>() != null;

    public T CollideFirst<T>() where T : Entity => CollideFirst<T>(Position);

    // The first other collidable entity of type T that this entity's hitbox overlaps when placed at `at`.
    public T CollideFirst<T>(Vector2 at) where T : Entity =>
        Scene.Entities.OfType<T>().FirstOrDefault(other => other != this && other.Collidable && Hitbox.Overlap(Collider, at, other.Collider, other.Position));
}

public class Component {
    public Entity Entity;
    public bool Active = true, Visible = true;

    public virtual void Update() {
    }

    public virtual void Render() {
    }
}

public abstract class Collider {
}

public class Hitbox : Collider {
    public float Width, Height;
    public Vector2 Position;

    public Hitbox(float width, float height, float x = 0f, float y = 0f) {
        Width = width;
        Height = height;
        Position = new Vector2(x, y);
    }

    public static bool Overlap(Collider a, Vector2 atA, Collider b, Vector2 atB) {
        // Here any collider that is not a Hitbox never overlaps. The engine also collides circles,
        // grids and collider lists.
        if (!(a is Hitbox boxA && b is Hitbox boxB)) return false;
        Vector2 minA = atA + boxA.Position, minB = atB + boxB.Position;
        return minA.X < minB.X + boxB.Width && minB.X < minA.X + boxA.Width && minA.Y < minB.Y + boxB.Height && minB.Y < minA.Y + boxA.Height;
    }
}

// The mod builds one and never adds it to an entity, so it never runs here.
public class Coroutine : Component {
    public Coroutine(IEnumerator functionCall, bool removeOnComplete = true) {
    }
}

public class VirtualButton {
    public bool Check;
}

public static class Calc {
    public static float Angle(Vector2 vector) => (float)Math.Atan2(vector.Y, vector.X);

    public static Vector2 SafeNormalize(this Vector2 vector) => vector == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(vector);

    public static Vector2 Rotate(this Vector2 vector, float radians) {
        float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
        return new Vector2(vector.X * cos - vector.Y * sin, vector.X * sin + vector.Y * cos);
    }

    public static float ToRad(float degrees) => degrees * (float)Math.PI / 180f;

    public static Vector2 Perpendicular(this Vector2 vector) => new Vector2(-vector.Y, vector.X);

    // 0 -> 0, 0.5 -> 1, 1 -> 0.
    public static float YoYo(float value) => value <= 0.5f ? value * 2f : 2f - value * 2f;

    public static Color HsvToColor(float hue, float saturation, float value) {
        float sector = hue % 1f * 6f, part = sector - (int)sector;
        float low = value * (1f - saturation), falling = value * (1f - part * saturation), rising = value * (1f - (1f - part) * saturation);
        switch ((int)sector) {
            case 0: return new Color(value, rising, low);
            case 1: return new Color(falling, value, low);
            case 2: return new Color(low, value, rising);
            case 3: return new Color(low, falling, value);
            case 4: return new Color(rising, low, value);
            default: return new Color(value, low, falling);
        }
    }
}

public class MTexture {
    public readonly string AtlasPath;

    public MTexture(string atlasPath) {
        AtlasPath = atlasPath;
    }

    public void DrawCentered(Vector2 position) {
    }
}

// Holds the texture paths that were loaded; a missing one is logged and drawn as nothing, as Everest does.
public class Atlas {
    public readonly HashSet<string> Paths = new HashSet<string>();

    public MTexture this[string id] {
        get {
            if (!Paths.Contains(id)) Logger.Log(LogLevel.Warn, "Atlas", $"Missing texture {id}");
            return new MTexture(id);
        }
    }
}

// Sprite ids and their animation ids, read from Sprites.xml files; the game's own badeline_projectile is built in.
public class SpriteBank {
    public readonly Dictionary<string, HashSet<string>> Animations = new Dictionary<string, HashSet<string>> { ["badeline_projectile"] = new HashSet<string>() };

    public void Load(string xmlPath) {
        foreach (XElement sprite in XDocument.Load(xmlPath).Root.Elements())
            Animations[sprite.Name.LocalName] = sprite.Elements().Select(anim => (string)anim.Attribute("id")).Where(id => id != null).ToHashSet();
    }

    public Sprite Create(string id) => Animations.TryGetValue(id, out HashSet<string> animations) ? new Sprite(animations) : throw new ArgumentException($"No sprite with ID {id}");
}

public class Sprite : Component {
    public Vector2 Position;
    public Color Color = Color.White;
    public string CurrentAnimationID = "";
    readonly HashSet<string> animations;

    public Sprite(HashSet<string> animations) {
        this.animations = animations;
    }

    public void Play(string id, bool restart = false, bool randomizeFrame = false) {
        if (!animations.Contains(id)) throw new ArgumentException($"No animation with ID {id}");
        CurrentAnimationID = id;
    }
}

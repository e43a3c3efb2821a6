// The game's part, as a stand-in: builds a level from a map file's lines and plays the player's actions on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Celeste;
using Microsoft.Xna.Framework;
using Monocle;

namespace CheeseHelperExample;

/// <summary>
/// Holds the level, the player and the numbered entities built so far, so later lines such as move,
/// talk and dash can refer back to them. A player line must come before any dashes or move line,
/// since both read Player directly.
/// </summary>
public class MapRunner {
    public readonly Level Level = new Level();
    public Player Player;
    // The map's entities, numbered from 1 in the order of their lines.
    public readonly List<Entity> Entities = new List<Entity>();
    readonly Dictionary<string, EntityLoader> loaders;

    public MapRunner(Dictionary<string, EntityLoader> loaders) {
        this.loaders = loaders;
        // Engine.Scene and SaveData.Instance are static, so building a second MapRunner replaces
        // them for the first as well.
        Engine.Scene = Level;
        SaveData.Instance = new SaveData { Name = "Madeline" };
    }

    // One command a line; see the README for the format.
    public void Run(string line) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Splitting drops repeated spaces, so extra spacing between words is harmless. Blank lines
        // and lines whose first word starts with # return before the echo, so they leave no trace
        // in the output.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        Console.WriteLine($"> {line.Trim()}");
        switch (words[0]) {
            case "player":
                Add(Player = new Player(Vector(words, 1)));
                break;
            case "solid":
                // The words are x, y, width and height. For example, "solid 0 16 32 8" places a 32
                // by 8 hitbox with its corner at (0, 16).
                Add(new Solid(Vector(words, 1), Number(words[3]), Number(words[4]), true));
                break;
            case "entity":
                var data = new EntityData { Position = Vector(words, 2) };
                // Words from the fifth on are key=value pairs, and each must hold an '='.
                // Splitting at the first '=' keeps any later ones in the value, so "text=a=b"
                // stores "a=b" under text. A repeated key keeps its last value.
                foreach (string[] pair in words.Skip(4).Select(word => word.Split('=', 2)))
                    data.Values[pair[0]] = pair[1];
                // An id that the mod did not register throws KeyNotFoundException. The zero offset
                // leaves the entity at the position given in the line.
                Entity entity = loaders[words[1]](data, Vector2.Zero);
                Entities.Add(entity);
                Add(entity);
                // This 1-based number is what talk and dash take as their first word.
                Console.WriteLine($"#{Entities.Count} is {entity.GetType().Name}");
                break;
            case "flag":
                Level.Session.SetFlag(words[1]);
                break;
            case "unflag":
                Level.Session.SetFlag(words[1], false);
                break;
            case "golden":
                Level.Session.GrabbedGolden = true;
                break;
            case "dashes":
                Player.Dashes = int.Parse(words[1]);
                break;
            case "move":
                Player.Position = Vector(words, 1);
                break;
            case "talk":
                // Uses the first TalkComponent of the numbered entity. An entity without one makes
                // First throw.
                Entities[int.Parse(words[1]) - 1].Components.OfType<TalkComponent>().First().OnTalk(Player);
                break;
            case "dash":
                // The numbered entity must be a Solid, or the cast throws. The dash direction runs
                // from the player's center to the solid's center. For example, a player centered
                // at (0, 0) and a solid centered at (0, -16) give (0, -1), an upward dash.
                var solid = (Solid)Entities[int.Parse(words[1]) - 1];
                for (int i = 0; i < int.Parse(words[2]); i++)
                    Console.WriteLine($"Dash: {solid.OnDashCollide(Player, (solid.Center - Player.Center).SafeNormalize())}");
                break;
            case "frames":
                // Each Update is one frame of Engine.DeltaTime, so "frames 60" advances TimeActive
                // by one second.
                for (int i = 0; i < int.Parse(words[1]); i++) Level.Update();
                break;
            case "render":
                Level.Render();
                break;
            default:
                throw new FormatException($"Unknown command: {line}");
        }
    }

    public void PrintState() {
        // Flags are sorted so the printed order does not depend on HashSet order.
        Console.WriteLine($"Flags: {string.Join(", ", Level.Session.Flags.OrderBy(flag => flag))}");
        foreach (Entity entity in Level.Entities)
            Console.WriteLine($"{entity.GetType().Name} at {entity.Position.X:0.#}, {entity.Position.Y:0.#}");
    }

    // The level is built as the lines come: each entity joins the scene at once.
    void Add(Entity entity) {
        // Scene.Add only queues the entity. UpdateLists applies the queue now, so Added and Awake
        // run and the next command already finds the entity in Level.Entities.
        Level.Add(entity);
        Level.UpdateLists();
    }

    /// <summary>
    /// The invariant culture makes "1.5" parse the same whatever the machine's locale is.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// Reads two consecutive words starting at index at, as x then y.
    /// </summary>
    static Vector2 Vector(string[] words, int at) => new Vector2(Number(words[at]), Number(words[at + 1]));
}

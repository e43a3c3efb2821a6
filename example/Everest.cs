// Everest's part, as a stand-in: loads a mod folder as Everest does and registers its [CustomEntity] ids.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Celeste;
using Celeste.Mod;
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using YamlDotNet.Serialization;

namespace CheeseHelperExample;

public delegate Entity EntityLoader(EntityData data, Vector2 offset);

public static class Everest {
    // Reads everest.yaml, loads the DLL that it names, creates the module and calls Load(),
    // adds the mod's textures and Sprites.xml to the game's, and returns a loader for each entity id.
    public static Dictionary<string, EntityLoader> LoadMod(string modFolder) {
        var metadata = new DeserializerBuilder().Build().Deserialize<List<Dictionary<string, object>>>(File.ReadAllText(Path.Combine(modFolder, "everest.yaml")))[0];
        string dll = Path.GetFullPath(Path.Combine(modFolder, (string)metadata["DLL"]));
        string name = AssemblyName.GetAssemblyName(dll).Name;
        Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(loaded => loaded.GetName().Name == name) ?? Assembly.LoadFrom(dll);
        Logger.Log(LogLevel.Info, "Everest", $"Loading {metadata["Name"]} {metadata["Version"]} from {dll}");

        Type[] types = assembly.GetTypes();
        Type moduleType = types.First(type => typeof(EverestModule).IsAssignableFrom(type) && !type.IsAbstract);
        ((EverestModule)Activator.CreateInstance(moduleType)).Load();

        string gameplay = Path.Combine(modFolder, "Graphics", "Atlases", "Gameplay");
        foreach (string png in Directory.EnumerateFiles(gameplay, "*.png", SearchOption.AllDirectories))
            GFX.Game.Paths.Add(Path.ChangeExtension(Path.GetRelativePath(gameplay, png), null).Replace('\\', '/'));
        GFX.SpriteBank.Load(Path.Combine(modFolder, "Graphics", "Sprites.xml"));

        var loaders = new Dictionary<string, EntityLoader>();
        foreach (Type type in types)
            foreach (string id in type.GetCustomAttributes<CustomEntityAttribute>().SelectMany(attribute => attribute.IDs)) {
                ConstructorInfo withData = type.GetConstructor(new[] { typeof(EntityData), typeof(Vector2) });
                loaders[id] = withData != null
                    ? (data, offset) => (Entity)withData.Invoke(new object[] { data, offset })
                    : (data, offset) => (Entity)Activator.CreateInstance(type);
                Logger.Log(LogLevel.Info, "Everest", $"Registered entity {id}");
            }
        return loaders;
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Celeste;
using Celeste.Mod.CheeseHelper;
using Celeste.Mod.CheeseHelper.Code;
using CheeseHelperExample;
using Microsoft.Xna.Framework;
using Monocle;
using Xunit;

namespace CheeseHelper.Tests;

// One class, so that the tests run one at a time: the game's Engine.Scene is shared.
public class ModTests {
    static readonly string ModFolder = Path.Combine(AppContext.BaseDirectory, "../../../../../src/CheeseHelper");
    static readonly Dictionary<string, EntityLoader> Loaders;

    // The mod's types resolve to the DLL that everest.yaml names, so it is loaded before any test uses them.
    static ModTests() {
        Loaders = Everest.LoadMod(ModFolder);
    }

    static MapRunner Play(params string[] lines) {
        var runner = new MapRunner(Loaders);
        foreach (string line in lines) runner.Run(line);
        return runner;
    }

    static bool Flag(MapRunner runner, string flag) => runner.Level.Session.GetFlag(flag);

    [Fact]
    public void LoadingTheModFolderCreatesTheModuleAndRegistersItsEntities() {
        CheeseHelperModule.Instance = null;
        var loaders = Everest.LoadMod(ModFolder);
        Assert.NotNull(CheeseHelperModule.Instance);
        Assert.Equal(Path.GetFullPath(Path.Combine(ModFolder, "bin/CheeseHelper.dll")), CheeseHelperModule.Instance.GetType().Assembly.Location);
        Assert.Equal(new[] { "CheeseHelper/GnomeBall", "CheeseHelper/ProjectileReceiver", "CheeseHelper/Shooter", "CheeseHelper/boff", "CheeseHelper/boffhpcontroller" },
            loaders.Keys.OrderBy(id => id, StringComparer.Ordinal));
    }

    [Fact]
    public void TalkingToTheShooterFiresABallThatOnlyTheReceiverFacingItTakes() {
        MapRunner run = Play("player -64 120",
            "entity CheeseHelper/Shooter 0 0 angle=90",
            "entity CheeseHelper/ProjectileReceiver 0 48 rcv_dir=Up flag=hit",
            "entity CheeseHelper/Shooter 100 0 angle=0",
            "entity CheeseHelper/ProjectileReceiver 148 0 rcv_dir=Up flag=missed",
            "talk 1", "talk 3", "frames 60");
        Assert.True(Flag(run, "hit"));
        Assert.False(Flag(run, "missed"));
    }
}

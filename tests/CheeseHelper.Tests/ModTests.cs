/*
 * Loads the mod folder once, then runs each test as a script of text commands on a fresh MapRunner
 * and checks the session flags, entity fields or console text that result. The static constructor
 * fills Loaders, Play turns the shared loaders and a list of command lines into a runner, and Flag
 * reads one session flag from that runner's level. Tests that add entities or send commands after
 * Play reuse the returned runner, so the commands act on the same level in order.
 */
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
    /// <summary>
    /// Climbs five directories from the test output folder to the mod's source folder, so the path
    /// only holds while the tests build to that depth.
    /// </summary>
    static readonly string ModFolder = Path.Combine(AppContext.BaseDirectory, "../../../../../src/CheeseHelper");
    static readonly Dictionary<string, EntityLoader> Loaders;

    // The mod's types resolve to the DLL that everest.yaml names, so it is loaded before any test uses them.
    static ModTests() {
        Loaders = Everest.LoadMod(ModFolder);
    }

    /// <summary>
    /// Runs the lines in the order given; later commands such as frames or talk act on the entities
    /// and player that earlier lines created.
    /// </summary>
    static MapRunner Play(params string[] lines) {
        var runner = new MapRunner(Loaders);
        foreach (string line in lines) runner.Run(line);
        return runner;
    }

    static bool Flag(MapRunner runner, string flag) => runner.Level.Session.GetFlag(flag);

    [Fact]
    public void LoadingTheModFolderCreatesTheModuleAndRegistersItsEntities() {
        // Clearing Instance first means the NotNull check can only pass if this call set it again.
        CheeseHelperModule.Instance = null;
        // LoadMod finds the assembly already loaded by name, so this call reuses it instead of
        // loading the DLL a second time.
        var loaders = Everest.LoadMod(ModFolder);
        Assert.NotNull(CheeseHelperModule.Instance);
        Assert.Equal(Path.GetFullPath(Path.Combine(ModFolder, "bin/CheeseHelper.dll")), CheeseHelperModule.Instance.GetType().Assembly.Location);
        // Ordinal order sorts uppercase before lowercase, so "CheeseHelper/Shooter" ('S', 0x53)
        // comes before "CheeseHelper/boff" ('b', 0x62).
        Assert.Equal(new[] { "CheeseHelper/GnomeBall", "CheeseHelper/ProjectileReceiver", "CheeseHelper/Shooter", "CheeseHelper/boff", "CheeseHelper/boffhpcontroller" },
            loaders.Keys.OrderBy(id => id, StringComparer.Ordinal));
    }

    [Fact]
    public void TalkingToTheShooterFiresABallThatOnlyTheReceiverFacingItTakes() {
        // Both pairs use a receiver set to Up; in the second pair the receiver lies along angle 0
        // from its shooter, so its flag "missed" has to stay unset.
        MapRunner run = Play("player -64 120",
            "entity CheeseHelper/Shooter 0 0 angle=90",
            "entity CheeseHelper/ProjectileReceiver 0 48 rcv_dir=Up flag=hit",
            "entity CheeseHelper/Shooter 100 0 angle=0",
            "entity CheeseHelper/ProjectileReceiver 148 0 rcv_dir=Up flag=missed",
            "talk 1", "talk 3", "frames 60");
        Assert.True(Flag(run, "hit"));
        Assert.False(Flag(run, "missed"));
        // With confirm not held, the shooter's routine waits for the next frame.
        var routine = ((Shooter)run.Entities[0]).Shootyshoot();
        // MoveNext runs on a worker thread, so a routine that never yields fails the test after
        // one second instead of hanging the run.
        Assert.True(System.Threading.Tasks.Task.Run(routine.MoveNext).Wait(1000));
    }

    [Fact]
    public void AReceiverWithoutAFlagPassesTheBallOnFromBothEnds() {
        MapRunner run = Play("player -64 200",
            "entity CheeseHelper/Shooter 0 0 angle=90",
            "entity CheeseHelper/ProjectileReceiver 0 48 rcv_dir=Up flag= angle=0 angleD=180 useTwoEnds=true",
            "entity CheeseHelper/ProjectileReceiver 64 48 rcv_dir=Left flag=east",
            "entity CheeseHelper/ProjectileReceiver -64 48 rcv_dir=Right flag=west",
            "talk 1", "frames 120");
        Assert.True(Flag(run, "east"));
        Assert.True(Flag(run, "west"));
    }

    [Fact]
    public void ADashTurnsAReceiverAwayFromItsOldDirection() {
        MapRunner run = Play("player -64 200",
            "entity CheeseHelper/Shooter 0 96 angle=270",
            "entity CheeseHelper/ProjectileReceiver 0 48 rcv_dir=Down flag= angle=0 angleD=270 useTwoEnds=true",
            "entity CheeseHelper/ProjectileReceiver 64 48 rcv_dir=Left flag=east",
            "dash 2 1");
        var receiver = (ProjectileReceiver)run.Entities[1];
        // Compares all three fields at once: after the dash they must read 0, 90 and 0.
        Assert.Equal((0f, 90f, 0f), (receiver.rcv_angle, receiver.angle, receiver.angleD));
        run.Run("talk 1");
        run.Run("frames 120");
        Assert.False(Flag(run, "east"));
    }

    [Fact]
    public void AHostileBallHurtsThePlayerAndAShootersBallEndsOnASolid() {
        MapRunner run = Play("player 16 -10", "entity CheeseHelper/boff 0 0");
        var boff = (Boff)run.Entities[0];
        run.Level.Add(Engine.Pooler.Create<GnomeBall>().Init(boff, Vector2.Zero, 0f, "0", 1));
        run.Run("frames 1");
        Assert.True(Flag(run, "ouchie") && Flag(run, "setRegen"));

        // Clearing the flags lets the second check see only what the second ball sets, and golden
        // makes that hit set crit as well.
        run.Level.Session.Flags.Clear();
        run.Run("golden");
        run.Level.Add(Engine.Pooler.Create<GnomeBall>().Init(boff, Vector2.Zero, 0f, "0", 1));
        run.Run("frames 1");
        Assert.True(Flag(run, "ouchie") && Flag(run, "setRegen") && Flag(run, "crit"));

        // A separate runner gives a new level, so the boff and balls above play no part in this
        // check.
        MapRunner shot = Play("player -64 200", "solid 32 -8 16 16", "entity CheeseHelper/Shooter 0 0 angle=0", "talk 1", "frames 60");
        Assert.DoesNotContain(shot.Level.Entities, entity => entity is GnomeBall);
    }

    [Fact]
    public void BoffLosesHealthToDashesUntilInvincibleAndLeavesAtZero() {
        MapRunner run = Play("player -64 64", "entity CheeseHelper/boff 0 0", "flag cutscene");
        var boff = (Boff)run.Entities[0];
        Assert.Equal(DashCollisionResults.NormalCollision, boff.OnDashCollide(run.Player, Vector2.UnitX));
        // One dash collision takes health from 120 to 119.
        Assert.Equal(119, boff.health);

        // Thirty-nine more dashes take health from 119 to 80, which sets gn1break; from then on a
        // dash rebounds and leaves health at 80.
        run.Run("dash 1 39");
        run.Run("frames 120");
        Assert.True(Flag(run, "gn1break"));
        Assert.Equal(DashCollisionResults.Rebound, boff.OnDashCollide(run.Player, Vector2.UnitX));
        Assert.Equal(80, boff.health);

        run.Run("flag gn1");
        run.Run("frames 1");
        // With gn1 set, 80 dashes bring health from 80 to 0, which sets win and takes boff out of
        // the level.
        run.Run("dash 1 80");
        run.Run("frames 30");
        Assert.True(Flag(run, "win"));
        Assert.DoesNotContain(boff, run.Level.Entities);
    }

    [Fact]
    public void BoffDropsOntoASolidAndLandsWithItsIntro() {
        MapRunner run = Play("player -64 64", "solid -32 64 64 16", "entity CheeseHelper/boff 0 0", "flag drop", "frames 60");
        var boff = (Boff)run.Entities[0];
        Assert.Equal(new Vector2(0, 32), boff.Position);
        Assert.Equal("introMain", boff.sprite.CurrentAnimationID);
    }

    [Fact]
    public void BoffsScreenSetsTheBeamWhileThePlayersDashesDifferFromIt() {
        MapRunner run = Play("player -64 64", "entity CheeseHelper/boff 0 0", "flag cutscene", "frames 300");
        var boff = (Boff)run.Entities[0];
        Assert.Equal(2, boff.attackType);
        // The letter after "screen" gives the index, so an animation id of "screenC" gives 2.
        int screen = "ABCD".IndexOf(boff.sprite.CurrentAnimationID["screen".Length]);
        for (int dashes = 0; dashes < 4; dashes++) {
            run.Run($"dashes {dashes}");
            run.Run("frames 1");
            // Beam is set exactly when the player's dash count differs from that index.
            Assert.Equal(dashes != screen, Flag(run, "beam"));
        }
    }

    [Fact]
    public void TheHudTakesHitsFromThePlayersHealthAndKillsAtZero() {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        // Render output goes to Console.Out, so it is captured here; finally restores the console
        // even when an assert fails.
        Console.SetOut(output);
        try {
            MapRunner run = Play("player -64 64", "entity CheeseHelper/boffhpcontroller 0 0", "flag cutscene", "flag setRegen", "frames 1", "render");
            Assert.Contains("Text: Madeline: 89 / 100", output.ToString());
            // After 480 frames in all, health has risen by one point, from 89 to 90.
            run.Run("frames 479");
            run.Run("render");
            Assert.Contains("Text: Madeline: 90 / 100", output.ToString());

            run.Run("flag blackbars");
            output.GetStringBuilder().Clear();
            run.Run("render");
            // With blackbars set, rendering writes no text at all.
            Assert.DoesNotContain("Text:", output.ToString());

            run.Run("flag setRegen");
            run.Run("flag crit");
            run.Run("frames 1");
            // Each setRegen and crit pair costs one point: the first leaves 2hp set and moves the
            // player, the second sets 1hp and the third takes the player out of the level.
            Assert.True(Flag(run, "2hp") && !Flag(run, "1hp"));
            Assert.NotEqual(Vector2.Zero, run.Player.Speed);
            run.Run("flag setRegen");
            run.Run("flag crit");
            run.Run("frames 1");
            Assert.True(Flag(run, "1hp"));
            run.Run("flag setRegen");
            run.Run("flag crit");
            run.Run("frames 2");
            Assert.DoesNotContain(run.Player, run.Level.Entities);
        } finally {
            Console.SetOut(console);
        }
    }
}

using System;
using System.Linq;
using Celeste;
using Celeste.Mod;
using Celeste.Mod.TheEnigma;
using Xunit;

// The hooks are static events: tests that load the module must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TheEnigma.Tests;

/// <summary>Loads the module as the loader does before each test, and unloads it after.</summary>
public abstract class ModuleTest : IDisposable
{
    protected readonly TheEnigmaModule Module = new();

    protected ModuleTest() => Everest.Register(Module);

    public void Dispose() => Module.Unload();

    /// <summary>A level of that area and room, loaded by the game with the player in it.</summary>
    protected static Level LoadLevel(int areaId, string room, string sid = "")
    {
        var level = new Level();
        level.Session.Area = new AreaKey { ID = areaId, SID = sid };
        level.Session.Level = room;
        level.LoadLevel(Player.IntroTypes.Respawn);
        return level;
    }

    protected static MiniTextbox[] Boxes(Level level) => level.Entities.OfType<MiniTextbox>().ToArray();
}

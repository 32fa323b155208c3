// Starts the game through the example's host, with the site's saved data in a folder of its own.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class World
{
    public static string SaveFile;
    public static StringWriter Out;

    public static void Boot(bool editor = false, string track = null, bool keepSave = false)
    {
        string dir = Path.Combine(Path.GetTempPath(), "lightcycle-tests");
        Directory.CreateDirectory(dir);
        SaveFile = Path.Combine(dir, "save.json");
        if (!keepSave) File.Delete(SaveFile);
        string config = Path.Combine(dir, "api.cfg");
        File.WriteAllText(config, "storage=save.json\nusername=tester\nuserId=42\n");
        Out = new StringWriter();
        Console.SetOut(Out);
        Example.Boot(editor, track, config);
    }

    // Boots as the player, waits for the title, then loads the track as the mode screen does.
    public static TrackWorld Race(string track, TrackWorld.State until = TrackWorld.State.Racing)
    {
        Boot();
        Until(() => Shows("Btn_Play"));
        Game.Inst.LoadTrack(track);
        Until(() => TrackWorld.Inst && TrackWorld.Inst.state == until, 2400);
        return TrackWorld.Inst;
    }

    public static GameObject Player { get { return GameObject.Find("PlayerCycle"); } }

    public static void Frames(int n) { Example.Step(n); }

    // Steps until the condition holds; fails after the given number of frames.
    public static void Until(Func<bool> condition, int frames = 1200)
    {
        for (int i = 0; i < frames && !condition(); ++i) Example.Step();
        Assert.True(condition(), "condition not reached in " + frames + " frames");
    }

    public static string Dump() { return string.Join(" | ", Host.Screen.Select(d => d.texture ?? d.text)); }

    public static bool Shows(string id) { return Host.Screen.Any(d => d.texture == id || d.text == id); }

    public static void Click(string id)
    {
        Until(() => Shows(id));
        Frames(40);
        Assert.True(Host.Click(id));
        Frames(2);
    }
}

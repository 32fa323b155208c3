/*
 * Checks the game's rules directly on its own types, without riding. VoxelAABB tests chain boxes
 * exit to entry and test overlap, and BitMask32 tests pack bits and fields side by side. Unlock
 * tests boot the game and check pair order, single unlocking and save restore. Survival's choice
 * of the next mod is reached through reflection into TrackWorld's private members. AnimationFX,
 * TimeMgr and the resource manager are checked for clamping, wrapping, lock nesting and retain
 * counts; some objects are built on a reset Host without a boot.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The rules the jobs rest on, through the game's own code.
public class RuleTests
{
    /// <summary>
    /// Arguments are the box's size in voxels along x, y and z.
    /// </summary>
    static VoxelAABB Box(int x, int y, int z) { return new VoxelAABB(x, y, z); }

    static void SameFrame(VoxelAABB.Matrix expected, VoxelAABB.Matrix actual)
    {
        // Each frame is compared by where it carries the zero vector plus its ux and uz members.
        VoxelAABB.Vector e = VoxelAABB.Vector.Zero * expected, a = VoxelAABB.Vector.Zero * actual;
        Assert.Equal((e.x, e.y, e.z, expected.ux, expected.uz), (a.x, a.y, a.z, actual.ux, actual.uz));
    }

    // The next box enters where and as the previous one exits, rotated to follow it, and touches it without overlap.
    [Theory]
    [InlineData(VoxelAABB.Side.North, 1, 3, 2, 7, 0)]
    [InlineData(VoxelAABB.Side.South, 0, -4, 1, 0, 180)]
    [InlineData(VoxelAABB.Side.East, 2, 0, 6, 1, 270)]
    [InlineData(VoxelAABB.Side.West, -4, 1, 0, 2, 90)]
    public void AttachToChainsEachExitSide(VoxelAABB.Side exit, int minX, int minZ, int maxX, int maxZ, int degrees)
    {
        // Box a is 2 by 2 by 3, entered from the south and left through the side under test at
        // offset 1, 1.
        var a = Box(2, 2, 3);
        a.SetEnterLocation(VoxelAABB.Side.South, 0, 0);
        a.SetExitLocation(exit, 1, 1);
        var b = Box(1, 1, 4);
        b.SetEnterLocation(VoxelAABB.Side.South, 0, 0);
        b.SetExitLocation(VoxelAABB.Side.East, 4, 0);
        // AttachTo places and turns b so that b's entry frame equals a's exit frame, as checked
        // below. For a north exit, b is 1 wide and 4 deep and starts at a's depth of 3. It spans x
        // 1 to 2, y 1 to 2 and z 3 to 7, at 0 degrees.
        b.AttachTo(a);
        Assert.Equal((minX, 1, minZ), (b.WorldMin.x, b.WorldMin.y, b.WorldMin.z));
        Assert.Equal((maxX, 2, maxZ), (b.WorldMax.x, b.WorldMax.y, b.WorldMax.z));
        Assert.Equal(degrees, b.localToWorld.Degrees);
        SameFrame(a.exitToLocal * a.localToWorld, b.enterToLocal * b.localToWorld);

        // Box c has no exit of its own; it follows b's east exit to show that chaining works a
        // second time.
        var c = Box(1, 1, 2);
        c.SetEnterLocation(VoxelAABB.Side.South, 0, 0);
        c.AttachTo(b);
        SameFrame(b.exitToLocal * b.localToWorld, c.enterToLocal * c.localToWorld);
        // Boxes that only touch must still count as disjoint, in both directions.
        Assert.True(a.IsDisjoint(b) && b.IsDisjoint(a) && c.IsDisjoint(b) && c.IsDisjoint(a));
    }

    [Fact]
    public void BoxesTouchingOnAnySideAreDisjointOverlappingOnesAreNot()
    {
        var a = Box(2, 2, 2);
        // An offset of 2 equals the box size, so faces touch and the boxes stay disjoint; offsets
        // of 1, 1, 1 or 0, 0, -1 overlap.
        foreach (var (x, y, z, disjoint) in new[] { (2, 0, 0, true), (-2, 0, 0, true), (0, 2, 0, true), (0, -2, 0, true),
            (0, 0, 2, true), (0, 0, -2, true), (1, 1, 1, false), (0, 0, -1, false) })
        {
            var b = Box(2, 2, 2);
            // A matrix with translation x, y, z and a rotation of 0.
            b.localToWorld = new VoxelAABB.Matrix(x, y, z, 0);
            Assert.Equal(disjoint, a.IsDisjoint(b));
            Assert.Equal(disjoint, b.IsDisjoint(a));
        }
    }

    [Fact]
    public void BitMaskBitsAndFieldsStayApart()
    {
        var m = BitMask32.Empty;
        // Bit 9 is set and cleared again, so only bit 0 should remain.
        m.SetBit(0, true); m.SetBit(9, true); m.SetBit(9, false);
        Assert.True(m.GetBit(0));
        Assert.False(m.GetBit(9));
        m.Pack(2, 8, 100);
        // Field 10 to 12 holds three bits: 13 is 1101 in binary, and its low three bits, 101, read
        // back as 5.
        m.Pack(10, 12, 13);    // wider than the field: cut to 3 bits
        // 100 is 1100100 in binary, seven bits, so its top bit lands at 25 + 6 = 31.
        m.Pack(25, 31, 100);   // sets bit 31
        Assert.Equal(100, m.Unpack(2, 8));
        m.Pack(2, 8, 7);       // a new value takes the old one's place
        Assert.Equal(7, m.Unpack(2, 8));
        Assert.Equal(5, m.Unpack(10, 12));
        Assert.Equal(100, m.Unpack(25, 31));
        Assert.True(m.GetBit(0));
        // These are the bits just outside each field, which no Pack may touch.
        Assert.False(m.GetBit(1) || m.GetBit(9) || m.GetBit(13) || m.GetBit(24));
    }

    static string[] UnlockedPairs()
    {
        // Each pair reads as simulation id, a plus sign, then survival id, which is empty when
        // there is none, as in "ArenaEasy+".
        return UnlockMgr.Inst.FindAllUnlockedTrackPairs
            .Select(p => p.simulationTrack.id + "+" + (p.survivalTrack == null ? "" : p.survivalTrack.id)).ToArray();
    }

    [Fact]
    public void UnlockedTrackPairsComeInOrderAndUnlockOnlyOnce()
    {
        World.Boot();
        World.Frames(5);
        Assert.Equal(new[] { "UrbanEasy+UrbanSurvivalEasy", "ArenaEasy+" }, UnlockedPairs());
        // UnlockTrack returns true only the first time a locked track is unlocked.
        Assert.False(UnlockMgr.Inst.UnlockTrack("UrbanEasy", false));
        Assert.True(UnlockMgr.Inst.UnlockTrack("UrbanHard", false));
        Assert.False(UnlockMgr.Inst.UnlockTrack("UrbanHard", false));
        Assert.Equal(new[] { "UrbanEasy+UrbanSurvivalEasy", "ArenaEasy+", "UrbanHard+" }, UnlockedPairs());
    }

    [Fact]
    public void ASavedUnlockIsRestoredInAFreshGame()
    {
        World.Boot();
        World.Frames(5);
        UnlockMgr.Inst.UnlockTrack("UrbanHard", false);
        // World.Boot deletes the save file unless told to keep it, so the second boot starts
        // locked and only FromJson brings UrbanHard back.
        string saved = Game.Inst.ToJson;
        World.Boot();
        World.Frames(5);
        Assert.False(Game.Inst.FindTrack("UrbanHard").isUnlocked);
        Game.Inst.FromJson(saved);
        Assert.True(Game.Inst.FindTrack("UrbanHard").isUnlocked);
        Assert.True(Game.Inst.FindTrack("UrbanEasy").isUnlocked);
    }

    static Game.Mod Mod(string id, int x, int z, VoxelAABB.Side exit, int exitPos, int enterHeight = 0)
    {
        // Every mod enters from the south; enterHeight defaults to 0, the height the rule needs at
        // the tail's exit.
        return new Game.Mod { id = id, data = new TrackMod.Data { id = id, voxelSizeX = x, voxelSizeZ = z,
            enterSide = VoxelAABB.Side.South, exitSide = exit, exitPosition = exitPos, enterHeight = enterHeight } };
    }

    // Survival takes only a mod that enters at the tail's exit height, overlaps no loaded mod and leads on.
    [Fact]
    public void SurvivalPicksOnlyAModThatFits()
    {
        World.Boot(true, "UrbanSurvivalEasy");
        World.Until(() => TrackWorld.Inst && TrackWorld.Inst.state >= TrackWorld.State.CountingDown);
        var tw = TrackWorld.Inst;
        // mModSet holds the candidate mods, FindNext picks one after the given bounds, and
        // mActiveMods lists the loaded mods.
        const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic;
        var modSet = typeof(TrackWorld).GetField("mModSet", any);
        var findNext = typeof(TrackWorld).GetMethod("FindNext", any, new[] { typeof(Game.Mod), typeof(VoxelAABB) });
        var active = (List<TrackMod>)typeof(TrackWorld).GetField("mActiveMods", any).GetValue(tw);
        // The real candidate set is kept and put back in finally, so the running world is left as
        // found even when an assertion fails.
        object saved = modSet.GetValue(tw);
        // Replaces the candidates with the given mods, then calls FindNext with a null mod and the
        // given bounds.
        Game.Mod Next(VoxelAABB after, params Game.Mod[] mods)
        {
            modSet.SetValue(tw, mods);
            return (Game.Mod)findNext.Invoke(tw, new object[] { null, after });
        }
        try
        {
            var straight = Mod("Straight", 1, 8, VoxelAABB.Side.North, 0);
            var raised = Mod("Raised", 1, 8, VoxelAABB.Side.North, 0, 1);
            var uTurn = Mod("UTurn", 3, 1, VoxelAABB.Side.South, 1);   // whatever follows runs back into the track
            Assert.True(active.Count >= 2);
            // Raised enters at height 1 and the U-turn leads back into the track, so each alone
            // gives null.
            Assert.Null(Next(null, raised));
            Assert.Null(Next(null, uTurn));
            for (int i = 0; i < 20; ++i)
                Assert.Same(straight, Next(null, raised, uTurn, straight));
            // After the second-to-last loaded mod, a straight would overlap the last one, so
            // nothing fits.
            Assert.Null(Next(active[active.Count - 2].Bounds, straight));
        }
        finally { modSet.SetValue(tw, saved); }
    }

    static AnimationFX Animation(bool loop)
    {
        // Host is reset first, and the data is made under Host.Assets before the component is
        // built, with key frames at 0 and 2, so the animation lasts 2 seconds.
        Host.Reset();
        AnimationData data = null;
        Host.Assets(() => {
            data = ScriptableObject.CreateInstance<AnimationData>();
            data.layers.Add(new AnimationData.Layer { id = "L", text = new AnimationData.TextFormating(),
                keyFrames = new List<AnimationData.KeyFrame> { new AnimationData.KeyFrame { time = 0 }, new AnimationData.KeyFrame { time = 2 } } });
        });
        AnimationFX fx = null;
        Host.Build(() => { fx = new GameObject("Fx").AddComponent<AnimationFX>(); fx.data = data; fx.loop = loop; });
        return fx;
    }

    [Fact]
    public void WithoutLoopTimeStopsAtTheEnds()
    {
        var fx = Animation(false);
        // Without looping, -1 clamps to the start and 5 clamps to 2; SetTimeRatio(0.25) then gives
        // 0.25 × 2 = 0.5.
        fx.time = -1;
        Assert.True(fx.AtStart);
        fx.time = 5;
        Assert.True(fx.AtEnd);
        Assert.Equal(2, fx.time);
        Assert.Equal(1, fx.TimeRatio);
        fx.SetTimeRatio(0.25f);
        Assert.Equal(0.5f, fx.time);
        Assert.False(fx.AtStart || fx.AtEnd);
    }

    [Fact]
    public void WithLoopTimeWrapsBothWays()
    {
        var fx = Animation(true);
        // Looping wraps 5 to 1, half of the 2-second length, so the ratio is 0.5.
        fx.time = 5;
        Assert.False(fx.AtEnd);
        Assert.Equal(0.5f, fx.TimeRatio);
        fx.time = 0.1f;
        fx.speed = -1;
        Host.Step(12);
        Assert.InRange(fx.time, 1.8f, 2f);   // 0.1 s back from 0.1 s: wrapped from the end
    }

    [Fact]
    public void ScoresArePaddedToSevenDigits()
    {
        Assert.Equal("0000000", HudUI.MakeIntoScore(0));
        // Negative scores show as zero, and scores longer than seven digits are kept whole.
        Assert.Equal("0000000", HudUI.MakeIntoScore(-42));
        Assert.Equal("0000042", HudUI.MakeIntoScore(42));
        Assert.Equal("1000000", HudUI.MakeIntoScore(1000000));
        Assert.Equal("12345678", HudUI.MakeIntoScore(12345678));
    }

    [Fact]
    public void TimeLocksNestAndTheScaleIsOneOnceTheManagerGoes()
    {
        Host.Reset();
        TimeMgr tm = null;
        Host.Build(() => tm = new GameObject("Time").AddComponent<TimeMgr>());
        // While nothing holds a lock, the unlocked scale applies at once.
        tm.SetUnlockedTimeScale(0.5f);
        Assert.Equal(0.5f, Time.timeScale);
        // Two locks need two unlocks. Scale 0 set during the locks survives the first Unlock, and
        // the 0.8 stored meanwhile applies only at the second.
        tm.Lock(); tm.Lock();
        Time.timeScale = 0;
        tm.SetUnlockedTimeScale(0.8f);
        tm.Unlock();
        Assert.Equal(0, Time.timeScale);
        tm.Unlock();
        Assert.Equal(0.8f, Time.timeScale);
        Object.Destroy(tm.gameObject);
        Host.Step();
        // One step after the manager is destroyed, the scale is back to 1.
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ResourcesLoadWhileRetainedAndGoWithTheLastRelease()
    {
        World.Boot();
        World.Frames(5);
        // Find does not load; Load returns the same object with a pending load that completes
        // after one frame.
        var r = ResourceMgr.Inst.Find<LevelResource>("UrbanHard");
        Assert.False(r.IsLoaded);
        Assert.Same(r, ResourceMgr.Inst.Load("UrbanHard"));
        Assert.NotNull(r.PendingLoad);
        World.Frames(1);
        Assert.True(r.IsLoaded);
        Assert.Null(r.PendingLoad);
        // The load counts as one hold, so a balanced Retain and Release keep it loaded and the
        // next Release unloads it.
        r.Retain();
        r.Release();
        Assert.True(r.IsLoaded);
        r.Release();
        Assert.False(r.IsLoaded);

        // A ResourceContainer holds what is registered with it; destroying its object unloads the
        // resource after one frame.
        var holder = new GameObject("Holder").AddComponent<ResourceContainer>();
        holder.Register(ResourceMgr.Inst.Load("UrbanHard"));
        World.Frames(1);
        Assert.True(r.IsLoaded);
        Object.Destroy(holder.gameObject);
        World.Frames(1);
        Assert.False(r.IsLoaded);
    }
}

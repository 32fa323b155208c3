/*
 * Boots the editor flow straight into the UrbanEasy race, records the starting placement of named
 * children of Scenery, then holds full throttle for 45 frames and asserts that each effect has
 * changed its object. The moved, turned, pulsed, scrolled and snapped objects, the LookAt aim and
 * the cycle's fixed velocity are checked against those records. The test then waits for the Smoke
 * object to go away and for mod 1, where the street lights must be off. Finally it drains energy
 * and checks that a shard of the cloned MaleDeres object moves over five frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectTests
{
    [Fact]
    public void SceneEffectsMoveSpinPulseFollowAndExpire()
    {
        World.Boot(editor: true, track: "UrbanEasy");
        World.Until(() => TrackWorld.Inst && TrackWorld.Inst.state == TrackWorld.State.Racing, 2400);
        var scenery = GameObject.Find("Scenery").transform;
        string[] moving = { "Pivot", "Lerp", "Path" }, turning = { "Spin", "Rotate" };
        var positions = moving.Select(n => scenery.Find(n).position).ToArray();
        var rotations = turning.Select(n => scenery.Find(n).rotation).ToArray();
        var pulse = scenery.Find("Pulse").localScale;
        var scroll = scenery.Find("Scroll").GetComponent<ScrollingTextureFX>();
        var floor = scenery.Find("Floor").position;
        var lights = TrackWorld.Inst.CurrentMod.transform.Find("StreetLights").gameObject;
        Host.SetAxis("Vertical", 1);
        World.Frames(45);
        for (int i = 0; i < moving.Length; ++i) Assert.NotEqual(positions[i], scenery.Find(moving[i]).position);
        for (int i = 0; i < turning.Length; ++i) Assert.NotEqual(rotations[i], scenery.Find(turning[i]).rotation);
        Assert.NotEqual(pulse, scenery.Find("Pulse").localScale);
        Assert.NotEqual(new Vector2(), scroll.material.GetTextureOffset("_MainTex"));
        Assert.NotEqual(floor, scenery.Find("Floor").position);
        // The precision argument rounds to three decimals, so x must be a whole multiple of 5: for
        // example 15 or 20 pass, but 17.5 leaves 2.5 and fails.
        Assert.Equal(0, scenery.Find("Floor").position.x % 5, 3);
        var look = scenery.Find("LookAt");
        // The dot product of two unit vectors is the cosine of the angle between them, so above
        // 0.99 means LookAt points within about 8 degrees of A.
        Assert.True(Vector3.Dot(look.forward, (scenery.Find("A").position - look.position).normalized) > 0.99f);
        Assert.Equal(new Vector3(0, 0, 10), GameObject.Find("LightCycle").rigidbody.velocity);
        // Find returns null once Smoke is destroyed, and Unity's Object-to-bool conversion turns
        // that into true, which ends the wait.
        World.Until(() => !scenery.Find("Smoke"));

        World.Until(() => TrackWorld.Inst.CurrentMod.Index == 1);
        Assert.False(lights.activeSelf);

        CycleStatus.Inst.DrainEnergy(1);
        World.Frames(1);
        // The "(Clone)" suffix is the one Instantiate adds to a copy's name, so this finds the
        // object spawned after the drain.
        var shard = GameObject.Find("MaleDeres(Clone)").transform.Find("Shard");
        var at = shard.position;
        World.Frames(5);
        Assert.NotEqual(at, shard.position);
    }
}

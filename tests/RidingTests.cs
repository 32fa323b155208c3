/*
 * Plays races through the World helper and checks what the rider sees and feels. One race
 * accelerates, checks sound, camera follow, track sampling and the ribbon trail, then reverses the
 * camera, steers, jumps and brakes in that order. A second race turns the cycle across the track
 * and checks the flow field. A third places a ribbon on the cycle and checks the energy drain.
 * Each test boots a fresh game, so nothing is carried between them but the static lookups below.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RidingTests
{
    /// <summary>
    /// Looked up again on every access, so it always reads the PlayerCycle that exists now rather
    /// than one from an earlier boot.
    /// </summary>
    static CycleActuator Actuator { get { return World.Player.GetComponent<CycleActuator>(); } }

    static bool WayIsClear(Vehicle.Sampler player)
    {
        // True only at full time scale with every guard's pole position behind the player's; with
        // no guards at all, All returns true.
        return Time.timeScale == 1 && BlackGuardMgr.Inst.guards.All(g => g.Cycle.sampler.polePosition < player.polePosition);
    }

    [Fact]
    public void CycleRidesSteersJumpsBrakesAndTrailsItsRibbon()
    {
        World.Race("UrbanSurvivalEasy");
        var player = World.Player.transform;
        Host.SetAxis("Vertical", 1);
        World.Frames(60);
        // Kept so the braking step at the end can require a drop of more than 10 below this speed.
        float fast = Actuator.output.speed;
        Assert.True(fast > 70);
        Assert.True(player.GetComponent<CycleSFX>().accelerateSound.isPlaying || player.GetComponent<CycleSFX>().topSpeedSound.isPlaying);
        // Sampling waits until the camera has come within 20 units of the cycle.
        World.Until(() => (Camera.main.transform.position - player.position).magnitude < 20);
        var sampler = player.GetComponent<Vehicle>().sampler;
        Assert.True(sampler.hasSample && sampler.polePosition > TrackWorld.Inst.CurrentMod.Index);
        // Checked to two decimal places; steering right later has to push this above 0.6.
        Assert.Equal(0.5f, sampler.smoothedParam.v, 2);
        var wheel = player.Find("PoseRoot/MalePose(Clone)/" + CycleFX.FrontWheelName);
        // Read before the reverse-camera wait so the wheel can be shown to have turned over those
        // frames.
        Quaternion spin = wheel.localRotation;
        // At least one Ribbon-tagged collider must lie more than 5 units behind the cycle, so the
        // trail is being laid.
        Assert.Contains(GameObject.FindObjectsOfType(typeof(BoxCollider)).Cast<BoxCollider>(),
            b => b.CompareTag("Ribbon") && b.transform.position.z < player.position.z - 5);

        Host.SetButton("KeyboardX", true);
        // KeyboardX is held until the camera sits exactly at the reverse location, then released.
        World.Until(() => player.Find("CameraReverseLocation").position == Camera.main.transform.position);
        Host.SetButton("KeyboardX", false);
        Assert.NotEqual(spin, wheel.localRotation);

        // A guard ahead lays its ribbon across the way, and a ribbon pushes the cycle sideways, out of
        // a turn or off the track in a jump: steer and jump only while no guard is ahead. Steering
        // right takes the cycle off the line of the boost tiles, which would keep it boosting.
        World.Until(() => WayIsClear(sampler), 2400);
        Host.SetAxis("Horizontal", 1);
        // Gives 120 frames for the track parameter to pass 0.6 and for the velocity to come within
        // 1 degree of the facing.
        World.Until(() => sampler.smoothedParam.v > 0.6f && Vector3.Angle(player.rigidbody.velocity, player.forward) < 1, 120);
        // A yaw between 2 and 90 degrees means the cycle turned right without spinning round.
        Assert.True(player.rotation.eulerAngles.y > 2 && player.rotation.eulerAngles.y < 90);
        Host.SetAxis("Horizontal", -1);
        World.Until(() => player.forward.x <= 0);
        Host.SetAxis("Horizontal", 0);

        World.Until(() => !Actuator.output.isBoosting && WayIsClear(sampler), 2400);
        Host.SetButton("KeyboardSpace", true);
        // A height above 1 counts as leaving the ground; the button is then released and landing
        // may take up to 600 frames.
        World.Until(() => player.position.y > 1, 120);
        Host.SetButton("KeyboardSpace", false);
        World.Until(() => Actuator.output.isGrounded, 600);

        Host.SetButton("LeftCtrl", true);
        World.Frames(60);
        Assert.True(Actuator.output.isBreaking && Actuator.output.speed < fast - 10);
    }

    [Fact]
    public void FlowFieldTurnsACycleThatFacesAcrossTheTrackBack()
    {
        World.Race("UrbanEasy");
        var body = World.Player.GetComponent<Rigidbody>();
        // A yaw of 100 degrees points the cycle slightly backwards across the track: its forward z
        // is cos 100°, about -0.17. After 20 frames the dot with world forward must exceed 0.1, so
        // the cycle has been turned to face down the track.
        body.MoveRotation(Quaternion.Euler(0, 100, 0));
        World.Frames(20);
        Assert.True(Vector3.Dot(body.transform.forward, Vector3.forward) > 0.1f);
        Assert.True(World.Player.GetComponent<Vehicle>().sampler.hasSample);
    }

    [Fact]
    public void CrossingARibbonDrainsEnergyAndShowsTheDamageColour()
    {
        World.Race("UrbanEasy");
        var player = World.Player.transform;
        // A 10 by 3 by 10 trigger tagged Ribbon is centred on the cycle, so the cycle starts
        // inside it; four frames later energy must be below 1 and the HUD energy bar tinted with
        // the damage colour.
        var ribbon = new GameObject("OtherRibbon") { tag = "Ribbon" };
        ribbon.AddComponent<BoxCollider>().isTrigger = true;
        ribbon.GetComponent<BoxCollider>().size = new Vector3(10, 3, 10);
        ribbon.transform.position = player.position;
        World.Frames(4);
        Assert.True(World.Player.GetComponent<RibbonSensor>().IsColliding);
        Assert.True(CycleStatus.Inst.energy < 1);
        var hud = (HudUI)Object.FindObjectOfType(typeof(HudUI));
        Assert.Equal(hud.damageEnergyColor, hud.GetComponent<AnimationFX>()["HUD_EnergyBar"].tintMod);
    }
}

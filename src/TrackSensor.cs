/*
 * On entering a trigger tagged TrackMod, keeps that object's TrackMod and FlowField for later use.
 */
using UnityEngine;

public class TrackSensor : FlowFieldSensor
{
    public TrackMod mod;

    void OnTriggerEnter(Collider c)
    {
        if (c.CompareTag("TrackMod"))
        {
            mod = c.GetComponent<TrackMod>();
            field = c.GetComponent<FlowField>();
        }
    }
}

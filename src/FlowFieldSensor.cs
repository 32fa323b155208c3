/*
 * Samples a FlowField at this object's position.
 */
using UnityEngine;

public class FlowFieldSensor : MonoBehaviour
{
    public FlowField field;

    /// <summary>
    /// With no field assigned this returns false with a zero direction and default UV, as Sample
    /// does on a miss.
    /// </summary>
    public bool SampleFlowField(out Vector3 direction, out UV param)
    {
        if (field == null)
        {
            direction = Vector3.zero;
            param = new UV();
            return false;
        }
        return field.Sample(transform.position, out direction, out param);
    }

    /// <summary>
    /// On a miss the ref argument is left holding its previous value.
    /// </summary>
    public bool SampleFlowField(ref Vector3 direction)
    {
        Vector3 sampled;
        UV param;
        if (!SampleFlowField(out sampled, out param)) return false;
        direction = sampled;
        return true;
    }
}

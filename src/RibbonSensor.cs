/*
 * Tracks which trigger boxes tagged "Ribbon" this rigidbody overlaps. Entering the first one
 * records which side of it the body is on and sends OnRibbonEnter. When the current box is left,
 * another box from the remaining set replaces it. OnRibbonExit is sent only when no remaining box
 * is found.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class RibbonSensor : MonoBehaviour
{
    public enum Location
    {
        ToTheLeft,
        ToTheRight
    }

    private Rigidbody mBody;
    private Location mRelativeLocation;
    private Set<Transform> mColliders;
    private Transform mCurrentCollider;
    private Vector3 mForwardXZ;

    public Location RelativeLocation { get { return mRelativeLocation; } }
    public bool IsColliding { get { return mCurrentCollider != null; } }
    public Transform RibbonTransform { get { return mCurrentCollider; } }
    public Vector3 DirectionXZ { get { return mForwardXZ; } }

    void Start()
    {
        mBody = rigidbody;
        mColliders = new Set<Transform>();
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.CompareTag("Ribbon"))
        {
            SetCurrentCollider(c.transform);
            mColliders.Add(mCurrentCollider);
            // A count of 1 after the add means no other box was already overlapped.
            if (mColliders.Count == 1)
            {
                // Velocity against the box's forward counts as right of it; velocity along or
                // square to it counts as left.
                mRelativeLocation = Vector3.Dot(mCurrentCollider.forward, mBody.velocity) < 0 ? Location.ToTheRight : Location.ToTheLeft;
                SendMessage("OnRibbonEnter", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (c.CompareTag("Ribbon"))
        {
            Transform t = c.transform;
            mColliders.Remove(t);
            if (t == mCurrentCollider)
            {
                // Unity's null comparison also rejects transforms that were destroyed while still
                // in the set.
                foreach (Transform s in mColliders)
                {
                    if (s != null)
                    {
                        SetCurrentCollider(s);
                        return;
                    }
                }
                mCurrentCollider = null;
                SendMessage("OnRibbonExit", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void SetCurrentCollider(Transform t)
    {
        mCurrentCollider = t;
        // Flattened to the XZ plane and normalized; a vertical forward yields the zero vector.
        mForwardXZ = t.forward;
        mForwardXZ.y = 0.0f;
        mForwardXZ.Normalize();
    }
}

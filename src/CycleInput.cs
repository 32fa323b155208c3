/*
 * Each frame, copies keyboard buttons and raw axes into the sibling actuator's input and the
 * camera's reverse-view flag, and zeroes the actuator input when the component is disabled.
 */
using UnityEngine;

[RequireComponent(typeof(CycleCamera))]
[RequireComponent(typeof(CycleActuator))]
public class CycleInput : MonoBehaviour
{
    //==================================================
    CycleActuator           mActuator;
    CycleCamera             mCam;

    //==================================================
    void Start()
    {
        mActuator   = GetComponent<CycleActuator>();
        mCam        = GetComponent<CycleCamera>();
    }

    void Update()
    {
        mCam.reverseView            = Input.GetButton( "KeyboardX" );
        mActuator.input.steering    = Input.GetAxisRaw( "Horizontal" );
        mActuator.input.throttle    = Input.GetAxisRaw( "Vertical" );

        // Holding LeftCtrl overrides whatever the vertical axis read with full reverse throttle.
        if ( Input.GetButton( "LeftCtrl" ) )
        {
            mActuator.input.throttle = -1;
        }

        // GetButtonDown is true only on the frame the key goes down, so holding space jumps once.
        if ( Input.GetButtonDown( "KeyboardSpace" ) )
        {
            mActuator.Jump();
        }
    }

    //==================================================
    void OnDisable()
    {
        // The null check covers a disable that happens before Start ran; zeroing stops stale
        // steering or throttle from driving the cycle while input is off.
        if ( mActuator != null )
        {
            mActuator.input.throttle = 0;
            mActuator.input.steering = 0;
        }
    }
}

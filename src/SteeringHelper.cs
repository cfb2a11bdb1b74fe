/*
 * Turns a rigidbody toward a point by adding torque derived from the difference between the
 * desired and current Euler angles. Angles are wrapped into -180 to 180 degrees before and after
 * subtraction, so the shorter way round is taken. Once the remaining offset is small, any axis
 * whose current angular rate passes a threshold set by that offset has its correction reversed, by
 * 1 for yaw and by 2 for pitch and roll, to act as a brake. The result is divided by 10 and
 * clamped per axis to maxTurnAccel, then applied as a local acceleration torque.
 */
using UnityEngine;

public static class SteeringHelper {

    public static void TurnToTarget(Transform transform, Vector3 movePoint, float maxTurnAccel)
    {
        var vectorToMoveTarget = Vector3.Normalize(movePoint - transform.position);
        var headingRotation = Quaternion.LookRotation(vectorToMoveTarget, Vector3.up);

        var desiredRotation = headingRotation.eulerAngles;

        // Example: a desired yaw of 350 and a current yaw of 10 wrap to -10 and 10, giving -20
        // instead of 340.
        var deltaRotation = ClampHeading(desiredRotation) - ClampHeading(transform.eulerAngles);
        var currentContinuousRotation = transform.rigidbody.angularVelocity / Time.fixedDeltaTime;

        deltaRotation = ClampHeading(deltaRotation);

        // Braking applies only when the whole remaining offset vector is shorter than
        // maxTurnAccel.
        if (deltaRotation.sqrMagnitude < maxTurnAccel*maxTurnAccel)
        {
            if (deltaRotation.y < 0)
            {
                if (currentContinuousRotation.y < deltaRotation.y)
                deltaRotation.y = -deltaRotation.y*1; //1 - Turn
            }
            else
            {
                if (currentContinuousRotation.y > deltaRotation.y)
                deltaRotation.y = -deltaRotation.y*1; //1 - Turn
            }

            if (deltaRotation.x > 0)
            {
                if (currentContinuousRotation.x < -deltaRotation.x)
                deltaRotation.x = -deltaRotation.x*2; //2 - Pitch
            }
            else
            {
                if (currentContinuousRotation.x > -deltaRotation.x)
                deltaRotation.x = -deltaRotation.x*2; //2 - Pitch
            }

            if (deltaRotation.z > 0)
            {
                if (currentContinuousRotation.z < -deltaRotation.z)
                deltaRotation.z = -deltaRotation.z*2; //2 - Roll
            }
            else
            {
                if (currentContinuousRotation.z > -deltaRotation.z)
                deltaRotation.z = -deltaRotation.z*2; //2 - Roll
            }
        }

        // Example: an offset of 30 degrees becomes 3, and with maxTurnAccel 2 it is clamped to 2.
        deltaRotation = ClampVector(deltaRotation/10, -maxTurnAccel, maxTurnAccel);

        transform.rigidbody.AddRelativeTorque(deltaRotation, ForceMode.Acceleration);
    }

    public static Vector3 ClampHeading(Vector3 eulers)
    {
        for(int i=0;i<3;i++)
        {
            eulers[i] = ClampHeading(eulers[i]);
        }
        return eulers;
    }

    /// <summary>
    /// Wraps only once, so inputs between -540 and 540 land in -180 to 180, and 270 becomes -90.
    /// The difference of two wrapped angles stays within -360 to 360, so one wrap is enough there.
    /// </summary>
    public static float ClampHeading(float heading)
    {
        if(heading>180f)
        {
            return heading-360f;
        }
        else if(heading<-180f)
        {
            return heading+360f;
        }
        else return heading;
    }

    public static Vector3 ClampVector(Vector3 vec, float min, float max)
    {
        for (int i = 0; i < 3; i++)
        {
            vec[i] = Mathf.Clamp(vec[i], min, max);
        }
        return vec;
    }
}

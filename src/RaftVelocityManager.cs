/*
 * Adds up the steering wheels and motor wheels on the raft to give one push direction, strength
 * and speed. Motors register through AddMotor, which subscribes to each motor's dirty event, so
 * any change rebuilds the totals. The totals are also rebuilt when the raft has turned more than
 * ten degrees. Motor strength is compared with the raft's foundation weight to decide whether the
 * raft can be moved at all. All state is static, so a scene-start event resets it.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaftVelocityManager : MonoBehaviour, SceneEventInterface
{
    public static List<SteeringWheel> steeringWheels = new List<SteeringWheel>();

    static List<MotorWheel> motors = new List<MotorWheel>();
    static Vector3 motorDirection = Vector3.zero;
    public static int motorStrength = 0;
    public static int extraMotorStrength = 0;
    public static float motorSpeed = 0;

    public static List<MotorWheel> Motors { get { return motors; } }
    /// <summary>
    /// When the motors cannot move the weight, callers get a zero vector and the raft gets no push.
    /// </summary>
    public static Vector3 MotorDirection { get {
            if (MotorWheelWeightStrength == MotorWheel.WeightStrength.NotStrongEnough)
            {
                return Vector3.zero;
            }

            return motorDirection;
        } }

    /// <summary>
    /// Anchoring always wins. Otherwise, with a foundation weight of 120, motorStrength 100 and
    /// extraMotorStrength 50, 120 is above 100 but within 150, so the result is Weak.
    /// </summary>
    public static MotorWheel.WeightStrength MotorWheelWeightStrength { get{
            if(raft != null && raft.IsAnchored)
            {
                return MotorWheel.WeightStrength.NotStrongEnough;
            }

            if (RaftWeightManager.FoundationWeight <= motorStrength)
            {
                return MotorWheel.WeightStrength.StrongEnough;
            }

            if (RaftWeightManager.FoundationWeight <= (motorStrength + extraMotorStrength))
            {
                return MotorWheel.WeightStrength.Weak;
            }

            return MotorWheel.WeightStrength.NotStrongEnough;
        } }

    /// <summary>
    /// A larger value means more strain: StrongEnough gives 0, Weak gives 0.5 and NotStrongEnough
    /// gives 1.
    /// </summary>
    public static float MotorWheelWeightStrengthNormalized { get {
            MotorWheel.WeightStrength strength = MotorWheelWeightStrength;

            if (strength == MotorWheel.WeightStrength.Weak)
            {
                return 0.5f;
            }

            if (strength == MotorWheel.WeightStrength.NotStrongEnough)
            {
                return 1;
            }

            return 0;
        } }

    static Raft raft;

    public void Start()
    {
        raft = ComponentManager<Raft>.Value;
    }

    Quaternion prevRotation;
    public void Update()
    {
        if (raft != null)
        {
            // prevRotation changes only when a recalculation runs, so small turns add up across
            // frames until the total turn passes ten degrees.
            if(Quaternion.Angle(prevRotation, raft.transform.rotation) > 10)
            {
                RecalculateMotors();
                prevRotation = raft.transform.rotation;
            }
        }
    }

    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        switch (sceneEvent)
        {
            case SceneEvent.Start_Initialize:
                motors.Clear();
                steeringWheels.Clear();
                raft = null;
                // These statics outlive the scene, so without this reset the old raft's motors and
                // totals would carry into the next session.
                motorStrength = extraMotorStrength = 0;
                motorSpeed = 0;
                motorDirection = Vector3.zero;
                break;
        }
    }

    public static void AddSteeringWheel(SteeringWheel steeringWheel)
    {
        steeringWheels.Add(steeringWheel);
    }

    public static void RemoveSteeringWheel(SteeringWheel steeringWheel)
    {
        if (steeringWheels.Contains(steeringWheel))
        {
            steeringWheels.Remove(steeringWheel);
        }

    }

    public static void AddMotor(MotorWheel motor)
    {
        motors.Add(motor);

		// The subscription keeps the totals current when a motor's own settings change, and
		// RemoveMotor drops it again.
		motor.OnMotorDirty += RecalculateMotors;
        RecalculateMotors();
    }

    public static void RemoveMotor(MotorWheel motor)
    {
        if (motors.Contains(motor))
        {
            motors.Remove(motor);

			motor.OnMotorDirty -= RecalculateMotors;
            RecalculateMotors();
        }
    }

    /// <summary>
    /// The totals are rebuilt from zero on every call. Push directions are added, not normalized,
    /// so two motors pushing in opposite directions cancel each other out.
    /// </summary>
    static void RecalculateMotors()
    {
        motorDirection = Vector3.zero;
        motorStrength = 0;
        extraMotorStrength = 0;
        motorSpeed = 0;

        foreach (MotorWheel motor in motors)
        {
            motorDirection += motor.PushDirection;

            motorStrength += motor.MotorStrength;
            extraMotorStrength += motor.ExtraMotorStrength;
            motorSpeed += motor.RaftSpeed;
        }
    }
}

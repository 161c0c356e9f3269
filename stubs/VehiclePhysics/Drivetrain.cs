// Stand-in for the vehicle-physics package's engine and gearbox (Drivetrain) and axles (Axles).
// No engine is simulated: the components hold the figures the car prefab gives them, which the
// garage reads for the car's specs (`set` changes them).
using System;
using UnityEngine;

public class Drivetrain : MonoBehaviour
{
	public enum Transmissions { RWD }

	public Transmissions transmission;
	public float maxPower;
	public float maxPowerRPM;
	public float maxTorque;
	public float maxTorqueRPM;
	public float powerMultiplier = 1f;
	public float[] gearRatios = new float[0];
	public bool turboCharged;
	public float maxTurboPressure;
	public bool userTorqueFile;
	public bool useTorqueCurve;
	public Axles axles;

	/// <summary>Recomputes the engine figures from its torque curve; without one here they stay as given.</summary>
	public void CalcValues(float factor, bool setMaxPower, float maxTurboPressure) { }
}

public class Axles : MonoBehaviour
{
	public Axle rearAxle = new Axle();
	public Wheel[] allWheels = new Wheel[0];
}

[Serializable]
public class Axle
{
	public enum DifferentialType { Open, Limited_slip }

	public DifferentialType differential;
}

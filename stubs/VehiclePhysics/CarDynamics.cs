// Stand-in for the vehicle-physics package's car (CarDynamics), its driver input (CarController),
// wheels (Wheel), chase cameras (CarCameras) and surface materials (MyPhysicMaterial). No car is
// simulated: the components hold what the physics would produce, which the user gives with `set`
// (e.g. `set coupe(Clone).CarDynamics.allWheelsOutOfTrack true`), and the inputs the race gives them.
using System;
using UnityEngine;

public class CarDynamics : MonoBehaviour
{
	public enum Controller { mobile }

	public Controller controller = Controller.mobile;
	public CarController carController;
	public MyPhysicMaterial[] physicMaterials = new MyPhysicMaterial[0];
	public bool allWheelsOutOfTrack;

	/// <summary>Drives the car with the named controller: the car's CarController takes its input.</summary>
	public void SetController(string name)
	{
		controller = (Controller)Enum.Parse(typeof(Controller), name);
		carController = GetComponent<CarController>();
	}
}

public class CarController : MonoBehaviour
{
	public bool started = true;
	public float externalThrottleInput;
	public float externalBrakeInput;
	public float externalClutchInput;
}

public class Wheel : MonoBehaviour
{
	public GameObject caliperModel;
}

public class CarCameras : MonoBehaviour
{
	public Camera activeCamera;
}

/// <summary>A surface of the track (asphalt, grass ...) with its physic material.</summary>
[Serializable]
public class MyPhysicMaterial
{
	public PhysicMaterial physicMaterial;
}

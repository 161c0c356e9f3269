using UnityEngine;

/// <summary>
/// The named level "Recorder" (motion recorder toolkit), opened by name as an editor user opens that
/// scene: the car to record (a body and four wheels, moved by the user with `set` between frames), the
/// playback copy with its wheels, the ghost the recorder clones, the main camera (attached to the
/// playback copy, with OMS_SmoothFollow on it) as the playback camera, and the object "OMS" with the
/// recorder's scripts wired as the inspector held them. Also the Resources prefabs those scripts load.
/// </summary>
public static class RecorderLevel
{
	static readonly string[] wheels = { "WheelFL", "WheelFR", "WheelRL", "WheelRR" };

	public static void Build()
	{
		GameObject car = Car("Car");
		GameObject playback = Car("PlaybackCar");
		GameObject ghost = UnityHost.BuildAsset(() => Solid("PlaybackGhost", "OMS_Ghost"));

		GameObject camera = new GameObject("MainCamera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.parent = playback.transform;
		camera.transform.localPosition = new Vector3(0, 2, -6);
		camera.AddComponent<OMS_SmoothFollow>().cameraTarget = playback.transform;

		// The file dialogs' skin; GetStyle gives it the "filenameList" and "window" styles they ask for.
		GUISkin fileDialogSkin = new GUISkin { name = "OMS_FileDialogSkin" };

		// The animator comes first: its OnGUI notes the index before the recorder's OnGUI moves it,
		// so its Update sees each move and puts the keyframe arrows back.
		GameObject oms = new GameObject("OMS");
		oms.AddComponent<OMS_RecAnimator>().fileDialogGUISkin = fileDialogSkin;
		OMS_Recorder recorder = oms.AddComponent<OMS_Recorder>();
		recorder.objectToRecord = car;
		recorder.wheelFLToRecord = Wheel(car, 0);
		recorder.wheelFRToRecord = Wheel(car, 1);
		recorder.wheelRLToRecord = Wheel(car, 2);
		recorder.wheelRRToRecord = Wheel(car, 3);
		recorder.playbackObject = playback;
		recorder.playbackObjectWFL = Wheel(playback, 0);
		recorder.playbackObjectWFR = Wheel(playback, 1);
		recorder.playbackObjectWRL = Wheel(playback, 2);
		recorder.playbackObjectWRR = Wheel(playback, 3);
		recorder.playbackGhost = ghost;
		recorder.playbackCamera = camera;
		recorder.displayPosRot = true;

		OMS_DiskIO diskIO = oms.AddComponent<OMS_DiskIO>();
		diskIO.fileDialogGUISkin = fileDialogSkin;
		OMS_Website website = oms.AddComponent<OMS_Website>();
		OMS_NodeView nodeView = oms.AddComponent<OMS_NodeView>();
		nodeView.unselectedMaterial = new Material { name = "OMS_NodeUnselected" };
		nodeView.selectedMaterial = new Material { name = "OMS_NodeSelected" };
		oms.AddComponent<ExternalTestScript>();
	}

	/// <summary>The prefabs OMS_NodeView and OMS_RecAnimator load: blank placeholders, the arrows with a GUITexture.</summary>
	public static void RegisterPrefabs()
	{
		UnityHost.RegisterPrefab("OMS_Node", () => Solid("OMS_Node", null));
		UnityHost.RegisterPrefab("OMS_RotationIndicator", () => Solid("OMS_RotationIndicator", "OMS_RotationIndicator"));
		foreach (string arrow in new string[] { "OMS_BlueArrow", "OMS_GreenArrow" })
		{
			string name = arrow;
			UnityHost.RegisterPrefab(name, () => Arrow(name));
		}
	}

	static GameObject Arrow(string name)
	{
		GameObject arrow = new GameObject(name);
		arrow.AddComponent<GUITexture>().texture = new Texture { name = name };
		return arrow;
	}

	internal static GameObject Car(string name)
	{
		GameObject car = new GameObject(name);
		Child(car, Solid("Body", name + "_Body"));
		for (int i = 0; i < wheels.Length; i++)
		{
			GameObject wheel = Child(car, Solid(wheels[i], name + "_Wheel"));
			wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 2 ? 1.3f : -1.3f);
		}
		return car;
	}

	internal static GameObject Wheel(GameObject car, int index) { return car.transform.Find(wheels[index]).gameObject; }

	static GameObject Solid(string name, string material)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<MeshRenderer>().sharedMaterial = material == null ? null : new Material { name = material };
		return go;
	}

	static GameObject Child(GameObject parent, GameObject child)
	{
		child.transform.parent = parent.transform;
		return child;
	}
}

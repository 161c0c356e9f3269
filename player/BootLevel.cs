/*
 * Builds the Boot level's objects in code. Build makes one PersistentData object and fills it with
 * the game catalogue (vehicles, rims, rim colours, tracks and championships) through small factory
 * helpers, then adds a separate CountryDetection object. RegisterPrefabs gives UnityHost a factory
 * for each car's three prefab paths, and each factory calls CarPrefab, which puts the car together
 * from child objects. Both the vehicles' prefabPath and the registered paths are "Cars/" + id, so
 * the ids in Build and RegisterPrefabs must stay in step.
 */
using UnityEngine;

/// <summary>
/// Level 0, "Boot": the object with PersistentData and the game's data, as the bootstrap scene held
/// it, and the car prefabs that Resources serves under each vehicle's prefabPath.
/// </summary>
public static class BootLevel
{
	public static void Build()
	{
		GameObject root = new GameObject("PersistentData");
		PersistentData data = root.AddComponent<PersistentData>();
		data.paidVersion = false;
		data.appId = "drift-local";
		// The scene's starting cash; PersistentData.Start turns it into the starting amount.
		data.cash = 0;
		// Scene index 1 is the menu; the tracks below use scene indices 2 to 6, after Boot (0) and
		// Menu (1).
		data.menuLevelIndex = 1;
		data.splashScreen = "Textures/Splash";
		data.loadingImages = new string[] { "Textures/Loading0", "Textures/Loading1", "Textures/Loading2" };
		data.guiLoadingTexture = GuiTexture(root, "GuiLoadingTexture");
		data.guiSavingTexture = GuiTexture(root, "GuiSavingTexture");
		data.guiSplashTexture = GuiTexture(root, "GuiSplashTexture");
		data.garageRimCubemap = new Cubemap { name = "Cubemaps/Garage" };
		data.musicVolume = 1f;
		data.soundsVolume = 1f;
		data.raceRimCubemap = new Cubemap { name = "Cubemaps/Race" };

		// Car gives each car a free, owned Red body colour first and appends the extras. The Coupe
		// costs nothing and is owned from the start, and the GT is limited to the paid version.
		data.vehicles = new Vehicle[]
		{
			Car("Coupe", "coupe", 0, false, true),
			Car("Roadster", "roadster", 2000, false, false, Colour("Blue", 0, 0, 1, 300)),
			Car("GT", "gt", 6000, true, false, Colour("Black", 0, 0, 0, 500), Colour("White", 1, 1, 1, 500)),
		};

		// Rims cost 0, 400 and 800, and each rim's indexColor equals its position in the array.
		data.rims = new Rim[]
		{
			new Rim { name = "Classic", rimMaterial = new Material { name = "Rims/Classic" }, leftRimMeshPath = "Rims/ClassicLeft", rightRimMeshPath = "Rims/ClassicRight", indexColor = 0, cost = 0 },
			new Rim { name = "Spoke", rimMaterial = new Material { name = "Rims/Spoke" }, leftRimMeshPath = "Rims/SpokeLeft", rightRimMeshPath = "Rims/SpokeRight", indexColor = 1, cost = 400 },
			new Rim { name = "Mesh", rimMaterial = new Material { name = "Rims/Mesh" }, leftRimMeshPath = "Rims/MeshLeft", rightRimMeshPath = "Rims/MeshRight", indexColor = 2, cost = 800 },
		};
		data.rimColors = new RimColor[]
		{
			new RimColor { name = "Silver", rimColor = new Color(0.75f, 0.75f, 0.75f), cost = 0 },
			new RimColor { name = "Red", rimColor = new Color(1, 0, 0), cost = 150 },
			new RimColor { name = "Gold", rimColor = new Color(1, 0.84f, 0), cost = 300 },
		};

		// The flags below are set by array position, and championship stages also refer to tracks
		// by position. Reordering this list therefore moves those flags and stages onto other
		// tracks.
		data.tracks = new Track[]
		{
			RaceTrack("Training Ground", "training", 2, 1),
			RaceTrack("Harbour", "harbour", 3, 2),
			RaceTrack("Canyon", "canyon", 4, 2),
			RaceTrack("Canyon Reverse", "canyon_reverse", 5, 2),
			RaceTrack("Mountain Pass", "mountain", 6, 3),
		};
		data.tracks[0].trainingTrack = true;
		data.tracks[0].freerideMode = true;
		data.tracks[3].inverseDirection = true;
		data.tracks[3].onlyInPaidVersion = true;

		// The championships hold free tracks only: Canyon Reverse is raced in the paid version alone.
		data.championships = new Championship[]
		{
			new Championship
			{
				// Rookie Cup races tracks 1, 2 and 1 (Harbour, Canyon, Harbour); Stage derives
				// each stage's silver and bronze thresholds from its gold figure.
				name = "Rookie Cup",
				tracks = new Championship.Track[] { Stage(1, 20000), Stage(2, 25000), Stage(1, 30000) },
			},
			new Championship
			{
				name = "Pro Cup",
				locked = true,
				minCupForPrevChampToUnlock = Championship.Medal.bronze,
				tracks = new Championship.Track[] { Stage(2, 40000), Stage(1, 45000), Stage(4, 50000), Stage(1, 40000) },
			},
		};

		// The country of the player, kept across loads: the menu and the races read it.
		GameObject country = new GameObject("CountryDetection");
		country.AddComponent<CountryDetection>();
		country.AddComponent<MakePeristent>();
	}

	static GUITexture GuiTexture(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<GUITexture>();
	}

	static BodyColor Colour(string name, float r, float g, float b, int cost)
	{
		// The second body colour is the first at half strength: Blue (0,0,1) gives (0,0,0.5), and
		// Black stays black.
		return new BodyColor { name = name, bodyColor1 = new Color(r, g, b), bodyColor2 = new Color(r * 0.5f, g * 0.5f, b * 0.5f), cost = cost };
	}

	static Vehicle Car(string name, string id, int cost, bool paidOnly, bool owned, params BodyColor[] extraColours)
	{
		// Index 0 holds the default colour and the extras are copied from index 1. The GT's two
		// extras give three colours: Red, Black, White.
		BodyColor[] colours = new BodyColor[extraColours.Length + 1];
		colours[0] = Colour("Red", 1, 0, 0, 0);
		colours[0].owned = true;
		extraColours.CopyTo(colours, 1);
		// The texture path joins the car id and colour name, e.g. "Cars/gt/BodyWhite".
		foreach (BodyColor colour in colours)
			colour.texturePath = "Cars/" + id + "/Body" + colour.name;
		// Each car starts with one owned rim entry holding index 0 in each of its fields.
		return new Vehicle
		{
			name = name,
			id = id,
			prefabPath = "Cars/" + id,
			cost = cost,
			owned = owned,
			onlyInPaidVersion = paidOnly,
			bodyColors = colours,
			ownedRims = new OwnedRim[] { new OwnedRim { indexRim = 0, indexColors = "0", selectedRimColor = 0 } },
		};
	}

	static Track RaceTrack(string name, string id, int levelIndex, int laps)
	{
		return new Track { name = name, id = id, spriteName = "Track_" + id, levelIndex = levelIndex, numberOfLaps = laps, time = "02:00" };
	}

	static Championship.Track Stage(int trackIndex, int gold)
	{
		// Integer arithmetic multiplies before dividing: gold 25000 gives silver 18750 and bronze
		// 12500, and gold 45000 gives 33750 and 22500.
		return new Championship.Track
		{
			index = trackIndex,
			minimumPointsForGold = gold,
			minimumPointsForSilver = gold * 3 / 4,
			minimumPointsForBronze = gold / 2,
		};
	}

	/// <summary>Registers each vehicle's race, garage and cover prefab with Resources.</summary>
	public static void RegisterPrefabs()
	{
		foreach (string id in new string[] { "coupe", "roadster", "gt" })
		{
			string path = "Cars/" + id;
			// Each id gets a race path ("Cars/gt"), a garage path ("Cars/gt_Garage") and a cover
			// path ("Cars/gt_cover"). The three factories differ only in the object's name, so all
			// three cars carry the same physics.
			UnityHost.RegisterPrefab(path, () => CarPrefab(id, id));
			UnityHost.RegisterPrefab(path + "_Garage", () => CarPrefab(id + "_Garage", id));
			UnityHost.RegisterPrefab(path + "_cover", () => CarPrefab(id + "_cover", id));
		}
	}

	static GameObject CarPrefab(string name, string id)
	{
		GameObject car = new GameObject(name);
		// The nested conditionals test for coupe, then roadster, and give every other id the GT
		// figures: mass 1150, 1050 or 1400.
		car.AddComponent<Rigidbody>().mass = id == "coupe" ? 1150 : id == "roadster" ? 1050 : 1400;
		car.AddComponent<CarSpecs>().engine = id == "gt" ? "3.8 V6 twin turbo" : "2.0 I4";
		// The engine and axle figures the physics package's inspector held for each car.
		Drivetrain drivetrain = car.AddComponent<Drivetrain>();
		drivetrain.axles = car.AddComponent<Axles>();
		drivetrain.maxPower = id == "coupe" ? 180 : id == "roadster" ? 220 : 480;
		drivetrain.maxPowerRPM = id == "gt" ? 6400 : 7000;
		drivetrain.maxTorque = id == "coupe" ? 210 : id == "roadster" ? 240 : 600;
		drivetrain.maxTorqueRPM = id == "gt" ? 3200 : 5000;
		// The GT's gear array holds eight ratios and the others hold seven; each starts with a
		// negative ratio and then a zero.
		drivetrain.gearRatios = id == "gt" ? new float[] { -3.1f, 0, 3.9f, 2.3f, 1.6f, 1.2f, 1.0f, 0.8f } : new float[] { -3.4f, 0, 3.6f, 2.1f, 1.4f, 1.0f, 0.8f };
		// Only the coupe gets an open rear differential. Only the GT is turbocharged, with a
		// pressure of 1.2 against 0 for the others.
		drivetrain.axles.rearAxle.differential = id == "coupe" ? Axle.DifferentialType.Open : Axle.DifferentialType.Limited_slip;
		drivetrain.turboCharged = id == "gt";
		drivetrain.maxTurboPressure = id == "gt" ? 1.2f : 0;
		// The car's physics (its controller, drift scoring, cameras, body collider) and the race's helpers on it.
		car.AddComponent<CarDynamics>().carController = car.AddComponent<CarController>();
		car.AddComponent<PointsManager>();
		car.AddComponent<CarCameras>();
		car.AddComponent<BoxCollider>();
		car.AddComponent<WrongDirectionChecker>();
		SparkManager sparks = car.AddComponent<SparkManager>();
		sparks.leftSparkles = Child(car, "LeftSparks").AddComponent<ParticleSystem>();
		sparks.rightSparkles = Child(car, "RightSparks").AddComponent<ParticleSystem>();
		sparks.wallMaterial = RaceLevel.wallMaterial;
		// The spark emitters sit 0.9 to each side of the car's origin and 0.4 above it.
		sparks.leftSparkles.transform.localPosition = new Vector3(-0.9f, 0.4f, 0);
		sparks.rightSparkles.transform.localPosition = new Vector3(0.9f, 0.4f, 0);
		// The wheel array must exist before the loop fills it by index.
		drivetrain.axles.allWheels = new Wheel[4];
		GameObject body = Child(car, "Body");
		body.AddComponent<BodyWithSubstace>();
		body.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name + "_Body" };
		string[] wheels = { "WheelFL", "WheelFR", "WheelRL", "WheelRR" };
		for (int i = 0; i < wheels.Length; i++)
		{
			GameObject wheel = Child(car, wheels[i]);
			// Even indices are left wheels at x = -0.8, and the first two are front wheels at z =
			// 1.3. For example, i = 2 ("WheelRL") lands at (-0.8, 0.3, -1.3) with the left-side
			// component. allWheels therefore follows the order FL, FR, RL, RR.
			wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 2 ? 1.3f : -1.3f);
			if (i % 2 == 0)
				wheel.AddComponent<WheelWithSubstaceLeft>();
			else
				wheel.AddComponent<WheelWithSubstaceRight>();
			GameObject model = Child(wheel, "Model");
			model.AddComponent<MeshFilter>();
			model.AddComponent<MeshRenderer>();
			drivetrain.axles.allWheels[i] = wheel.AddComponent<Wheel>();
			drivetrain.axles.allWheels[i].caliperModel = Child(wheel, "Caliper");
		}
		return car;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		// The child starts at its parent's origin until a caller moves it, as happens for the
		// sparks and the wheels.
		go.transform.localPosition = Vector3.zero;
		return go;
	}
}

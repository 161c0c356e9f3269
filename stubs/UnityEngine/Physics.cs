// Stand-in for UnityEngine's physics pieces the race scripts read: colliders with their physic
// material, and the Collision (contacts, the other collider, relative velocity) given to
// OnCollisionEnter/Stay/Exit. No physics runs: the host builds a Collision from the user's
// `collide` command, and `trigger` sends OnTriggerEnter/Exit.
namespace UnityEngine
{
	public partial class PhysicMaterial : Object { }

	public partial class Collider : Component
	{
		public PhysicMaterial sharedMaterial;
	}
	public partial class BoxCollider : Collider { }

	public partial struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}

	public partial class Collision
	{
		public ContactPoint[] contacts = new ContactPoint[0];
		public Collider collider;
		public Vector3 relativeVelocity;
	}
}

using UnityEngine;

/// <summary>
/// One recorded moment of the object ReplayController_ records: its world position and rotation,
/// its rigidbody's velocity and angular velocity, and its speed.
/// </summary>
[System.Serializable]
public class snapShot
{
	Vector3 m_position;
	Quaternion m_rotation;
	Vector3 m_velocity;
	Vector3 m_angularVelocity;
	public float carSpeed;

	/// <summary>
	/// Takes the moment from the object's transform and rigidbody; without a rigidbody it holds no motion.
	/// </summary>
	public snapShot(Transform source, Rigidbody body)
	{
		m_position = source.position;
		m_rotation = source.rotation;
		if (body != null)
		{
			m_velocity = body.velocity;
			m_angularVelocity = body.angularVelocity;
			carSpeed = body.velocity.magnitude;
		}
	}

	public Vector3 pos()
	{
		return m_position;
	}

	public Quaternion rot()
	{
		return m_rotation;
	}

	public Vector3 vel()
	{
		return m_velocity;
	}

	public Vector3 avel()
	{
		return m_angularVelocity;
	}
}

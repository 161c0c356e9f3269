/*
 * Moves a camera that orbits the world origin by pitch, yaw and distance. It first glides from
 * wherever it is to the start pose computed in OnEnable, then hands control to the player. Once in
 * place, a mouse drag or a single touch turns it while a press is flagged. Otherwise it spins on
 * its own or, with stopRotation, settles at a fixed yaw and pitch. Pinch or the scroll wheel
 * changes the distance within limits, and yaw passes through SmoothDamp so changes ease in.
 */
using UnityEngine;

public class OrbitCamera : MonoBehaviour 
{
	public float xSpeed = 1.0f;
	public float rotationSpeed = 5.0f;
	public float pitchSpeed = 1.0f;
	public float pinchSpeed = 1.0f;
	public float factor;

	public float x;
	public float y;
	public bool stopRotation;
	public float stopAngle = 135.0f;
	public GameObject spawnPosition;
	
	/// <summary>
	/// Scales smoothTime in SmoothDamp. While settling toward stopAngle it is 0.1, giving 0.03 s
	/// instead of 0.3 s, so yaw follows x ten times faster.
	/// </summary>
	private float smoothFactor = 1.0f;
	
	public float distance = 10.0f;
	
	
	public float minimumDistance = 5.0f;
	public float maximumDistance = 100.0f;	
	
	private float xSmooth;
	private float xVelocity;
	private float smoothTime = 0.3f;
	
	public float pitch;
	
	private bool cameraOnPosition = false;

	private bool firstTime = true;
	
	private Vector3 vdistance;
	private Quaternion targetRotation;
	private Vector3 targetPosition;
	
	private float firstValue;
	
	private bool press;
	
	private float lastDist;
	private float curDist;

	/// <summary>
	/// Each enable restarts the glide-in, so re-enabling the component sends the camera back to the
	/// pose given by pitch, x, y and distance.
	/// </summary>
	void OnEnable()
	{
		targetRotation = Quaternion.Euler(pitch, x, 0);
		vdistance = new Vector3 (0, y, -distance);
		targetPosition = targetRotation * vdistance;
		
		cameraOnPosition = false;
		firstTime = true;
	}
	
	void OnSelectPress()
	{
		press = true;
	}
	
	void OnSelectRelease()
	{
		press = false;
	}
	
	void LateUpdate()
	{
		if(cameraOnPosition)
		{
			// Mouse dragging is ignored while any finger is down, so touch devices that also
			// report mouse button 0 take the touch branch.
			if (Input.GetMouseButton(0) && Input.touchCount == 0 && press)
			{
				// The axis times its own absolute value squares the motion but keeps its sign: 0.5
				// becomes 0.25 and -2 becomes -4. Small moves therefore turn slowly and fast
				// flicks turn quickly.
				x += Input.GetAxis ("Mouse X")*Mathf.Abs(Input.GetAxis ("Mouse X")) * xSpeed;
				pitch -= Input.GetAxis ("Mouse Y")*Mathf.Abs(Input.GetAxis ("Mouse Y")) * pitchSpeed;
			}
			else if(Input.touchCount == 1 && press)
			{
				x += Input.GetTouch(0).deltaPosition.x * xSpeed;
				pitch -= Input.GetTouch (0).deltaPosition.y * pitchSpeed;
			}
			else
			{
				if(!stopRotation)
				{
					x += Time.deltaTime * rotationSpeed;
					smoothFactor = 1.0f;
				}else
				{
					// Yaw moves toward stopAngle at up to 20 times rotationSpeed degrees per
					// second. Inside 5 degrees the speed scales down linearly (2.5 degrees off
					// gives factor 0.5), and it stops inside 1 degree.
					float yawAngle = Mathf.Abs(transform.eulerAngles.y - stopAngle);
					
					if(yawAngle > 1.0f)
					{
						smoothFactor = 0.1f;
						float factor = yawAngle/5.0f;
						if(factor>1.0f)
						{
							factor = 1.0f;
						}
						
						if(transform.eulerAngles.y < stopAngle)
						{
							x += Time.deltaTime * rotationSpeed * 20.0f * factor;
						}else
						{
							x -= Time.deltaTime * rotationSpeed * 20.0f * factor;
						}
					}
					
					// An Euler angle of 355 degrees is a pitch of -5, and pitch moves toward it
					// the same way yaw does.
					float pitchAngle = Mathf.Abs(transform.eulerAngles.x - 355.0f);
					
					if(pitchAngle > 1.0f)
					{
						
						float factor = pitchAngle/5.0f;
						if(factor>1.0f)
						{
							factor = 1.0f;
						}
						
						if(pitch < -5.0f)
						{
							pitch += Time.deltaTime * rotationSpeed * 20.0f * factor;
						}else
						{
							pitch -= Time.deltaTime * rotationSpeed * 20.0f * factor;
						}
					}
				}
			}
		
			
			
			// Applied after every input path, so neither dragging nor settling can tip the camera
			// past -18 or 60 degrees.
			pitch = Mathf.Clamp(pitch, -18.0f, 60.0f);
			
			xSmooth = Mathf.SmoothDamp(xSmooth, x, ref xVelocity, (smoothTime * smoothFactor) );
			
			if (Input.touchCount > 1 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved))
			{
	            Touch touchZero = Input.GetTouch(0);
	            Touch touchOne = Input.GetTouch(1);
		
	            // Comparing the finger gap now with last frame's gap picks the direction.
	            // Spreading the fingers shrinks the distance and pinching grows it, by the size of
	            // the fingers' relative motion times pinchSpeed/100.
	            curDist = Vector2.Distance(touchZero.position, touchOne.position);
	            lastDist = Vector2.Distance(touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition);
		        if (curDist > lastDist)
				distance -= Vector2.Distance(touchZero.deltaPosition, touchOne.deltaPosition)*pinchSpeed*0.01f;
		        else
				distance += Vector2.Distance(touchZero.deltaPosition, touchOne.deltaPosition)*pinchSpeed*0.01f;
			}else
			{
				if(Input.GetAxis("Mouse ScrollWheel")!= 0.0f)
				{
					distance += Input.GetAxis("Mouse ScrollWheel");
	            }
			}
			
			
			if(distance <= minimumDistance)
			{
				distance = minimumDistance;
			}
			
			if(distance >= maximumDistance)
			{
				distance = maximumDistance;
			}
			
			
			Quaternion q = Quaternion.Euler(pitch, xSmooth, 0);
			Vector3 v = new Vector3 (0, y, -distance);
			// Rotating the offset (0, y, -distance) places the camera around the world origin.
			// spawnPosition only feeds the debug line.
			Vector3 position = q * v;
			transform.rotation = q;
			transform.position = position;
			
			Debug.DrawLine(transform.position, spawnPosition.transform.position);
		}
		else
		{
			// Holding the smoothed yaw equal to x during the glide means orbiting starts with no
			// jump.
			xSmooth = x;
			float dist = (transform.position - targetPosition).magnitude;
			
			if(firstTime)
			{
				firstValue = dist;
				firstTime = false;
			}
	
			float distAngle = Quaternion.Angle(transform.rotation, targetRotation);
			
			// The speed-up ramps in over the last 20% of the starting gap. With a first gap of 10
			// and a current gap of 1, factor is (2-1)/2 = 0.5 and the blend rate is 2 + 2.5 = 4.5
			// per second. While the gap is 2 or more, the rate stays at 2.
			float factor = (firstValue * 0.2f) - dist;
			
			if(factor < 0.0f)
			{
				factor = 0.0f;
			}
			
			factor /= (firstValue * 0.2f);
			
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation,
			                                          Time.deltaTime * (2.0f + (factor*5.0f)));
			transform.position = Vector3.Slerp(transform.position, targetPosition,
			                                       Time.deltaTime * ( 2.0f + (factor*5.0f))); 
			
			// Control passes to the player only once both the angle and the position are within
			// 0.1.
			if(distAngle < 0.1f && dist < 0.1f)
			{
				cameraOnPosition = true;
			}
		}
	}
}

using UnityEngine;

public class OMS_SmoothFollow : MonoBehaviour {
	public Transform cameraTarget;
	public float cameraDistance = 20f;
	public float cameraHeight = 5f;
	public float heightDamping = 2f;
	public float rotationDamping = 3f;
	
	float relativeRotationAngle;
	float relativeHeight;
	float currentRotationAngle;
	float currentHeight;
	Quaternion currentRotation;
	
	private bool turnedOff = true;
	
	// Update is called once per frame
	void LateUpdate () {
		
		// if camera is turned off, don't continue
		if(turnedOff) return;
		
		// if there is no target to follow, don't continue
		if(cameraTarget == null) return;
		
		// Calculate the current rotation angles
		relativeRotationAngle = cameraTarget.eulerAngles.y;
		relativeHeight = cameraTarget.position.y + cameraHeight;
		currentRotationAngle = transform.eulerAngles.y;
		currentHeight = transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, relativeRotationAngle, rotationDamping * Time.deltaTime);
		 
		// Damp the height
		currentHeight = Mathf.Lerp(currentHeight, relativeHeight, heightDamping * Time.deltaTime);
 
		// Convert the angle into a rotation
		currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
		 
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = cameraTarget.position;
		transform.position -= currentRotation * Vector3.forward * cameraDistance;
		
		//	Set the height of the camera
		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
		 
		//	Always look at the target
		transform.LookAt(cameraTarget);
	}
	
	public void TurnOn()
	{
		turnedOff = false;
	}
	
	public void TurnOff()
	{
		turnedOff = true;
	}

	public void SetFollowDistance(float pCameraDistance)
	{
		cameraDistance = pCameraDistance;
	}

	public void SetFollowHeight(float pCameraHeight)
	{
		cameraHeight = pCameraHeight;
	}
	
	public bool CheckCameraTarget()
	{
		bool cameraTargetExists = true;
		if (cameraTarget == null)
		{
			cameraTargetExists = false;
		}
		
		return cameraTargetExists;
	}
}

/*
 * Orbits a camera around a pivot that slides between three marker transforms depending on yaw and
 * zoom. Update turns left-button drags into a smoothed mouse delta that coasts down after release,
 * and applies scroll-wheel or arrow-key zoom. LateUpdate then turns that delta, plus any queued
 * additionalRotation, into azimuth and tilt. It rebuilds the view transform from scratch every
 * frame.
 */
using UnityEngine;

public class OrbitCamera_old : MonoBehaviour {
	public Transform orbitCenter;

	public Transform orbitMin;
	public Transform orbitMax;

	public Vector2 initAngles;
	
	public float azimuthAngle;
	
	public Vector2 tiltAngleMinMax = new Vector2(-20.0f,20.0f);
	private float tiltAngle;
	


	public float initDistance = 5.0f;

	public Vector2 distanceMinMax = new Vector2(1.0f,10.0f);
	
	public Vector2 centerDistanceEffectMinMax = new Vector2(1.0f,5.0f);

	public float rotationSpeed = 1.0f;
	
	public float dampening = 0.95f;
	
	public float minHeight = 0.1f;
	
	private Vector3 _orbitCenter = Vector3.zero;
	
	public float distance = 1.0f;
	
	
	public float ler;
	
	
	public float dofDistMin = 1.0f;
	public float dofDistMax = 2.0f;
	public float dofFocalMin = 1.0f;
	public float dofFocalMax =  2.0f;
	
	public Camera view;
	/// <summary>
	/// Extra rotation queued from outside. A share of it is used up each frame, so it plays out as
	/// an easing turn.
	/// </summary>
	public Vector2 additionalRotation;
	private Vector3 _storedMouseDelta = Vector3.zero;
	private bool _captureOrbit;
	private Vector3 _previousMousePosition = new Vector3();
	
	void Start () {
		if(!view)
			view = Camera.main;
		Init();
	}
	
	void Init(){
		distance = initDistance;
		azimuthAngle = initAngles.x;
		
		tiltAngle = initAngles.y;
		
		_storedMouseDelta = Vector3.zero;
	}
	
	void Update () {
		
		if(Input.GetMouseButtonDown(0)){
			_captureOrbit = true;
			_storedMouseDelta = Vector3.zero;
			_previousMousePosition = Input.mousePosition;
		}
		if(Input.GetMouseButtonUp(0)){
			_captureOrbit = false;
		}
		
		if(_captureOrbit){
			// Averages this frame's mouse motion with the previous estimate, so older motion is
			// halved every frame.
			_storedMouseDelta = _storedMouseDelta * 0.5f + 0.5f * (Input.mousePosition - _previousMousePosition);
			_previousMousePosition = Input.mousePosition;
		} else {
			// After release the delta decays by this factor every frame, so the coasting time
			// depends on frame rate. With 0.95, about 36% remains after 20 frames.
			_storedMouseDelta *= dampening;
		}
		
		
		
		// mouse zooming
		float mw = Input.GetAxis("Mouse ScrollWheel");
		// Arrow keys replace the wheel value for the frame, and Down wins when both are held.
		if(Input.GetKey(KeyCode.UpArrow)){
			mw =  Time.deltaTime;
		}
		
		if(Input.GetKey(KeyCode.DownArrow)){
			mw =  -Time.deltaTime;
		}
		
		if(Mathf.Abs(mw) > 0){
			// Zoom is proportional: at distance 4, a step of 0.1 gives 3.6, and the result is then
			// clamped to distanceMinMax.
			distance = Mathf.Clamp(distance * (1-mw), distanceMinMax.x, distanceMinMax.y);
		}
		

	}
	
	void LateUpdate () {
		UpdatePosition();
		UpdateView();
	}
	
	void UpdatePosition () {
		if(_storedMouseDelta.sqrMagnitude > 0.0001f || Vector2.SqrMagnitude(additionalRotation) > 0.00001f){
			// Takes min(5·deltaTime, 1) of what remains, which is about 8% per frame at 60 fps.
			float usedRotationX = additionalRotation.x * Mathf.Min(Time.deltaTime * 5,1);
			additionalRotation.x -= usedRotationX;
		
			float usedRotationY = additionalRotation.y * Mathf.Min(Time.deltaTime * 5,1);
			additionalRotation.y -= usedRotationY;
			
			// Mouse pixels are divided by the screen size, so the same drag turns the same amount
			// at any resolution.
			azimuthAngle += additionalRotation.x + _storedMouseDelta.x / Screen.width * rotationSpeed;
			while(azimuthAngle > 180.0f)
					azimuthAngle -=360;
			while(azimuthAngle < -180.0f)
					azimuthAngle +=360;
			
			tiltAngle = Mathf.Clamp(tiltAngle + additionalRotation.y - _storedMouseDelta.y / Screen.height * rotationSpeed, tiltAngleMinMax.x, tiltAngleMinMax.y);
			
		}
	}		
	
	void UpdateView () {
		
		if(azimuthAngle >= 0.0f)
		{
			// ler is 1 at ±90 degrees and 0 at 0 or ±180, so 45 degrees gives 0.5. The pivot
			// slides toward orbitMin on the positive side and toward orbitMax on the negative
			// side.
			ler = 1.0f - (Mathf.Abs(90.0f - azimuthAngle)/90.0f);
		
			_orbitCenter = Vector3.Lerp(orbitCenter.position, orbitMin.position, ler);
		}else
		{
			ler = 1.0f - (Mathf.Abs(-90.0f - azimuthAngle)/90.0f);
		
			_orbitCenter = Vector3.Lerp(orbitCenter.position, orbitMax.position, ler);
		}
		
		
		// Zooming out pulls the pivot back to orbitCenter. Lerp clamps its factor, so with the
		// default limits the side shift is full at distance 1 or less and gone at 5 or more; at 3
		// it is halved.
		_orbitCenter = Vector3.Lerp(_orbitCenter, orbitCenter.position, (distance - centerDistanceEffectMinMax.x)/(centerDistanceEffectMinMax.y-centerDistanceEffectMinMax.x));
		
		 // Reset position and orientation.
		 view.gameObject.transform.position = _orbitCenter;
		// Starting from a known rotation each frame keeps the angles absolute instead of adding
		// up. Tilt turns about this component's right axis.
		view.gameObject.transform.rotation = Quaternion.LookRotation(Vector3.forward);
		
		 view.gameObject.transform.RotateAround(_orbitCenter, Vector3.up, azimuthAngle);
		 view.gameObject.transform.RotateAround(_orbitCenter, this.transform.right, tiltAngle);

		 view.gameObject.transform.Translate(0,0,-distance);
		
		
		// now ensure minimum height
		if (view.gameObject.transform.position.y < minHeight) {
			Vector3 tVec = view.gameObject.transform.position;
			tVec.y = minHeight;
			view.gameObject.transform.position = tVec;
			// After the camera is lifted, it is re-aimed at the pivot so it still faces it.
			view.gameObject.transform.LookAt(_orbitCenter);
		}
	}
}

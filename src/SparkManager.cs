using UnityEngine;

public class SparkManager : MonoBehaviour 
{
	public ParticleSystem leftSparkles;
	public ParticleSystem rightSparkles;
	private bool leftSparklesOn;
	private bool rightSparklesOn;
	
	public PhysicMaterial wallMaterial;
	
	// Use this for initialization
	void Start () 
	{
		StopSparkles();
	}
	
	#region Particles

	void PlaySparkles()
	{
		if (rightSparklesOn)
		{
			rightSparkles.Play();		
		}
		
		if (leftSparklesOn)
		{
			leftSparkles.Play();	
		}
	}
	
	void StopSparkles()
	{
		rightSparkles.Stop();		
		leftSparkles.Stop();	
	}
	#endregion					
	
		
	void OnCollisionEnter(Collision collInfo)
    {
			
		//Gets the contact point in local space
		Vector3 relativeContactPoint = transform.InverseTransformPoint( collInfo.contacts[0].point);
		
   		// Either side lights only against the wall material.
   		if(collInfo.collider.sharedMaterial == wallMaterial && relativeContactPoint.x > 0.5f)
   		{
   			rightSparklesOn = true;
   		}
   		else if (collInfo.contacts.Length > 0 && collInfo.collider.sharedMaterial == wallMaterial && relativeContactPoint.x <= -0.5f)
   	 	{
   			leftSparklesOn = true;
   		}
	  }
	
	//This is the onCollisionExit event
    void OnCollisionExit (Collision collInfo)
    {	
			
    	if (collInfo.collider != null && collInfo.collider.sharedMaterial == wallMaterial)
   	 	{
   	 		StopSparkles();
			rightSparklesOn = false;
			leftSparklesOn = false;
   		}
	}

    //This is the onCollisionStay script, which uses the wallMaterial
    //To properly track when a wheel is in contact with a wall
    void OnCollisionStay (Collision collInfo)
    {
    	if (collInfo.collider != null && collInfo.collider.sharedMaterial == wallMaterial) 
    	{
			UpdateSparkles(collInfo, 10.0f);
   		}
	}
	
	float UpdateSparkles(Collision collInfo, float factor)
	{
		float dotProduct = 0.0f;
		
		if (collInfo.contacts.Length > 0)
		{
			// 1 - |cos| between the contact normal and the velocity: a head-on hit gives 0 and a
			// glancing scrape gives near 1.
			dotProduct = 1F - Mathf.Abs(Vector3.Dot(collInfo.contacts[0].normal, collInfo.relativeVelocity.normalized));
		}
		
		// At factor 10, a speed of 5 with a dot of 0.8 gives 0.4, which is above the 0.3 spark
		// threshold.
		float scraping = Mathf.Clamp01(collInfo.relativeVelocity.magnitude/factor * dotProduct);			
		
		if (scraping > 0.3f)
		{
			PlaySparkles();
		}
		else
		{
			StopSparkles();
		}
		
		return scraping;
	}
	
}

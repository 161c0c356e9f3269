/*
 * Forwards drags with nonzero movement to target, sending functionName with this object as the
 * argument; no receiver is required.
 */
using UnityEngine;

public class UIButtonDragMessage : MonoBehaviour {

	public GameObject target;
	public string functionName;
	
	void OnDrag(  Vector2 delta  )
	{
		if(delta.x !=0 || delta.y != 0)
		{
			if( target != null )
			{
				target.SendMessage( functionName, gameObject, SendMessageOptions.DontRequireReceiver );
			}	
		}
	}
}

/*
 * On Awake, retargets this object's UIButtonMessage at the scene's OptionsManager; if either is
 * missing, nothing changes.
 */
using UnityEngine;

public class SetOkButtonOptionsMenu : MonoBehaviour 
{

	
	UIButtonMessage okButton;
	OptionsManager optionsManager;
	
	void Awake()
	{	
		okButton =  GetComponent<UIButtonMessage>();
		
		optionsManager = FindObjectOfType(typeof(OptionsManager)) as OptionsManager;
		
		if (okButton != null && optionsManager != null)
		{
			okButton.target = optionsManager.gameObject;
		}
	}	

}

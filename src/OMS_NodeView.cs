using UnityEngine;

// Code for the GUI panel on the left, which controls the optional numbered nodes of the recorded object
public class OMS_NodeView : MonoBehaviour
{
	private int leftPanelX = 6;
	private int leftPanelY = 283;

	public float rotationIndicatorScale = 1.5f;
	public float nodeScale = 0.25f;
	
	public GUISkin optionalGUISkin;
	
	private int dataCount;
	
	private bool hidePanel = true;
	
	private bool viewMode;
	
	public Material unselectedMaterial;
	public Material selectedMaterial;
	
	private int currentIndex;
	private int prevCurrentIndex;
	
	private GameObject rotationIndicator;
	private GameObject selectedNode;
	
	private GameObject swappedForward;
	private GameObject swappedBackward;

	private GameObject nodeEmpty;
	
	private int nodeSpan;
	private int prevNodeSpan;
	private float nodeSpanPosition;
	private float prevNodeSpanPosition;
	
	private bool playbackObjectHidden;
	
	private bool userHideDisplay = false;
	KeyCode hideLeftKey = KeyCode.LeftControl;
	KeyCode hideRightKey = KeyCode.RightControl;
	private float keyPressTime;
	private float doubleTapTime = 0.5f;

	public bool hidePanelFromPlayer;
	
    void OnGUI()
	{
		// set style depending on project
		if(optionalGUISkin != null)
			GUI.skin = optionalGUISkin;
		
		// exit if the panel is hidden
		if(hidePanel == true || hidePanelFromPlayer == true)
			return;
	
		// skip all if user wants to hide this display
		if(userHideDisplay == true)
			return;

		// set for all controls
		GUI.enabled = true;
		
		// box the spawn control panel
		GUI.Box(new Rect(leftPanelX,leftPanelY,108,100),string.Empty);

		// label area
		GUI.Label(new Rect(leftPanelX + 20,leftPanelY + 2,100,20),"Node View");
		
		// The Show and Hide buttons stay disabled until ResetNodes supplies a nonzero count.
		if(dataCount == 0)
			GUI.enabled = false;
		else
			GUI.enabled = true;

		// what button to show
		if(viewMode == true)
		{
			if (GUI.Button(new Rect(leftPanelX + 4,leftPanelY + 24,100,24),"Hide"))
			{
				ViewNodesOff();
				// set the playback object as unhidden
				HidePlaybackObject(false);
			}
		}
		else
		{
			if (GUI.Button(new Rect(leftPanelX + 4,leftPanelY + 24,100,24),"Show"))
			{
				ViewNodesOn();
			}
		}

		// The playback object buttons work only while nodes are shown.
		if(viewMode == true)
			GUI.enabled = true;
		else
			GUI.enabled = false;

		// if playback object can be hidden
		if(playbackObjectHidden == true)
		{
			if (GUI.Button(new Rect(leftPanelX + 4,leftPanelY + 52,100,42),"Show Playback\nObject"))
			{
				HidePlaybackObject(false);
			}			
		}
		else
		{
			if (GUI.Button(new Rect(leftPanelX + 4,leftPanelY + 52,100,42),"Hide Playback\nObject"))
			{
				HidePlaybackObject(true);
			}
		}
		
		if(viewMode == true)
		{
			GUI.Box(new Rect(Screen.width - 416,Screen.height - 74 - 90,164,40),string.Empty);
			GUI.Label(new Rect(Screen.width - 392,Screen.height - 162,Screen.width - 96,24),"Node Highlight: " + (int)nodeSpanPosition);
			// The slider runs from 0 to 100 and is truncated to an int span; 0 highlights only the
			// current node.
			nodeSpanPosition = GUI.HorizontalSlider(new Rect(Screen.width - 410,Screen.height - 142,150,24),nodeSpanPosition,0,100);
			if(nodeSpanPosition != prevNodeSpanPosition)
			{
				prevNodeSpanPosition = nodeSpanPosition;
				// The old span is kept so UnselectNode clears the range that was highlighted
				// before the slider moved, and only then is the new span selected.
				prevNodeSpan = nodeSpan;
				nodeSpan = (int)nodeSpanPosition;
				UnselectNode(currentIndex,prevNodeSpan);
				SelectNode(currentIndex);
			}
		}
	}

	void Update()
	{
		// Polling here lets SetCurrentIndex stay a plain assignment. The old index is cleared with
		// the current span before the new one is selected, and then recorded so this runs once per
		// change.
		if(currentIndex != prevCurrentIndex)
		{
			UnselectNode(prevCurrentIndex,nodeSpan);
			SelectNode(currentIndex);
			prevCurrentIndex = currentIndex;
		}
		
		if(Input.GetKeyUp(hideLeftKey) || Input.GetKeyUp(hideRightKey))
		{
			// test for key double tap
			if(Time.time - keyPressTime > doubleTapTime)
			{
				// is user hide display on
				if(userHideDisplay == true)
					userHideDisplay = false;
				else
					userHideDisplay = true;
			}

			// record the key press time
			keyPressTime = Time.time;			
		}
	}
	
	private void ViewNodesOn ()
	{
		// construct and empty object for nodes to be parented to
		if(nodeEmpty == null)
		{
			// Every node is parented here, so destroying this one object in DeleteNodes removes
			// all nodes at once.
			nodeEmpty = new GameObject();
			nodeEmpty.name = "OMS_Nodes";
		}
		  
		// rotation indicator, instantiate or enable rendering
		if(rotationIndicator == null)
		{
			rotationIndicator = (GameObject)Instantiate(Resources.Load("OMS_RotationIndicator"),new Vector3(0,0,0),Quaternion.identity);
			rotationIndicator.transform.localScale = new Vector3(rotationIndicatorScale,rotationIndicatorScale,rotationIndicatorScale);
		}
		else
			EnableRotationIndicator(true);

		viewMode = true;

		// declare variables for node placement
		Vector3 pos;
		Quaternion rot;
		
		// get the recorder component of this object
		OMS_Recorder recorder = GetComponent<OMS_Recorder>();
		
		// test for the recorder being present and enabled
		if(recorder != null && recorder.enabled == true)
		{
			// create nodes of the recorded positions and rotations, as well as the rotation indicator
			dataCount = recorder.GetDataCount();

			for(int i = 0; i < dataCount; i++)
			{
				// get values of the recorded object
				pos = recorder.GetDataPosition(i);
				rot = recorder.GetDataRotation(i);

				// instantiate the node
				InstantiateNode(i,pos,rot);

				// place the rotation indicator at the current node
				if(i == currentIndex)
				{
					// This sets the indicator's starting pose. Later moves come from SelectNode.
					rotationIndicator.transform.position = pos;
					rotationIndicator.transform.rotation = rot;
				}
			}
		}
	}
	
	private void InstantiateNode(int index, Vector3 position, Quaternion rotation)
	{
		// load prefab
		GameObject newNode = (GameObject)Instantiate(Resources.Load("OMS_Node"),position,rotation);
		// set scale
		newNode.transform.localScale = new Vector3(nodeScale,nodeScale,nodeScale);
		// set name
		newNode.name = "OMS_Node" + index;
		// set material
		newNode.renderer.material = unselectedMaterial;
		// parent to empty
		newNode.transform.parent = nodeEmpty.transform;
	}
	
	private void ViewNodesOff()
	{
		viewMode = false;
		
		// if the rotation indicator object exists, disable its rendering
		EnableRotationIndicator(false);
		
		// delete the nodes
		DeleteNodes();
	}
	
	// enable rendering of the rotation indicator
	private void EnableRotationIndicator(bool enabledStatus)
	{
		if(rotationIndicator != null)
		{
			// get an array of all the renderers on the rotation indicator and all child objects
			Renderer[] rotationRenderers = rotationIndicator.GetComponentsInChildren<Renderer>();

			// if the list was successful, enable the rendering of components
			if(rotationRenderers != null)
			{
				// This covers renderers on child objects too, so the whole indicator is shown or
				// hidden together.
				foreach(Renderer r in rotationRenderers)
					r.renderer.enabled = enabledStatus;
			}			
		}
	}

	// unselect a range of nodes in the span containing the current index
	private void UnselectNode (int index, int span)
	{
		int upperBound = 0;
		int lowerBound = 0;
		int i = 0;
		
		// first unselect the current node
		if(selectedNode != null)
			selectedNode.renderer.material = unselectedMaterial;
		
		// if not only the current index was requested
		if(span > 0)
		{
			// max index for selected nodes
			upperBound = index + span;
			
			// if the upper bound is in range
			if(upperBound < dataCount)
			{
				// start at the next node after the current one
				i = index + 1;
				// Both bounds are exclusive. For example, index 10 with span 3 covers 11 and 12
				// forward and 9 and 8 backward. A side whose bound falls outside 0 to dataCount -
				// 1 is skipped entirely.
				for(; i < upperBound; i++)
				{
					// try for an unselected node
					swappedForward = GameObject.Find("OMS_Node" + i);
					// if the node is valid
					if(swappedForward != null)
						swappedForward.renderer.material = unselectedMaterial;
				}				
			}
			
			// low bound for selected nodes
			lowerBound = index - span;
			
			// if the lower bound is in range
			if(lowerBound >= 0)
			{
				// start at the node before the current one
				i = index - 1;
				for(; i > lowerBound; --i)
				{
					// try for an unselected node
					swappedBackward = GameObject.Find("OMS_Node" + i);
					// if the node is valid
					if(swappedBackward != null)
						swappedBackward.renderer.material = unselectedMaterial;
				}				
			}	
		}
	}

	// select a range of nodes in the span containing the current index
	private void SelectNode (int index)
	{
		int upperBound = 0;
		int lowerBound = 0;
		int i = 0;

		// try to get a reference to the current node
		selectedNode = GameObject.Find("OMS_Node" + index);

		// if a node was found
		if(selectedNode != null)
		{
			// change material
			selectedNode.renderer.material = selectedMaterial;

			// center the rotation indicator
			rotationIndicator.transform.position = selectedNode.transform.position;
			// The indicator follows the highlighted node and stays where it was when no node with
			// that name exists.
			rotationIndicator.transform.rotation = selectedNode.transform.rotation;			
		}
		else
			// clear the reference
			selectedNode = null;
		
		// if not only the current index is being selected
		if(nodeSpan > 0)
		{
			// max index for selected nodes
			upperBound = index + nodeSpan;
			
			// if the upper bound is in range
			if(upperBound < dataCount)
			{
				// start at the next node after the current one
				i = index + 1;
				// Same exclusive bounds as in UnselectNode, so a select and an unselect with the
				// same index and span cover the same nodes.
				for(; i < upperBound; i++)
				{
					// try for an unselected node
					swappedForward = GameObject.Find("OMS_Node" + i);
					// if the node is valid
					if(swappedForward != null)
						swappedForward.renderer.material = selectedMaterial;
				}				
			}
			
			// low bound for selected nodes
			lowerBound = index - nodeSpan;
			
			// if the lower bound is in range
			if(lowerBound >= 0)
			{
				// start at the node before the current one
				i = index - 1;
				for(; i > lowerBound; --i)
				{
					// try for an unselected node
					swappedBackward = GameObject.Find("OMS_Node" + i);
					// if the node is valid
					if(swappedBackward != null)
						swappedBackward.renderer.material = selectedMaterial;
				}				
			}	
		}		
 	}

	// after instantiating nodes, delete them
	private void DeleteNodes()
	{
		// destroy the empty container, which also deletes its children objects
		Destroy(nodeEmpty);
		// Cleared so the next ViewNodesOn builds a new container instead of parenting nodes to a
		// destroyed object.
		nodeEmpty = null;
	}
	
	// hide the recorded object
	private void HidePlaybackObject(bool hide)
	{
		OMS_Recorder recorder = GetComponent<OMS_Recorder>();
		
		// test for the recorder being present and enabled
		if(recorder != null && recorder.enabled == true)
		{
			recorder.HidePlaybackObject(hide);
			// The flag only changes when a recorder is present and enabled, so the button label
			// keeps matching the recorder's state.
			playbackObjectHidden = hide;
		}
	}

	/// <summary> 
	/// Public Function: For current score playing, set node
	/// </summary>
	/// <param name="index">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void SetCurrentIndex(int index)
	{
		currentIndex = index;
	}
	
	/// <summary> 
	/// Public Function: Allow other script to reset and redraw the nodes
	/// </summary>
	/// <param name="count">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void ResetNodes(int count)
	{
		dataCount = count;
		
		// reset the nodes
		DeleteNodes();

		// if the viewer is waiting for nodes to be instance, do it now
		if(viewMode == true && dataCount > 0)
			ViewNodesOn();
	
		// show or hide controls
		if(dataCount == 0)
		{
			// With no data, the indicator is hidden and the panel closed, so no controls act on an
			// empty node set.
			EnableRotationIndicator(false);
			// stop viewing mode
			viewMode = false;
			// hide controls
			hidePanel = true;
		}
		else
		{
			// show controls
			hidePanel = false;			
		}
	}
}

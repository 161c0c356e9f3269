using UnityEngine;

public class LoadingScreenRandomizer : MonoBehaviour {
	
	public string splashScreen;
	public string [] loadingImages;
	private int randomIndex;
	private int nextRandomIndex;
	// Use this for initialization
	void Start () {
		guiTexture.texture = Resources.Load(splashScreen, typeof(Texture)) as Texture;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKey (KeyCode.Escape))
						Application.LoadLevel (Application.loadedLevel);
	}

	void OnDestroy(){
		Resources.UnloadUnusedAssets ();
	}
}

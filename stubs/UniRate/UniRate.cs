// Stand-in for the UniRate plug-in (asks the player to rate the app in the store). No dialog or
// store here: the prompt is printed, and "rate" prints the store page it would open.
using UnityEngine;

public class UniRate : MonoBehaviour
{
	public string storeURL = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID";

	/// <summary>The one UniRate object, made (and kept across loads) on first use.</summary>
	public static UniRate Instance
	{
		get
		{
			UniRate instance = FindObjectOfType(typeof(UniRate)) as UniRate;
			if (instance == null)
			{
				GameObject go = new GameObject("UniRate");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<UniRate>();
			}
			return instance;
		}
	}

	public void PromptIfNetworkAvailable()
	{
		Debug.Log("UniRate: asks the player to rate the game (no network check or dialog here)");
	}

	void UniRateUserWantToRate()
	{
		Application.OpenURL(storeURL);
	}
}

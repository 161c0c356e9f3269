/*
 * Calls DontDestroyOnLoad in Awake, so its game object survives every later scene load.
 */
using UnityEngine;

public class MakePeristent : MonoBehaviour {

	void Awake(){
		DontDestroyOnLoad (this.gameObject);
	}
}

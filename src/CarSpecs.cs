/*
 * Holds per-car values set in the inspector: an engine layout and an engine description string.
 */
using UnityEngine;

public class CarSpecs : MonoBehaviour {

	public enum Layouts{
		Front_engine,
		Rear_engine,
		Middle_engine
	}

	public Layouts layout;
	public string engine;
}

/*
 * Sets passed when a collider leaves this trigger, unless a linked WrongDirectionChecker reports
 * wrong-way driving at that moment; nothing here resets it.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour {

	[HideInInspector]
	public WrongDirectionChecker wrongDirectionChecker;
	public bool passed;

	void OnTriggerExit(){
		if(wrongDirectionChecker != null){
			if(!wrongDirectionChecker.wrongDirection){
				passed =true;
			}
		}
		else
		{
			passed =true;
		}
	}
	

}

using UnityEngine;

public class PlayerControllerScript : MonoBehaviour {

	public float maxResistance = 100;
	public float maxSpeedRunning = 1;

	public void setMaxResistance(float r){
		maxResistance = r;
	}

	public void setMaxSpeedRunning(float s){
		maxSpeedRunning = s;
	}
}

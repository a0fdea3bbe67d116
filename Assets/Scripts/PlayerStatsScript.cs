using UnityEngine;

public class PlayerStatsScript : MonoBehaviour {

	public float maxHealth = 100;
	public int pocketDots;

	public void setMaxHealth(float h){
		maxHealth = h;
	}

	public int getPocketDots(){
		return(pocketDots);
	}

	public void removePocketDots(uint n){
		pocketDots -= (int)n;
	}
}

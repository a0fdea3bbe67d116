using UnityEngine;

public class WeaponControllerScript : MonoBehaviour {

	public int maxEnergy = 100;

	public void setMaxEnergy(int e){
		maxEnergy = e;
	}
}

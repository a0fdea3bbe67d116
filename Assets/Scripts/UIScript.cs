using UnityEngine;
using UnityEngine.UI;

public class UIScript : MonoBehaviour {

	public void setBankPocketDots(string s){
		GameObject.Find("BankText").GetComponent<Text>().text = s;
	}
}

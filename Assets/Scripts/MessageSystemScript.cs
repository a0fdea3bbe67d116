using UnityEngine;
using UnityEngine.UI;

public class MessageSystemScript : MonoBehaviour {

	public class Message {
		public string text;
		public Texture2D icon;
	}

	public Texture2D[] icons;
	float hideTime = -1;

	public Texture2D getIconByID(int id){
		return(icons[id]);
	}

	public Message makeMessage(string text, Texture2D icon){
		Message m = new Message();
		m.text = text;
		m.icon = icon;
		return(m);
	}

	// The text shows at once and counts as showing for delay + time seconds.
	public void showMessage(Message m, int delay, int time){
		GetComponent<Text>().text = m.text;
		GetComponent<RawImage>().texture = m.icon;
		hideTime = Time.time + delay + time;
	}

	public bool isShowingMessage(){
		return(Time.time < hideTime);
	}
}

/*
 * Loads a player's attribute values and bank balance from a web server by nickname and passes them
 * to sibling components on the same GameObject. Start fills the attributes array with defaults,
 * reads the nick from the GameManager object, waits for the attribute request, applies the four
 * values, then reads the bank for the UI. The attributes array is shared state: the read coroutine
 * overwrites it and the setters copy entries out to PlayerStatsScript, WeaponControllerScript and
 * PlayerControllerScript. saveBank merges pocket dots into the server's bank total, then rereads
 * the bank.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class PlayerManagerScript : MonoBehaviour {	
	
/* Variables */
	private WWW www;
	private string nick;
	
	private int[] attributes;
	
	/// <summary>
	/// Positions within attributes, matching the order of the comma-separated values the server
	/// returns.
	/// </summary>
	private int MAXHEALTH_ATTRIBUTES_INDEX = 0;
	private int MAXENERGY_ATTRIBUTES_INDEX = 1;
	private int MAXRESISTANCE_ATTRIBUTES_INDEX = 2;
	private int MAXSPEED_ATTRIBUTES_INDEX = 3;
	
	private string URL_read_attributes = "http://www.gameserver.example/unity/Dotalypse/attributes.php";
	private string URL_read_bank = "http://www.gameserver.example/unity/Dotalypse/readbank.php";
	private string URL_save_bank = "http://www.gameserver.example/unity/Dotalypse/savebank.php";
	private string URL_read_upgrades = "http://www.gameserver.example/unity/Dotalypse/upgrades.php";
	
	private string dbhash = "YOUR_DB_HASH";

/* Functions */
	public virtual void setMaxHealth() {
		GetComponent<PlayerStatsScript>().setMaxHealth(attributes[MAXHEALTH_ATTRIBUTES_INDEX]);
	}
	
	public virtual void setMaxEnergy() {
		GetComponent<WeaponControllerScript>().setMaxEnergy(attributes[MAXENERGY_ATTRIBUTES_INDEX]);
	}
	
	public virtual void setMaxResistance() {
		GetComponent<PlayerControllerScript>().setMaxResistance(attributes[MAXRESISTANCE_ATTRIBUTES_INDEX]);
	}
	
	public virtual void setMaxSpeed() {
		GetComponent<PlayerControllerScript>().setMaxSpeedRunning(attributes[MAXSPEED_ATTRIBUTES_INDEX]);	
	}
	
	/// <summary>
	/// Each _DB variant waits for a fresh server read before applying its one value.
	/// </summary>
	public virtual IEnumerator setMaxHealth_DB() {
		yield return StartCoroutine("COReadAttributes_DB");
		GetComponent<PlayerStatsScript>().setMaxHealth(attributes[MAXHEALTH_ATTRIBUTES_INDEX]);
	}	
	
	public virtual IEnumerator setMaxEnergy_DB() {
		yield return StartCoroutine("COReadAttributes_DB");
		GetComponent<WeaponControllerScript>().setMaxEnergy(attributes[MAXENERGY_ATTRIBUTES_INDEX]);
	}
	
	public virtual IEnumerator setMaxResistance_DB() {
		yield return StartCoroutine("COReadAttributes_DB");
		GetComponent<PlayerControllerScript>().setMaxResistance(attributes[MAXRESISTANCE_ATTRIBUTES_INDEX]);
	}
	
	public virtual IEnumerator setMaxSpeed_DB() {
		yield return StartCoroutine("COReadAttributes_DB");
		GetComponent<PlayerControllerScript>().setMaxSpeedRunning(attributes[MAXSPEED_ATTRIBUTES_INDEX]);
	}
	
	public virtual void setAttributes() {
		setMaxHealth();
		setMaxEnergy();
		setMaxResistance();
		setMaxSpeed();
	}
	
	public virtual void setUpgrades() {
		
	}
	
	
	public virtual IEnumerator COReadAttributes_DB() {
		WWWForm form = new WWWForm();
		
		form.AddField("db_nick", this.nick);
				
		WWW w = new WWW (URL_read_attributes, form);
		yield return w;
	
		if (!string.IsNullOrEmpty(w.error)) Debug.Log (w.error);
		else {	
			// The values fill attributes in order, so "150,120,80,2" gives health 150, energy 120,
			// resistance 80, speed 2; on error the existing values stay.
			string[] s = w.text.Split(',');
			for (int i = 0;i<s.Length;i++) attributes[i] = int.Parse(s[i]);
			
				
		}
		
		w.Dispose();		
	}
	
	public virtual IEnumerator COReadBank_DB() {
		WWWForm form = new WWWForm();
		
		form.AddField("db_nick", this.nick);
				
		WWW w = new WWW (URL_read_bank, form);
		yield return w;
	
		if (!string.IsNullOrEmpty(w.error)) Debug.Log (w.error);
		else {	
			GetComponent<UIScript>().setBankPocketDots(w.text);		
		}
		
		w.Dispose();
	}
	
	public virtual void COReadUpgrades_DB() {
	}
	
	private IEnumerator COSaveBank_DB() {
		WWWForm form = new WWWForm();
		
		form.AddField("db_nick", this.nick);
				
		// Reads the current bank total first so the save can post the sum rather than overwrite
		// it.
		WWW w = new WWW (URL_read_bank, form);
		yield return w;
	
		if (!string.IsNullOrEmpty(w.error)) { Debug.Log (w.error); w.Dispose(); }
		else {	
			int bankpd = int.Parse(w.text);
			w.Dispose();
			
			form = new WWWForm();
			form.AddField("db_nick", this.nick);
			// Example: 30 pocket dots with a bank of 200 posts 230.
			form.AddField("db_pocketdots", GetComponent<PlayerStatsScript>().getPocketDots() + bankpd);			
			w = new WWW (URL_save_bank, form);
			yield return w;
			if (!string.IsNullOrEmpty(w.error)) Debug.Log (w.error);
			else {
				// Only a reply containing "1" clears the pocket, so a failed save keeps the dots
				// on the player.
				if(w.text.Contains("1"))
				{
					if(!GameObject.Find("MessageSystem").GetComponent<MessageSystemScript>().isShowingMessage())
						GameObject.Find("MessageSystem").GetComponent<MessageSystemScript>().showMessage(GameObject.Find("MessageSystem").GetComponent<MessageSystemScript>().makeMessage("PocketDots Saved !",GameObject.Find("MessageSystem").GetComponent<MessageSystemScript>().getIconByID(6)),0,7);
					// Removes the full current pocket amount, leaving zero dots after a confirmed
					// save.
					GetComponent<PlayerStatsScript>().removePocketDots((uint)GetComponent<PlayerStatsScript>().getPocketDots());		
				}
			}
			
			w.Dispose();
		}		
	}
	
	public virtual IEnumerator saveBank() {
		// The bank is reread after saving so the UI shows the new total.
		yield return StartCoroutine("COSaveBank_DB");
		yield return StartCoroutine("COReadBank_DB");
	}
	
	public virtual IEnumerator Start() {
		// Defaults are set before the request because the array must exist for parsing and is kept
		// as-is if the request fails.
		attributes = new int[4];
		attributes[MAXHEALTH_ATTRIBUTES_INDEX] = 100;
		attributes[MAXENERGY_ATTRIBUTES_INDEX] = 100;
		attributes[MAXRESISTANCE_ATTRIBUTES_INDEX] = 100;
		attributes[MAXSPEED_ATTRIBUTES_INDEX] = 1;
		
		// nick must be set before any request, since every form sends it as db_nick.
		nick = GameObject.Find("GameManager").GetComponent<GameManager>().getUser();
		
		yield return StartCoroutine("COReadAttributes_DB");
		setAttributes();
		setUpgrades();
		yield return StartCoroutine("COReadBank_DB");
	}
	
		
}

/*
 * Keeps game-wide state that survives scene loads: difficulty, weapon selections, respawn point,
 * current score and the logged-in nick. It drives the five-panel main menu and the in-game HUD,
 * and talks to a web backend through coroutines that post forms and read plain-text replies.
 * Account flow starts from UI handlers such as newGame or registerUser, which validate the input
 * fields, copy them into private fields and start a coroutine. On a successful login it fetches
 * the unlocked and upgraded weapon flags in parallel and loads "lvl1". Highscores are read,
 * compared and updated through the same coroutine pattern, with results shown in named UI texts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Start to this component.
	/// </summary>
	private static GameManager instance;
	public Transform player;
	public int difficulty=3;
	/// <summary>
	/// Three slots, filled in Start with 0, 1, 0 until setPrimarySelection swaps in the caller's
	/// array.
	/// </summary>
	private int[] _primaryselection;
	/// <summary>
	/// Three slots, each set to 8 in Start; setSecondarySelection swaps in the caller's array.
	/// </summary>
	private int[] _secondaryselection;
	private int _specialselection;
	public Transform playerinstance;
	public Vector3 playerrespawnposition;
	public int score;
	/// <summary>
	/// Set only when the matching download succeeds; together with the next flag it lets callers
	/// poll whether the weapon arrays are ready.
	/// </summary>
	private bool STATUS_unlocked_weapons_loaded;
	private bool STATUS_upgraded_weapons_loaded;
	/// <summary>
	/// Replaced with a new array sized to the server reply on each successful fetch, so its length
	/// follows the server and not the inspector.
	/// </summary>
	public bool[] unlocked_weapons;
	public bool[] upgraded_weapons;

	/// <summary>
	/// Login, registration, code generation, code submission and password change all post to this
	/// endpoint, told apart by the auth_method field.
	/// </summary>
	public string URL_auth="http://www.game-server.example/unity/Dotalypse/auth.php";
	public string URL_weaponmanager="http://www.game-server.example/unity/Dotalypse/weaponmanager.php";
	public string URL_highscore="http://www.game-server.example/unity/Dotalypse/score.php";
	public string URL_updatehighscore="http://www.game-server.example/unity/Dotalypse/updatescore.php";
	public string URL_gethighscorelist="http://www.game-server.example/unity/Dotalypse/showhighscoresunity.php";
	/// <summary>
	/// Sent as db_hash with every request to the backend.
	/// </summary>
	public string dbhash="YOUR_DB_HASH";
	public InputField nickUI;
	public InputField mailUI;
	public InputField passUI;
	public InputField rpassUI;
	public InputField codeUI;
	public Text msgUI;
	string nick;
	string mail;
	string pass;
	string code;
	WWW www;
	/// <summary>
	/// Holds the raw text of the last successful highscore reply; COcheckScore resets it to null so
	/// a failed request can be told apart from an old value.
	/// </summary>
	public string tmpform;
	/// <summary>
	/// When set, Start fills nick and pass with fixed test values so requests can be made without
	/// the login form.
	/// </summary>
	public bool devmode;
	/// <summary>
	/// Sets the default weapon selections and keeps this object alive across scene loads, so the
	/// state and any running coroutines persist. If a Player already exists, the main menu panel is
	/// hidden.
	/// </summary>
	void Start () {
		_primaryselection = new int[3];
		_primaryselection[0] = 0;
		_primaryselection[1] = 1;
		_primaryselection[2] = 0;

		_secondaryselection = new int[3];
		_secondaryselection[0] = 8;
		_secondaryselection[1] = 8;
		_secondaryselection[2] = 8;

		_specialselection = 13;
		instance=this;
		score=0;
		DontDestroyOnLoad(this.gameObject);
		if(GameObject.Find("Player")){showMainMenuPanel(false);}
		if(devmode){nick="test";pass="test";}
	}

	void Update () {
	
	}

	public void changeAmbientIntensity(){
		// Reads the slider by name each call, so an object named "AmbientSlider" with a Slider
		// component must exist when this runs.
		RenderSettings.ambientIntensity = GameObject.Find("AmbientSlider").GetComponent<Slider>().value;
	}

	public string getUser(){
		return(nick);
	}

	public void setPlayerInstance(Transform p){
			playerinstance=p;
	}
	
	public Transform getPlayerInstance(){
		return(playerinstance);
	}

	public int getDifficulty(){
		return(difficulty);
	}

	public void setDifficulty(int d){
		difficulty=d;
	}


	/// <summary>
	/// Stores the given array itself, so later changes the caller makes to it are seen here.
	/// </summary>
	public void setPrimarySelection(int[] primaryselection){
		_primaryselection = primaryselection;
	}

	public void setSecondarySelection(int[] secondaryselection){
		_secondaryselection = secondaryselection;
	}

	public void setSpecialSelection(int specialselection){
		_specialselection = specialselection;
	}

	public int []getPrimarySelection(){
		return _primaryselection;
	}
	
	public int []getSecondarySelection(){
		return _secondaryselection;
	}
	
	public int getSpecialSelection(){
		return _specialselection;
	}



	void enableUI(){
		// Activates every direct child of "UserInterface", then enables the HUD image and text
		// components by name; each name must resolve or Find returns null.
		int numHijos = GameObject.Find("UserInterface").transform.GetChildCount();
		for(int i=0; i<numHijos; i++){
			GameObject.Find("UserInterface").transform.GetChild(i).gameObject.active = true;
		}
		GameObject.Find("SpawnPointsImage").GetComponent<RawImage>().enabled = true;
		GameObject.Find("NSpawnPointsImage").GetComponent<RawImage>().enabled = true;
		GameObject.Find("NSpawnPointsText").GetComponent<Text>().enabled = true;
		GameObject.Find("HighScoreText").GetComponent<Text>().enabled = true;
		GameObject.Find("ScoreText").GetComponent<Text>().enabled = true;
	}


	void OnLevelWasLoaded(int level){
		// Only the scene with build index 1 gets its HUD switched on.
		if(level==1){enableUI();}
	}


	/// <summary>
	/// MainMenu's first five children are used as panels, in order: main, highscore, game over,
	/// difficulty, statistics. Each show method turns off the other four and sets its own to b, so
	/// passing false hides all five.
	/// </summary>
	public void showHighscoreMenu(bool b){
		GameObject.Find("MainMenu").transform.GetChild(0).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(1).gameObject.active = b;
		GameObject.Find("MainMenu").transform.GetChild(2).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(3).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(4).gameObject.active = false;
	}
	public void showMainMenuPanel(bool b){
		GameObject.Find("MainMenu").transform.GetChild(0).gameObject.active = b;
		GameObject.Find("MainMenu").transform.GetChild(1).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(2).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(3).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(4).gameObject.active = false;
	}
	public void showGameOverMenu(bool b){
		GameObject.Find("MainMenu").transform.GetChild(0).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(1).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(2).gameObject.active = b;
		GameObject.Find("MainMenu").transform.GetChild(3).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(4).gameObject.active = false;
	}

	public void showDifficultyMenu(bool b){
		GameObject.Find("MainMenu").transform.GetChild(0).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(1).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(2).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(3).gameObject.active = b;
		GameObject.Find("MainMenu").transform.GetChild(4).gameObject.active = false;
	}

	public void showStatisticsMenu(bool b){
		GameObject.Find("MainMenu").transform.GetChild(0).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(1).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(2).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(3).gameObject.active = false;
		GameObject.Find("MainMenu").transform.GetChild(4).gameObject.active = b;
	}
	/// <summary>
	/// Ground-plane position with y fixed at 0; for example (4, 7) gives (4, 0, 7).
	/// </summary>
	public void setRespawnPosition(int x, int z){
		playerrespawnposition=new Vector3(x,0,z);
	}

	public Vector3 getRespawnPosition(){
		return(playerrespawnposition);
	}


	/// <summary>
	/// Spawns only if no object named "Player" exists. Renaming the clone to "Player" keeps this
	/// check and the one in Start working, since Instantiate adds "(Clone)" to the name.
	/// </summary>
	public void respawnPlayer(){
		if(!GameObject.Find("Player")){
			Transform tmpTransform = Instantiate(	player,	playerrespawnposition,Quaternion.identity) as Transform;
			tmpTransform.name="Player";
			tmpTransform.transform.position=playerrespawnposition;
		}
		// Hides the difficulty panel (child 3) once the player is in the scene.
		if(GameObject.Find("MainMenu").transform.GetChild(3).gameObject.active){
		GameObject.Find("MainMenu").transform.GetChild(3).gameObject.active = false;
		}
	}


	public bool isUnlockedWeaponsLoaded(){return(STATUS_unlocked_weapons_loaded);}
	public bool isUpgradedWeaponsLoaded(){return(STATUS_upgraded_weapons_loaded);}
	public bool[] getUnlockedWeapons(){
		return(unlocked_weapons);
	}

	
	public int getUnlockedWeaponsLength(){
		return(unlocked_weapons.Length);
	}
	/// <summary>
	/// Index must be within the array sized by the last unlocked-weapons reply.
	/// </summary>
	public void setUnlockedWeapons(int index, bool b){
		unlocked_weapons[index]=b;
	}

	public void setTempScore(int s){
		score = s;
	}

	/// <summary>
	/// Starts the compare-and-update chain; the result arrives later, not before this method
	/// returns.
	/// </summary>
	public void checkScore(){
		StartCoroutine(COcheckScore());
	}

	IEnumerator COcheckScore(){
		tmpform=null;
		// Waits for the highscore request to finish. tmpform stays null if it failed, which skips
		// the comparison.
		yield return StartCoroutine(COgetHighscore());
		if(tmpform!=null && score > int.Parse(tmpform)){
			updateHighscore(score);
			// Set to -1 after starting the upload, so a repeat check does not resend the same
			// score against any stored highscore of -1 or more.
			score=-1;
		}
	}

	IEnumerator COgetHighscore(){
		WWWForm form = new WWWForm();
		form.AddField("db_hash",dbhash);
		form.AddField("login_nick",nick);
		WWW www = new WWW(URL_highscore, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)){
			Debug.Log(www.error);
		}else{
			// The reply is taken to be the bare score text, which COcheckScore parses as an int.
			tmpform = www.text;
			GameObject.Find("HighScoreText").GetComponent<Text>().text="Highscore: "+www.text;
		}
		www.Dispose();
	}

	public void exitGame(){
		Application.Quit();
	}


	IEnumerator COgetHighscoreList(){
		WWWForm form = new WWWForm();
		form.AddField("db_hash",dbhash);
		WWW www = new WWW(URL_gethighscorelist, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)){
			Debug.Log(www.error);
		}else{
		// The reply is read as alternating name and score values, such as "ann,40,bob,25", giving
		// two rows.
		string[] tmp = www.text.Split(new Char[] { ',' });

		GameObject.Find("NameContent").GetComponent<Text>().text="";
		GameObject.Find("ScoreContent").GetComponent<Text>().text="\n";
		
		// Stepping by two and stopping before the last element means an odd trailing value is
		// ignored; "ann,40,bob" shows only ann and 40.
		for(int x=0;x < tmp.Length-1; x+=2){
			GameObject.Find("NameContent").GetComponent<Text>().text+= tmp[x]+"\n";
			GameObject.Find("ScoreContent").GetComponent<Text>().text+= tmp[x+1]+"\n";
		}
			
		}
		www.Dispose();
	}
	public void getHighscoreList(){
		StartCoroutine(COgetHighscoreList());
	}
	public string getHighscore(){
		// A coroutine runs only up to its first yield before returning here, so this gives the
		// value from an earlier reply, or null if none has arrived yet.
		StartCoroutine(COgetHighscore());
		return(tmpform);
	}

	IEnumerator COupdateHighscore(string s){
		WWWForm form = new WWWForm();
		form.AddField("db_hash",dbhash);
		form.AddField("login_nick",nick);
		form.AddField("score",s);
		WWW www = new WWW(URL_updatehighscore, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)){
			Debug.Log(www.error);
		}else{Debug.Log("NEW HIGHSCORE");
		}
		www.Dispose();
	}
	public void updateHighscore(int s){
		StartCoroutine(COupdateHighscore(s.ToString()));
	}


	/// <summary>
	/// Tests are made in this order on substrings, so the first match wins: "10" yields false
	/// because "0" is found before "1", and text with none of the markers yields false.
	/// </summary>
	bool convertStringToBool(string s){
		if(s.Contains("0")){return(false);}
		if(s.Contains("1")){return(true);}
		if(s.Contains("false")){return(false);}
		if(s.Contains("true")){return(true);}
		if(s.Contains("False")){return(false);}
		if(s.Contains("True")){return(true);}
		return(false);
	}

	IEnumerator COGetUnlocked(){
		WWWForm form = new WWWForm();
		form.AddField("db_hash",dbhash);
		form.AddField("db_nick",nick);
		form.AddField("db_method","getUnlockedWeapons");
		WWW www = new WWW(URL_weaponmanager, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)){
			msgUI.text=www.error;
		}else{
			
			// Each comma-separated entry becomes one flag; "1,0,1" gives {true, false, true}.
			string[] tmp = www.text.Split(new Char[] { ',' });
			unlocked_weapons= new bool[tmp.Length];
			for(int x=0;x < tmp.Length; x++){
				unlocked_weapons[x]=convertStringToBool(tmp[x]);
			}
			STATUS_unlocked_weapons_loaded=true;
		}
		www.Dispose();
	}

	IEnumerator COGetUpgraded(){
		WWWForm form = new WWWForm();
		form.AddField("db_hash",dbhash);
		form.AddField("db_nick",nick);
		form.AddField("db_method","getUpgradedWeapons");
		WWW www = new WWW(URL_weaponmanager, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)){
			msgUI.text=www.error;
		}else{
			
			string[] tmp = www.text.Split(new Char[] { ',' });
			upgraded_weapons= new bool[tmp.Length];
			for(int x=0;x < tmp.Length; x++){
				upgraded_weapons[x]=convertStringToBool(tmp[x]);
			}
			STATUS_upgraded_weapons_loaded=true;
		}
		www.Dispose();
	}

	/// <summary>
	/// Both requests run at the same time and finish in either order; each sets its own loaded
	/// flag.
	/// </summary>
	void COGetUnlockedUpgraded(){
		StartCoroutine(COGetUnlocked());
		StartCoroutine(COGetUpgraded());
	}


	IEnumerator COLogin(){
		WWWForm form = new WWWForm();
		form.AddField("db_hash",dbhash);
		form.AddField("auth_user",nick);
		form.AddField("auth_pass",pass);
		form.AddField("auth_method","method_login");
		WWW www = new WWW(URL_auth, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)){
			msgUI.text=www.error;
			Debug.Log(www);
		}else if(www.text.Contains("0")){
			msgUI.text="Login Successful!";
			if(nick.Equals("SampleNick")){msgUI.text="ERROR DE MATCHMAKING";}
			// The weapon downloads keep running after the level change because this object is kept
			// alive by DontDestroyOnLoad.
			COGetUnlockedUpgraded();
			Application.LoadLevel("lvl1");
		}else if(www.text.Contains("-1")){
			msgUI.text="Invalid HashCode.";
		}else if(www.text.Contains("-2")){
			msgUI.text="User or password incorrect.";
		}else{
			msgUI.text=www.text;
		}
		www.Dispose();
	}

	/// <summary>
	/// Login entry point. Only emptiness is checked here; the credentials are judged by the server
	/// reply in COLogin.
	/// </summary>
	public void newGame(){
		if(nickUI.text.Equals(string.Empty) || passUI.text.Equals(string.Empty) ){
			msgUI.text="Nick or Password can't be empty";
		}else{
			nick=nickUI.text;
			pass=passUI.text;
			StartCoroutine(COLogin());
		}
	}

	public void startNewLevel(){
		showMainMenuPanel(true);
		Application.LoadLevel("lvl1");
	}

	public void continueNextLevel(){
		Application.LoadLevel("lvl1");
	}




	/// <summary>
	/// First step of password recovery. It asks the server to issue a code for the stored mail,
	/// then reports the reply code in msgUI.
	/// </summary>
	IEnumerator COGenerateCode(){
		WWWForm form = new WWWForm();
		form.AddField("db_hash",dbhash);
		form.AddField("auth_mail",mail);
		form.AddField("auth_method","method_gencode");
		WWW www = new WWW(URL_auth, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)){
			msgUI.text=www.error;
		}else{Debug.Log(www.text);
			if(www.text.Contains("0")){
				msgUI.text="Check your Email inbox and enter the code below";
			}else if(www.text.Contains("-5")){
				msgUI.text="Mail doesn't exist";
			}else{msgUI.text="Unknown error";}
		}
		www.Dispose();
	}
	
	/// <summary>
	/// Second step of recovery: checks the mail and code pair with the server before a new password
	/// is accepted.
	/// </summary>
	IEnumerator COSubmitCode(){
		WWWForm form = new WWWForm();
		form.AddField("db_hash",dbhash);
		form.AddField("auth_mail",mail);
		form.AddField("auth_code",code);
		form.AddField("auth_method","method_subcode");
		WWW www = new WWW(URL_auth, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)){
			msgUI.text=www.error;
		}else{
			if(www.text.Contains("0")){
				msgUI.text="Enter your new password!";
			}else if(www.text.Contains("-7")){
				msgUI.text="This code doesn't work with that Email";
			}else if(www.text.Contains("-5")){
				msgUI.text="This Email doesn't exist";
			}else{msgUI.text="Unknown error";}
		}
		www.Dispose();
	}

	/// <summary>
	/// Final step of recovery. The mail and code are sent along with the new password, so the
	/// server can check the pair again.
	/// </summary>
	IEnumerator COChangePassword(){
		WWWForm form = new WWWForm();
		form.AddField("db_hash",dbhash);
		form.AddField("auth_mail",mail);
		form.AddField("auth_code",code);
		form.AddField("auth_pass",pass);
		form.AddField("auth_method","method_changepass");
		WWW www = new WWW(URL_auth, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)){
			msgUI.text=www.error;
		}else{
			if(www.text.Contains("0")){
				msgUI.text="Password changed correctly!";
			}else if(www.text.Contains("-7")){
				msgUI.text="This code doesn't work with that Email";
			}else if(www.text.Contains("-5")){
				msgUI.text="This Email doesn't exist";
			}else if(www.text.Contains("-3")){
				msgUI.text="Password too short!";
			}else{msgUI.text="Unknown error";}
		}
		www.Dispose();
	}


	/// <summary>
	/// The server codes run from -1 to -6 and map to messages here; the "0" test comes first, as in
	/// COLogin.
	/// </summary>
	IEnumerator CORegister(){
		WWWForm form = new WWWForm();
		form.AddField("db_hash",dbhash);
		form.AddField("auth_user",nick);
		form.AddField("auth_mail",mail);
		form.AddField("auth_pass",pass);
		form.AddField("auth_method","method_register");
		WWW www = new WWW(URL_auth, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)){
			msgUI.text=www.error;
		}else{
			if(www.text.Contains("0")){
				msgUI.text="Registration Successful!";
			}else if(www.text.Contains("-1")){
				msgUI.text="User already exists";
			}else if(www.text.Contains("-2")){
				msgUI.text="Mail already exists";
			}else if(www.text.Contains("-3")){
				msgUI.text="Password too short";
			}else if(www.text.Contains("-4")){
				msgUI.text="Invalid HashCode";
			}else if(www.text.Contains("-5")){
				msgUI.text="DB error";
			}else if(www.text.Contains("-6")){
				msgUI.text="Username too short";
			}else{msgUI.text="Unknown error";}
		}
		www.Dispose();
	}

	/// <summary>
	/// Client-side checks run in order (all three fields present, password at least 4 characters,
	/// repeat matches) and only the first failure is shown.
	/// </summary>
	public void registerUser(){
		if(nickUI.text.Equals(string.Empty) || passUI.text.Equals(string.Empty) || mailUI.text.Equals(string.Empty) ){
			msgUI.text="Username, mail or Password can't be empty";
		}else if(passUI.text.Length < 4){
			msgUI.text="Password too short";
		}else if(!passUI.text.Equals(rpassUI.text)){
			msgUI.text="Passwords don't match!";
		}else{
			nick=nickUI.text;
			pass=passUI.text;
			mail=mailUI.text;
			StartCoroutine(CORegister());
		}
	}

	public void generateCode(){
		if(mailUI.text.Equals(string.Empty)){
			msgUI.text="Enter your Email address to send you a code.";
		}else{
			mail=mailUI.text;
			StartCoroutine(COGenerateCode());
		}
	}
	public void submitCode(){
		if(mailUI.text.Equals(string.Empty) || codeUI.text.Equals(string.Empty)){
			msgUI.text="Enter your Email address and the received code.";
		}else{
			mail=mailUI.text;
			code=codeUI.text;
			StartCoroutine(COSubmitCode());
		}
	}
	/// <summary>
	/// Uses the same password checks as registerUser, then copies mail, code and password into the
	/// fields the change request reads.
	/// </summary>
	public void changePassword(){
		if(passUI.text.Equals(string.Empty) || mailUI.text.Equals(string.Empty) ){
			msgUI.text="Mail or Password can't be empty";
		}else if(passUI.text.Length < 4){
			msgUI.text="Password too short";
		}else if(!passUI.text.Equals(rpassUI.text)){
			msgUI.text="Passwords don't match!";
		}else{
			mail=mailUI.text;
			code=codeUI.text;
			pass=passUI.text;
			StartCoroutine(COChangePassword());
		}
	}


}

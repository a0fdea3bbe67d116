using UnityEngine;
using UnityEngine.UI;

// The game's two scenes, built and wired as the editor would.
public static class Scenes {

	public static int build(string scene){
		if(scene == "menu"){
			GameObject prefab = new GameObject("Player");
			Engine.scene.Remove(prefab);
			prefab.AddComponent<PlayerManagerScript>();
			prefab.AddComponent<PlayerStatsScript>();
			prefab.AddComponent<WeaponControllerScript>();
			prefab.AddComponent<PlayerControllerScript>();
			prefab.AddComponent<UIScript>();

			GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
			gm.player = prefab.transform;
			gm.nickUI = new GameObject("nickUI").AddComponent<InputField>();
			gm.mailUI = new GameObject("mailUI").AddComponent<InputField>();
			gm.passUI = new GameObject("passUI").AddComponent<InputField>();
			gm.rpassUI = new GameObject("rpassUI").AddComponent<InputField>();
			gm.codeUI = new GameObject("codeUI").AddComponent<InputField>();
			gm.msgUI = new GameObject("msgUI").AddComponent<Text>();
			return 0;
		}
		Transform menu = new GameObject("MainMenu").transform;
		string[] panels = { "MainMenuPanel", "HighscorePanel", "GameOverPanel", "DifficultyPanel", "StatisticsPanel" };
		for(int i = 0; i < panels.Length; i++){
			child(menu, panels[i]).active = i == 0;
		}
		child(menu.GetChild(1), "NameContent").AddComponent<Text>();
		child(menu.GetChild(1), "ScoreContent").AddComponent<Text>();

		Transform ui = new GameObject("UserInterface").transform;
		foreach(string name in new string[] { "SpawnPointsImage", "NSpawnPointsImage", "NSpawnPointsText", "HighScoreText", "ScoreText" }){
			GameObject hud = child(ui, name);
			hud.active = false;
			Behaviour b = name.EndsWith("Image") ? (Behaviour)hud.AddComponent<RawImage>() : hud.AddComponent<Text>();
			b.enabled = false;
		}
		new GameObject("AmbientSlider").AddComponent<Slider>().value = 1;
		new GameObject("BankText").AddComponent<Text>();

		GameObject messages = new GameObject("MessageSystem");
		messages.AddComponent<Text>();
		messages.AddComponent<RawImage>();
		Texture2D[] icons = new Texture2D[7];
		for(int i = 0; i < icons.Length; i++){
			icons[i] = new Texture2D();
			icons[i].name = "icon" + i;
		}
		messages.AddComponent<MessageSystemScript>().icons = icons;
		return 1;
	}

	static GameObject child(Transform parent, string name){
		GameObject o = new GameObject(name);
		o.transform.SetParent(parent);
		return o;
	}
}

using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each of the game's jobs, played through the start's scenes as a user types them,
// against the game server stand-in on a free loopback port, reached as the game's http proxy.
public class JobTests : IClassFixture<JobTests.Server> {

	public class Server : IDisposable {
		/// <summary>
		/// Port 0 lets the OS pick a free port. Logging is held at Warning so test output stays
		/// readable.
		/// </summary>
		WebApplication app = GameServer.build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });

		public Server() {
			app.StartAsync().Wait();
			HttpClient.DefaultProxy = new WebProxy(app.Urls.First());
		}

		public void Dispose() { app.StopAsync().Wait(); }
	}

	/// <summary>
	/// xUnit builds a new instance for every test, so each test starts from freshly loaded scenes.
	/// The one server is shared by the whole class, so accounts stay in GameServer.accounts across
	/// tests, and every test registers a nick of its own.
	/// </summary>
	public JobTests(Server server) { Game.load(); }

	static void play(params string[] lines) { foreach (string line in lines) Game.act(line); }
	static string text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
	static T find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
	static GameManager gm { get { return find<GameManager>("GameManager"); } }

	static void register(string nick, string mail, string pass, string rpass) {
		// The fields are typed before the call because registerUser reads them when it runs.
		play("nickUI.text = " + nick, "mailUI.text = " + mail, "passUI.text = " + pass, "rpassUI.text = " + rpass, "GameManager.registerUser()");
	}

	static void login(string nick, string pass) {
		play("nickUI.text = " + nick, "passUI.text = " + pass, "GameManager.newGame()");
	}

	static void newAccount(string nick) {
		register(nick, nick + "@mail.test", "pass1", "pass1");
		login(nick, "pass1");
	}

	static bool[] panels() {
		Transform menu = GameObject.Find("MainMenu").transform;
		// Child i of MainMenu is the panel that the i-th show method in
		// menuShowsOnlyTheChosenPanel opens.
		return Enumerable.Range(0, 5).Select(i => menu.GetChild(i).gameObject.active).ToArray();
	}

	[Fact]
	public void registerStoresTheAccount() {
		register("anna", "anna@mail.test", "pass1", "pass1");
		Assert.Equal("Registration Successful!", text("msgUI"));
		Assert.Contains(GameServer.accounts, a => a.nick == "anna" && a.mail == "anna@mail.test");
	}

	[Fact]
	public void registerErrors() {
		register("", "x@mail.test", "pass1", "pass1");
		Assert.Equal("Username, mail or Password can't be empty", text("msgUI"));
		register("bert", "bert@mail.test", "pass1", "pass2");
		Assert.Equal("Passwords don't match!", text("msgUI"));
		// Neither rejected registration stored an account.
		Assert.DoesNotContain(GameServer.accounts, a => a.nick == "" || a.nick == "bert");
		register("bert", "bert@mail.test", "pass1", "pass1");
		// The first "bert" registration succeeds. The second reuses the nick with another mail and
		// is refused.
		register("bert", "bert2@mail.test", "pass1", "pass1");
		Assert.Equal("User already exists", text("msgUI"));
	}

	[Fact]
	public void loginLoadsTheLevelAndTheWeapons() {
		newAccount("cora");
		Assert.True(find<Text>("HighScoreText").enabled);
		Assert.True(find<RawImage>("SpawnPointsImage").enabled);
		Assert.True(gm.isUnlockedWeaponsLoaded());
		Assert.Equal(new[] { 0, 1, 8, 13 }, Enumerable.Range(0, 14).Where(i => gm.getUnlockedWeapons()[i]));
	}

	[Fact]
	public void loginErrors() {
		login("", "pass1");
		Assert.Equal("Nick or Password can't be empty", text("msgUI"));
		register("dora", "dora@mail.test", "pass1", "pass1");
		login("dora", "wrong");
		Assert.Equal("User or password incorrect.", text("msgUI"));
	}

	[Fact]
	public void recoverPassword() {
		register("emil", "emil@mail.test", "pass1", "pass1");
		// generateCode uses the mailUI text that register left behind.
		play("GameManager.generateCode()");
		// The code is read from the server's stored account, which is the only place the test can
		// see it.
		play("codeUI.text = " + GameServer.accounts.Find(a => a.nick == "emil").code, "GameManager.submitCode()");
		Assert.Equal("Enter your new password!", text("msgUI"));
		play("passUI.text = newpass", "rpassUI.text = newpass", "GameManager.changePassword()");
		Assert.Equal("Password changed correctly!", text("msgUI"));
		login("emil", "newpass");
		Assert.NotNull(GameObject.Find("UserInterface"));
	}

	[Fact]
	public void recoveryErrors() {
		play("mailUI.text = nobody@mail.test", "GameManager.generateCode()");
		Assert.Equal("Mail doesn't exist", text("msgUI"));
		register("finn", "finn@mail.test", "pass1", "pass1");
		play("GameManager.generateCode()", "codeUI.text = wrong", "GameManager.submitCode()");
		Assert.Equal("This code doesn't work with that Email", text("msgUI"));
	}

	[Fact]
	public void higherScoreBecomesTheHighscore() {
		play("GameManager.continueNextLevel()", "GameManager.setTempScore(40)");
		gm.checkScore(); // a guest's game: the server has no highscore for it
		Assert.Equal(40, gm.score);
		// The scenes are reloaded so the guest's game does not carry into the account's game.
		Game.load();
		newAccount("gina");
		play("GameManager.setTempScore(40)", "GameManager.checkScore()", "GameManager.getHighscore()");
		Assert.Equal("Highscore: 40", text("HighScoreText"));
	}

	[Fact]
	public void highscoreTableListsHighestFirst() {
		newAccount("hugo");
		play("GameManager.setTempScore(800)", "GameManager.checkScore()");
		Game.load();
		newAccount("ines");
		play("GameManager.setTempScore(900)", "GameManager.checkScore()", "GameManager.showHighscoreMenu(true)", "GameManager.getHighscoreList()");
		string names = text("NameContent"), scores = text("ScoreContent");
		Assert.True(names.IndexOf("ines\n") < names.IndexOf("hugo\n"));
		// The list text starts with an empty line. 900 and 800 are the highest scores any test in
		// this class saves, so they come first.
		Assert.StartsWith("\n900\n800\n", scores);
	}

	[Fact]
	public void menuShowsOnlyTheChosenPanel() {
		play("GameManager.continueNextLevel()");
		string[] menus = { "showMainMenuPanel", "showHighscoreMenu", "showGameOverMenu", "showDifficultyMenu", "showStatisticsMenu" };
		for (int i = 0; i < menus.Length; i++) {
			play("GameManager." + menus[i] + "(true)");
			Assert.Equal(Enumerable.Range(0, 5).Select(p => p == i), panels());
		}
	}

	[Fact]
	public void respawnMakesOnePlayerAtThePoint() {
		// The second respawn must still leave exactly one Player. Respawning also closes the
		// difficulty panel (index 3).
		play("GameManager.continueNextLevel()", "GameManager.showDifficultyMenu(true)", "GameManager.setDifficulty(2)", "GameManager.setRespawnPosition(3, 5)", "GameManager.respawnPlayer()", "GameManager.respawnPlayer()");
		Assert.Equal(2, gm.getDifficulty());
		Assert.Single(Engine.scene, o => o.name == "Player");
		Assert.Equal("(3.0, 0.0, 5.0)", GameObject.Find("Player").transform.position.ToString());
		Assert.False(panels()[3]);
	}

	[Fact]
	public void loadoutReturnsWhatIsSetOrLoaded() {
		newAccount("jana");
		Assert.Equal("jana", gm.getUser());
		Assert.Equal(new[] { 8, 8, 8 }, gm.getSecondarySelection());
		play("GameManager.setPrimarySelection(2, 3, 4)", "GameManager.setSpecialSelection(12)", "GameManager.setUnlockedWeapons(5, true)", "GameManager.setPlayerInstance(UserInterface)");
		Assert.Equal(new[] { 2, 3, 4 }, gm.getPrimarySelection());
		Assert.Equal(12, gm.getSpecialSelection());
		Assert.True(gm.getUnlockedWeapons()[5]);
		Assert.Equal(14, gm.getUnlockedWeaponsLength());
		Assert.Equal("UserInterface", gm.getPlayerInstance().name);
	}

	[Fact]
	public void ambientTakesTheSlidersValue() {
		play("GameManager.continueNextLevel()", "AmbientSlider.value = 0.4", "GameManager.changeAmbientIntensity()");
		Assert.Equal(0.4f, RenderSettings.ambientIntensity);
	}

	[Fact]
	public void newLevelAndQuit() {
		bool quit = false;
		// The handler is subscribed before exitGame so that the quit is recorded.
		Application.quitting += () => quit = true;
		play("GameManager.continueNextLevel()", "GameManager.respawnPlayer()", "GameManager.showGameOverMenu(true)", "GameManager.startNewLevel()");
		Assert.Null(GameObject.Find("Player"));
		Assert.Equal(new[] { true, false, false, false, false }, panels());
		play("GameManager.exitGame()");
		Assert.True(quit);
	}

	[Fact]
	public void spawnedPlayerTakesTheAccountsAttributes() {
		newAccount("karl");
		play("GameManager.respawnPlayer()");
		Assert.Equal(150, find<PlayerStatsScript>("Player").maxHealth);
		Assert.Equal(120, find<WeaponControllerScript>("Player").maxEnergy);
		Assert.Equal(110, find<PlayerControllerScript>("Player").maxResistance);
		Assert.Equal(2, find<PlayerControllerScript>("Player").maxSpeedRunning);
		Assert.Equal("0", text("BankText"));
	}

	[Fact]
	public void savedPocketDotsAddToTheBank() {
		newAccount("lena");
		play("GameManager.respawnPlayer()", "Player.pocketDots = 25", "Player.saveBank()");
		Assert.Equal("PocketDots Saved !", text("MessageSystem"));
		Assert.Equal("icon6", find<RawImage>("MessageSystem").texture.name);
		Assert.Equal(0, find<PlayerStatsScript>("Player").pocketDots);
		Assert.Equal("25", text("BankText"));
		// Saves add up in the bank: 25 + 10 gives 35.
		play("Player.pocketDots = 10", "Player.saveBank()");
		Assert.Equal("35", text("BankText"));
	}
}

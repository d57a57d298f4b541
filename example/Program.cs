// The start. In the game, Unity loads the scene, fills the scripts' public fields from the
// inspector and delivers touches; here Scene.Build makes the objects on the stand-ins in stubs/,
// and the loop below turns typed commands into touches and prints what the screen shows.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scene {
	const string usage = "usage: tap PAIR [N] | hold PAIR SECONDS | start | odds | insert | rate | removeads | highscore | wait SECONDS";

	/// <summary>
	/// Each scene object is made here, at x 0 and z 0 with the given height; inScene false keeps it
	/// out of the scene list, so it gets no messages and FindObjectOfType skips it.
	/// </summary>
	static T Make<T> (string name, float y = 0, bool inScene = true) where T : Component, new() {
		T component = new GameObject(name, inScene).AddComponent<T>();
		component.transform.localPosition = new Vector3(0, y, 0);
		return component;
	}

	public static GameScript Build () {
		// Clears what an earlier Build left, since the tests build again on each launch and old
		// objects would otherwise keep getting frames.
		Engine.Reset();
		Camera camera = Make<Camera>("Main Camera");
		// Run takes camera x -40 as the sign that the bet board is on screen.
		camera.transform.localPosition = new Vector3(-40, 0, -10);

		GameScript game = Make<GameScript>("Game");
		game.gameObject.AddComponent<AudioSource>();
		game.raceSound = new AudioClip();
		game.winSound = new AudioClip();
		GameObject[] horses = new GameObject[6];
		for (int i = 0; i < 6; i ++) {
			HorseScript horse = Make<HorseScript>("Horse " + (i + 1), -1.2f * i);
			horse.numberOfHorse = i + 1;
			horse.consOy = -1.2f * i;
			horse.gameObject.AddComponent<Animator>();
			horse.gameObject.AddComponent<AudioSource>();
			horse.nnSound = new AudioClip();
			horses[i] = horse.gameObject;
		}
		game.horseNum1 = horses[0];
		game.horseNum2 = horses[1];
		game.horseNum3 = horses[2];
		game.horseNum4 = horses[3];
		game.horseNum5 = horses[4];
		game.horseNum6 = horses[5];
		camera.gameObject.AddComponent<CameraGameScript>().winnerPlayer = horses[0];

		game.canvas_Results = Make<Canvas>("Results");
		game.canvas_buttons = Make<Canvas>("Bets");
		game.txtResults = Make<Text>("Result");
		game.txtCoin = Make<Text>("Race coins");
		game.txtWin = Make<Text>("Race win");
		game.txtBetWin = Make<Text>("Win");
		game.txtBetCoin = Make<Text>("Balance");
		// Show counts the alert as up only at y -6.5, so it starts at -12.
		game.txtAlert = Make<Text>("No coins", -12f);
		game.txtResult1 = Make<Text>("Last 1");
		game.txtResult2 = Make<Text>("Last 2");
		game.txtResult3 = Make<Text>("Last 3");
		game.txtResult4 = Make<Text>("Last 4");
		game.txtResult5 = Make<Text>("Last 5");
		// Show counts the fall image as up at 15.3 and the start image at -10.3; these are their
		// resting heights.
		game.imgNgaNgua = Make<Image>("Fall", 25.3f);
		game.imgBgrStart = Make<Image>("Start image", 9.7f);
		// Showing counts a button as visible only at y -9, so new odds starts visible and start
		// and insert start hidden.
		game.btnStart = Make<Button>("Start", -12f);
		game.btnInsert = Make<Button>("Insert", -12f);
		game.btnNewOdds = Make<Button>("New odds", -9f);

		// The bet cell is kept out of the scene, so only copies of it run. Its texts are made its
		// children so that each copy gets its own texts, with the copy's txtCoins and txtOdd
		// pointed at them.
		Button cell = Make<Button>("Bet", 0, false);
		cell.gameObject.AddComponent<AudioSource>();
		ButtonBetScript bet = cell.gameObject.AddComponent<ButtonBetScript>();
		bet.betSound = new AudioClip();
		bet.txtCoins = Make<Text>("Coins", 0, false);
		bet.txtOdd = Make<Text>("Odd", 0, false);
		bet.txtCoins.transform.SetParent(cell.transform);
		bet.txtOdd.transform.SetParent(cell.transform);
		game.btnBetPrefab = cell;
		return game;
	}

	/// <summary>
	/// The cell of a pair such as 35, or null; cells are laid out in the order of indexOfWinBet.
	/// </summary>
	public static ButtonBetScript Cell (GameScript game, string pair) {
		// Text that isn't a number is looked up as 0. A number missing from indexOfWinBet gives
		// index -1 and so null. Otherwise the result is the canvas child at the pair's place in
		// that table.
		int index = Array.IndexOf(GameScript.indexOfWinBet, int.TryParse(pair, out int number) ? number : 0);
		return index < 0 ? null : game.canvas_buttons.transform.GetChild(index).GetComponent<ButtonBetScript>();
	}

	public static bool Showing (Component button) {
		// An exact float compare, so a button is only "showing" when it sits at exactly -9.
		return button.transform.localPosition.y == -9f;
	}

	static int Frames (string seconds) {
		// Seconds become frames at Engine.step 0.02: "0.4" gives 20 frames and "1.6" gives 80.
		// Text that isn't a number throws FormatException, which Main answers with the usage line.
		return (int)Math.Round(float.Parse(seconds) / Engine.step);
	}

	/// <summary>
	/// Carries out one typed command; a touch reaches only what the screen shows.
	/// </summary>
	public static void Run (GameScript game, string line) {
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words[0] : "";
		bool betView = Camera.main.transform.position.x == -40;
		Button button = command == "start" ? game.btnStart : command == "odds" ? game.btnNewOdds : command == "insert" ? game.btnInsert : null;
		ButtonBetScript cell = words.Length > 1 && (command == "tap" || command == "hold") ? Cell(game, words[1]) : null;
		// A button is refused unless the board is on screen and the button is at its showing
		// height.
		if (button != null && !(betView && Showing(button))) {
			Console.WriteLine(command + " is not showing");
		}
		else if (cell != null && !betView) {
			Console.WriteLine("the bet board is not on screen");
		}
		else if (button != null) {
			if (command == "start") {game.ButtonStartTouch();}
			if (command == "odds") {game.ButtonNewOddsTouch();}
			if (command == "insert") {game.ButtonInsertTouch();}
		}
		else if (command == "tap" && cell != null) {
			// Each tap is a touch down, one frame, a touch up and one more frame. A missing count
			// means one tap, a count of 0 or less means none, and a count that isn't a number
			// throws FormatException.
			for (int n = words.Length > 2 ? int.Parse(words[2]) : 1; n > 0; n --) {
				cell.ButtonBetTouchDown();
				Engine.Frames(1);
				cell.ButtonBetTouchUp();
				Engine.Frames(1);
			}
		}
		else if (command == "hold" && cell != null && words.Length > 2) {
			// The touch stays down for the whole hold: "hold 35 0.4" keeps it down for 20 frames
			// before letting go.
			cell.ButtonBetTouchDown();
			Engine.Frames(Frames(words[2]));
			cell.ButtonBetTouchUp();
			Engine.Frames(1);
		}
		else if (command == "wait" && words.Length > 1) {
			Engine.Frames(Frames(words[1]));
		}
		else if (command == "rate") {game.ButtonRateTouch();}
		else if (command == "removeads") {game.ButtonRemoveAdsTouch();}
		else if (command == "highscore") {game.ButtonHighScoreTouch();}
		else {
			Console.WriteLine(usage);
		}
	}

	public static void Show (GameScript game) {
		Console.WriteLine("balance " + game.txtBetCoin.text + "  win " + game.txtBetWin.text);
		Console.WriteLine(string.Join("  ", GameScript.indexOfWinBet.Select(pair => {
			ButtonBetScript cell = Cell(game, "" + pair);
			// A pair prints as pair, @ and its odds, then its bet or "-" for none, then "*" if it
			// won. For example, 35 at odds 8 with 2 coins prints as 35 @8:2.
			return pair + " @" + cell.txtOdd.text + ":" + (cell.betValue > 0 ? "" + cell.betValue : "-") + (cell.isWinner ? "*" : "");
		})));
		Console.WriteLine("result " + game.txtResults.text + "  last five " + string.Join(" | ", new[] {game.txtResult1, game.txtResult2, game.txtResult3, game.txtResult4, game.txtResult5}.Select(text => text.text)));
		// What counts as on screen is read from heights, the same way Run and the tests read it.
		Console.WriteLine("showing: " + string.Join(", ", new[] {game.btnStart, game.btnNewOdds, game.btnInsert}.Where(Showing).Select(button => button.gameObject.name.ToLower()))
			+ (game.txtAlert.transform.localPosition.y == -6.5f ? "  ALERT: no coins left" : "")
			+ (game.imgBgrStart.transform.localPosition.y == -10.3f ? "  start image" : "")
			+ (game.imgNgaNgua.transform.localPosition.y == 15.3f ? "  fall image " + game.imgNgaNgua.sprite?.name : ""));
	}

	static void Main () {
		GameScript game = Build();
		// Two frames run Awake and Start on every scene object and its first Updates, before the
		// first screen is printed.
		Engine.Frames(2);
		Show(game);
		string line;
		while ((line = Console.ReadLine()) != null) {
			// Echoing the command keeps a transcript readable when the input is piped in.
			Console.WriteLine("> " + line);
			try {
				Run(game, line);
			}
			catch (FormatException) {
				Console.WriteLine(usage);
			}
			Show(game);
		}
	}
}

/*
 * Xunit tests that run the game from the outside. They build the scene through Scene.Build, send
 * the same typed commands as the example through Scene.Run, and check the texts, positions, saved
 * settings and console lines that result. Launch and EuCheck begin a test by resetting or keeping
 * the PlayerPrefs file and by choosing where the EU check's HTTP request goes. Printed captures
 * what a call writes to the console. Tests run one at a time because they share the engine's
 * static scene, the console, HttpClient.DefaultProxy and the settings file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	/// <summary>
	/// With fresh false the saved settings are kept, so a call acts like a relaunch of the game
	/// over the earlier run's balance and results.
	/// </summary>
	static GameScript Launch (bool fresh = true) {
		if (fresh) {PlayerPrefs.DeleteAll();}
		// The EU check's request goes to a closed port on this machine unless a test says otherwise.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1");
		GameScript game = Scene.Build();
		Engine.Frames(2);
		return game;
	}

	/// <summary>
	/// Console.Out is put back in finally, so a failing action doesn't leave the console captured
	/// for later tests.
	/// </summary>
	static string Printed (Action action) {
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try {
			action();
		}
		finally {
			Console.SetOut(console);
		}
		return printed.ToString();
	}

	/// <summary>
	/// Odds are read in indexOfWinBet order, which is the order of the cells on the canvas.
	/// </summary>
	static string[] Odds (GameScript game) {
		return GameScript.indexOfWinBet.Select(pair => Scene.Cell(game, "" + pair).txtOdd.text).ToArray();
	}

	[Fact]
	public void LaunchShowsSavedBalanceOddsResultsAndRequestsAds () {
		GameScript game = null;
		string printed = Printed(() => game = Launch());
		Assert.Equal("100", game.txtBetCoin.text);
		Assert.Equal("0", game.txtBetWin.text);
		Assert.Equal("3 4 5 8 10 20 30 60 80 100 125 175 250 500 1000", string.Join(" ", Odds(game)));
		Assert.True(Scene.Showing(game.btnNewOdds));
		Assert.False(Scene.Showing(game.btnInsert));
		Assert.Contains("InMobi: banner shown", printed);
		Assert.Contains("AdMob: interstitial loaded", printed);

		// The one coin bet here is saved, so the relaunch shows 99. The seeded last five
		// "35,12,0,0,0" shows as "3 - 5" and "1 - 2", and a 0 entry shows as empty text.
		Scene.Run(game, "tap 12");
		PlayerPrefs.SetString("Last5R", "35,12,0,0,0");
		PlayerPrefs.SetInt("isEU", 1);
		Assert.Contains("AdMob: interstitial loaded, extras: npa=1", Printed(() => game = Launch(false)));
		Assert.Equal("99", game.txtBetCoin.text);
		Assert.Equal(new[] {"3 - 5", "1 - 2", ""}, new[] {game.txtResult1.text, game.txtResult2.text, game.txtResult3.text});

		// A saved balance of 0 gives insert in place of new odds.
		PlayerPrefs.SetInt("UserCoins", 0);
		game = Launch(false);
		Assert.True(Scene.Showing(game.btnInsert));
		Assert.False(Scene.Showing(game.btnNewOdds));
	}

	[Fact]
	public void BetTapHoldCapAndNoCoins () {
		GameScript game = Launch();
		ButtonBetScript cell = Scene.Cell(game, "35");
		Scene.Run(game, "tap 35");
		Assert.Equal(1, cell.betValue);
		Assert.Equal("99", game.txtBetCoin.text);
		Assert.True(Scene.Showing(game.btnStart));

		// A 0.4-second hold is 20 frames and adds only one coin. The next one-second hold, 50
		// frames, adds 25 to 27, which leaves room for frame timing.
		Scene.Run(game, "hold 35 0.4");
		Assert.Equal(2, cell.betValue);
		Scene.Run(game, "hold 35 1");
		Assert.InRange(cell.betValue, 2 + 25, 2 + 27);
		Assert.Equal("" + (100 - cell.betValue), game.txtBetCoin.text);

		// The bet stops at 99 because the balance runs out: 100 - 99 = 1.
		Scene.Run(game, "hold 35 3");
		Assert.Equal(99, cell.betValue);
		Assert.Equal("1", game.txtBetCoin.text);

		// Of the two taps only one finds a coin. The alert rises to -6.5 and is back at -12 after
		// 1.6 seconds, which is 80 frames.
		Scene.Run(game, "tap 12 2");
		Assert.Equal(1, Scene.Cell(game, "12").betValue);
		Assert.Equal("0", game.txtBetCoin.text);
		Assert.Equal(-6.5f, game.txtAlert.transform.localPosition.y);
		Scene.Run(game, "wait 1.6");
		Assert.Equal(-12f, game.txtAlert.transform.localPosition.y);
	}

	[Fact]
	public void NewOddsShowsAnotherTable () {
		GameScript game = Launch();
		string[] before = Odds(game);
		Scene.Run(game, "odds");
		string[] after = Odds(game);
		Assert.NotEqual(before, after);
		// newOdds holds tables separated by commas, each a row of odds separated by spaces like
		// the one Odds builds.
		Assert.Contains(string.Join(" ", after), GameScript.newOdds.Split(','));
	}

	[Fact]
	public void RacePaysTheBetOnTheWinningPairTimesItsOdds () {
		GameScript game = Launch();
		// Touching start with no bet placed must leave the camera on the bet board.
		game.ButtonStartTouch();
		Engine.Frames(1);
		Assert.Equal(-40, Camera.main.transform.position.x);

		// The seeded last five lets the shift be checked: the new result goes first and the
		// oldest, 24, drops.
		PlayerPrefs.SetString("Last5R", "12,13,23,14,24");
		// One coin on each of the 15 pairs leaves 100 - 15 = 85, so the win equals the winning
		// pair's odds times one coin.
		foreach (int pair in GameScript.indexOfWinBet) {Scene.Run(game, "tap " + pair);}
		Scene.Run(game, "start");
		Assert.Equal(-10.3f, game.imgBgrStart.transform.localPosition.y);
		// Ten seconds into the race the start image is back at 9.7, the camera has left the board
		// and follows the horse named first in the result.
		Scene.Run(game, "wait 10");
		Assert.Equal(9.7f, game.imgBgrStart.transform.localPosition.y);
		int leader = int.Parse(game.txtResults.text.Split(" - ")[0]);
		Assert.Equal("Horse " + leader, UnityEngine.Object.FindObjectOfType<CameraGameScript>().winnerPlayer.name);
		Assert.True(Camera.main.transform.position.x > -40);

		Scene.Run(game, "wait 30");
		Assert.Equal(-40, Camera.main.transform.position.x);
		string[] result = game.txtResults.text.Split(" - ");
		string pairWon = result[0] + result[1];
		Assert.Equal(pairWon + ",12,13,23,14", PlayerPrefs.GetString("Last5R", ""));
		ButtonBetScript winner = Scene.Cell(game, pairWon);
		Assert.True(winner.isWinner);
		int win = int.Parse(winner.txtOdd.text);
		Assert.Equal("" + win, game.txtBetWin.text);
		Assert.Equal("85", game.txtBetCoin.text);
		// The best score saved is the larger of the default 100 and the balance after the win, 85
		// + win.
		Assert.Equal(Math.Max(100, 85 + win), PlayerPrefs.GetInt("BestScore", 100));

		// The first tap after a race clears the old bets, so the total on the board is just this
		// one coin.
		Scene.Run(game, "tap 56");
		Assert.Equal("" + (85 + win - 1), game.txtBetCoin.text);
		Assert.Equal(1, GameScript.indexOfWinBet.Sum(pair => Scene.Cell(game, "" + pair).betValue));
		Assert.True(Scene.Showing(game.btnStart));
	}

	// With this seed the race's draw is the one in ten that makes a horse fall.
	const int FallSeed = 0;

	[Fact]
	public void FallShowsTheFallenHorsesImageUntilTheBetView () {
		GameScript game = Launch();
		Scene.Run(game, "tap 12");
		// The seed is set just before start so that the race's draw gives a fall.
		UnityEngine.Random.InitState(FallSeed);
		Scene.Run(game, "start");
		int fallen = game.ngangua;
		Assert.InRange(fallen, 1, 6);
		HorseScript horse = new[] {game.horseNum1, game.horseNum2, game.horseNum3, game.horseNum4, game.horseNum5, game.horseNum6}[fallen - 1].GetComponent<HorseScript>();
		// Frames are stepped, at most 1500 of them (30 seconds), until the fall image comes down
		// to 15.3.
		for (int frame = 0; frame < 1500 && game.imgNgaNgua.transform.localPosition.y != 15.3f; frame ++) {Engine.Frames(1);}
		// The fallen horse stays where it fell while the others run on.
		Vector3 fell = horse.transform.localPosition;
		Scene.Run(game, "wait 1");
		Assert.Equal(fell, horse.transform.localPosition);
		Assert.Equal(0, horse.dOfHorse);
		Scene.Run(game, "wait 10");
		Assert.Equal(15.3f, game.imgNgaNgua.transform.localPosition.y);
		Assert.Equal("Images/h" + fallen + "_nn", game.imgNgaNgua.sprite.name);
		// The fallen horse's number must not appear in the result.
		Assert.DoesNotContain("" + fallen, game.txtResults.text);
		Scene.Run(game, "wait 10");
		// Back on the bet board the image returns to 25.3 and the fallen horse number resets to 0.
		Assert.Equal(25.3f, game.imgNgaNgua.transform.localPosition.y);
		Assert.Equal(0, game.ngangua);
	}

	[Fact]
	public void EveryFourthReturnShowsTheNextAdNetworkKeptAcrossLaunches () {
		PlayerPrefs.DeleteAll();
		// Starting from adsValue 2, only the fourth race's return shows an ad (AdMob), and the
		// value saved afterwards wraps to 0. "wait 40" is 2000 frames, enough to cover a whole
		// race.
		PlayerPrefs.SetInt("adsValue", 2);
		GameScript game = Launch(false);
		for (int race = 1; race <= 4; race ++) {
			Scene.Run(game, "tap 12");
			Scene.Run(game, "start");
			string printed = Printed(() => Scene.Run(game, "wait 40"));
			Assert.Equal(race == 4, printed.Contains("AdMob: interstitial shown"));
		}
		Assert.Equal(0, PlayerPrefs.GetInt("adsValue", -1));

		game = Launch(false);
		// After the relaunch the networks take turns: the first call shows AppLovin and the next
		// shows InMobi.
		Assert.Contains("AppLovin: interstitial shown", Printed(game.ShowInterstitialAds));
		Assert.Contains("InMobi: video shown", Printed(game.ShowInterstitialAds));
	}

	[Fact]
	public void InsertShowsAnAdAndRefillsAnEmptyBalance () {
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("UserCoins", 0);
		GameScript game = Launch(false);
		// " shown" matches the show line of any of the three networks.
		Assert.Contains(" shown", Printed(() => Scene.Run(game, "insert")));
		Assert.Equal("100", game.txtBetCoin.text);
		Assert.Equal(100, PlayerPrefs.GetInt("UserCoins", 0));
		Assert.True(Scene.Showing(game.btnNewOdds));
		Assert.False(Scene.Showing(game.btnInsert));
	}

	[Fact]
	public void RateAndRemoveAdsOpenTheStorePages () {
		GameScript game = Launch();
		string printed = Printed(() => {
			Scene.Run(game, "rate");
			Scene.Run(game, "removeads");
		});
		// The trailing newline matters because the first address is a prefix of the second;
		// without it both checks could match the second line.
		Assert.Contains("Open URL: market://details?id=com.midetec.horseracing\n", printed);
		Assert.Contains("Open URL: market://details?id=com.midetec.horseracingmachine\n", printed);
	}

	[Fact]
	public void HighScoreReportsTheBestScoreToTheLeaderboard () {
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("BestScore", 150);
		GameScript game = Launch(false);
		Assert.Contains("Leaderboard YOUR_LEADERBOARD_ID: local user 150", Printed(() => Scene.Run(game, "highscore")));
	}

	/// <summary>
	/// A local server on a free port, reached through the proxy setting, answers every request with
	/// status 200 or 500 and the body "true". The proxy is set after Build but before the first
	/// frame, so the request made during the first frame goes to it.
	/// </summary>
	static int EuCheck (bool serverAnswers) {
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("adsValue", 1);
		// The request goes through the proxy setting to this server, which answers any address.
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		async Task Answer () {
			while (true) {
				using (TcpClient client = await server.AcceptTcpClientAsync()) {
					// The request is read once and its content is ignored.
					client.GetStream().Read(new byte[4096]);
					client.GetStream().Write(Encoding.ASCII.GetBytes((serverAnswers ? "HTTP/1.1 200 OK" : "HTTP/1.1 500 Error") + "\r\nContent-Length: 4\r\nConnection: close\r\n\r\ntrue"));
				}
			}
		}
		_ = Answer();
		GameScript game = Scene.Build();
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
		Engine.Frames(1);
		// Frames run at 10 ms intervals for at most about 5 seconds, until isEU has been saved; -1
		// means it never was.
		for (int wait = 0; wait < 500 && PlayerPrefs.GetInt("isEU", -1) < 0; wait ++) {
			Thread.Sleep(10);
			Engine.Frames(1);
		}
		server.Stop();
		return PlayerPrefs.GetInt("isEU", -1);
	}

	[Fact]
	public void EuCheckSavesTheServersAnswer () {
		// A 200 answer saves isEU 1 and a 500 answer saves 0; with isEU 1 the next ad request
		// carries npa=1.
		Assert.Equal(1, EuCheck(true));
		GameScript game = UnityEngine.Object.FindObjectOfType<GameScript>();
		Assert.Contains("extras: npa=1", Printed(game.ShowInterstitialAds));
		Assert.Equal(0, EuCheck(false));
	}
}

// Stand-in for the rest of the Unity engine (UnityEngine) that the game calls: values, saved
// settings, time, assets, sound, the web request, the store link and the Social sign-in and
// leaderboard service. Not Unity itself: sound plays nothing and what would open is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}
	}

	public struct Quaternion {
		public static Quaternion identity => new Quaternion();
	}

	/// <summary>
	/// Saved settings, kept in PlayerPrefs.txt in the working directory so they last across launches.
	/// </summary>
	public static class PlayerPrefs {
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values () {
			if (values == null) {
				values = new Dictionary<string, string>();
				if (File.Exists(file)) {
					foreach (string line in File.ReadAllLines(file)) {
						int equals = line.IndexOf('=');
						values[line.Substring(0, equals)] = line.Substring(equals + 1);
					}
				}
			}
			return values;
		}

		public static int GetInt (string key, int defaultValue) {
			return Values().TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
		}

		public static string GetString (string key, string defaultValue) {
			return Values().TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value) {
			SetString(key, "" + value);
		}

		public static void SetString (string key, string value) {
			Values()[key] = value;
			File.WriteAllLines(file, values.Select(pair => pair.Key + "=" + pair.Value));
		}

		public static void DeleteAll () {
			values = new Dictionary<string, string>();
			File.Delete(file);
		}
	}

	public static class Random {
		static System.Random random = new System.Random();

		/// <summary>
		/// A whole number from min up to, not including, max.
		/// </summary>
		public static int Range (int min, int max) {
			return random.Next(min, max);
		}

		public static void InitState (int seed) {
			random = new System.Random(seed);
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Screen {
		public static int width = 1920, height = 1080;
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		public static Camera main => FindObjectOfType<Camera>();
	}

	public class Canvas : Behaviour {
	}

	public class Sprite : Object {
	}

	public class AudioClip : Object {
	}

	/// <summary>
	/// Loads an asset from a file under the Resources folder beside the binaries; its name is the path.
	/// </summary>
	public static class Resources {
		public static Object Load (string path, Type systemTypeInstance) {
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			if (!Directory.Exists(folder) || Directory.GetFiles(folder, Path.GetFileName(path) + ".*").Length == 0) {return null;}
			Object asset = (Object)Activator.CreateInstance(systemTypeInstance);
			asset.name = path;
			return asset;
		}
	}

	public class Animator : Behaviour {
		Dictionary<string, int> integers = new Dictionary<string, int>();

		public void SetInteger (string name, int value) {
			integers[name] = value;
		}

		public void Rebind () {
			integers.Clear();
		}
	}

	public class AudioSource : Behaviour {
		public void PlayOneShot (AudioClip clip) {
		}

		public void Stop () {
		}
	}

	public class WaitForSeconds {
		internal float due;

		public WaitForSeconds (float seconds) {
			due = Time.time + seconds;
		}
	}

	/// <summary>
	/// A real HTTP GET; text is empty while it runs and when it fails.
	/// </summary>
	public class WWW : IDisposable {
		HttpClient client = new HttpClient();
		Task<string> request;

		public WWW (string url) {
			request = client.GetStringAsync(url);
		}

		public bool isDone => request.IsCompleted;
		public string text => request.IsCompletedSuccessfully ? request.Result : "";

		public void Dispose () {
			client.Dispose();
		}
	}

	public static class Application {
		public static void OpenURL (string url) {
			Console.WriteLine("Open URL: " + url);
		}
	}

	/// <summary>
	/// Sign-in and leaderboards: the local user signs in at once; each board keeps the best score
	/// reported to it while signed in, for this run.
	/// </summary>
	public static class Social {
		public static LocalUser localUser = new LocalUser();
		static Dictionary<string, long> boards = new Dictionary<string, long>();

		public static void ReportScore (long score, string board, Action<bool> callback) {
			if (localUser.authenticated) {
				boards[board] = Math.Max(score, boards.GetValueOrDefault(board));
			}
			callback(localUser.authenticated);
		}

		public static void ShowLeaderboardUI () {
			foreach (KeyValuePair<string, long> board in boards) {
				Console.WriteLine("Leaderboard " + board.Key + ": local user " + board.Value);
			}
		}
	}

	public class LocalUser {
		public bool authenticated;

		public void Authenticate (Action<bool> callback) {
			authenticated = true;
			callback(true);
		}
	}
}

// Stand-in for Unity's UI controls (UnityEngine.UI): they hold what the game sets; nothing is drawn.
namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = "";
	}

	public class Button : Behaviour {
	}

	public class Image : Behaviour {
		public Sprite sprite;
	}
}

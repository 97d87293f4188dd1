// Stand-in for the Unity engine's UI components (UnityEngine.UI), which can't be had here: they
// only hold the values that src/ gives them, for the host to show.
namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}

	public class Image : Component
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Button : Component
	{
		public bool interactable = true;
	}
}

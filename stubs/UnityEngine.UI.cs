// Stand-in for the engine's UI module (UnityEngine.UI): the components that the game scripts use.
namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}

	public class Image : Component
	{
		public float fillAmount = 1;
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class Button : Component { }
}

// A stand-in for the Unity engine, not Unity: UI graphics; shown texts are printed by the frame loop.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		[SerializeField] string m_text = "";
		internal string printed = "";
		public string text { get { return m_text; } set { m_text = value; } }
	}

	public class Image : Graphic { public Sprite sprite; }

	public class RawImage : Graphic
	{
		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	}
}

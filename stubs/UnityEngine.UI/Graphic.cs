// Stand-in for the engine's UnityEngine.UI graphics: Graphic, Image, RawImage, Text (headless, only the members the game calls).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		Color m_Color = Color.white;
		Material m_Material;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; } }
		// A UI object always has a RectTransform and a CanvasRenderer: made here when a builder left them out.
		public RectTransform rectTransform { get { return transform as RectTransform ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform)); } }
		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Text : Graphic
	{
		public virtual string text { get; set; } = "";
	}
}

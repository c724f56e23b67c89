using System.Collections.Generic;
using UnityEngine;

namespace LanleLia.Utility
{
	/// <summary>
	/// The glyphs of the pad's buttons ("Cross", "Circle", ...), one sprite a glyph, made on first
	/// use as a blank sprite named after it.
	/// </summary>
	public class IconManager : MonoBehaviour
	{
		readonly Dictionary<string, Sprite> icons = new Dictionary<string, Sprite>();

		public virtual Sprite GetIcon(string name)
		{
			Sprite icon;
			if (!icons.TryGetValue(name, out icon))
			{
				icon = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
				icon.name = name;
				icons[name] = icon;
			}
			return icon;
		}
	}
}

// Stand-in for the engine's UnityEngine.LayerMask (headless, only the members the game calls).
namespace UnityEngine
{
	public struct LayerMask
	{
		// The project's 32 layer names; the start program fills in the game's own layers.
		public static string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		int m_Mask;

		public int value
		{
			get
			{
				return m_Mask;
			}
			set
			{
				m_Mask = value;
			}
		}

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			for (int i = 0; i < layerNames.Length; i++)
				if (layerNames[i] == layerName)
					return i;
			return -1;
		}

		public static string LayerToName(int layer) => layer >= 0 && layer < layerNames.Length ? layerNames[layer] ?? "" : "";

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1)
					mask |= 1 << layer;
			}
			return mask;
		}
	}
}

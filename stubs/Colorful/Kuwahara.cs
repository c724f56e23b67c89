// Stand-in for the Colorful image-effect plug-in's Colorful.Kuwahara (headless: a camera component holding its settings).
using UnityEngine;

namespace Colorful
{
	public class Kuwahara : MonoBehaviour
	{
		public int Radius = 3;
	}
}

// Stand-in for the OptFX image-effect plug-in's SuperFilter (headless: a camera component holding its settings).
using UnityEngine;

namespace OptFX
{
	public class SuperFilter : MonoBehaviour
	{
		public float mChromeShift;
		public float mBrightness;
		public float mContrast = 1f;
		public float mRedBias;
		public float mGreenBias;
		public float mBlueBias;
	}
}

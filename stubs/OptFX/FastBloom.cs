// Stand-in for the bloom image effect FastBloom, in the namespace OptFX as the game's using line takes it (headless: a camera component, switched on and off).
using UnityEngine;

namespace OptFX
{
	public class FastBloom : MonoBehaviour
	{
	}
}

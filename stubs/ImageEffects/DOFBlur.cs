// Stand-in for the depth-of-field image effect DOFBlur that the game finds on its camera by name (headless: switched on and off).
using UnityEngine;

public class DOFBlur : MonoBehaviour
{
}

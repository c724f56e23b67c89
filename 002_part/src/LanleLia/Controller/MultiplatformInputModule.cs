using UnityEngine.EventSystems;

namespace LanleLia.Controller
{
	/// <summary>
	/// The event system's input module, the same on every platform: the engine's standalone module
	/// (pointer, touch, submit, cancel and move).
	/// </summary>
	public class MultiplatformInputModule : StandaloneInputModule
	{
	}
}

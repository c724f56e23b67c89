using UnityEngine;

namespace LanleLia.Controller
{
	/// <summary>
	/// The pad's buttons as the menus ask for them, read from the engine's input: cross is the
	/// "Submit" button (Return), circle is "Cancel" (Escape), the right shoulder is the right
	/// Shift key, the left stick is the "Horizontal" and "Vertical" axes.
	/// </summary>
	public class ControllerManager : MonoBehaviour
	{
		public virtual bool TriggeredCrossButton()
		{
			return Input.GetButtonDown("Submit");
		}

		public virtual bool TriggeredCircleButton()
		{
			return Input.GetButtonDown("Cancel");
		}

		public virtual bool TriggeredRightShoulder()
		{
			return Input.GetKeyDown(KeyCode.RightShift);
		}

		public virtual Vector2 LeftStick()
		{
			return new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
		}
	}
}

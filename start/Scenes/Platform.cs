// Platform screens: the console user-change screen (after a user change the platform reloads the save).
using LanleLia.Controller;
using LanleLia.Save;
using TMPro;
using UnityEngine;

public static partial class Scenes
{
	[Scene("CHANGEUSER")]
	static void ChangeUser()
	{
		LanleLiaManager();
		var canvas = Build.Canvas("ChangeUserCanvas").transform;
		var c = Build.Add<changexboxuser>("ChangeUser");
		c.backgroundCanvasGroup = Build.Group("Background", canvas, 1f);
		c.loadingCanvasGroup = Build.Group("Loading", canvas);
		c.loadingText = Build.Tmp("Text", c.loadingCanvasGroup.transform);
		c.pressACanvasGroup = Build.Group("PressA", canvas, 1f);
		c.pressText = Build.Tmp("Press", c.pressACanvasGroup.transform);
		c.toStartText = Build.Tmp("ToStart", c.pressACanvasGroup.transform);
		Build.Tmp("GamerTag", canvas).gameObject.AddComponent<XboxGamerTag>();
		Build.Add<UserPicker>("UserPicker");
	}

	// The console's user picker (the host's part): the cross button or a tap signs a user in, then the platform layer loads
	// that user's save.
	class UserPicker : MonoBehaviour
	{
		void Update()
		{
			var manager = GameObject.Find("LanleLiaManager");
			if (manager.GetComponent<ControllerManager>().TriggeredCrossButton() || Input.GetMouseButtonDown(0)) manager.GetComponent<SaveManager>().Load();
		}
	}
}

// Platform screens: the console user-change screen (after a user change the platform reloads the save).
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
	}
}

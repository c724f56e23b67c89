/*
 * Draws an immediate-mode debug menu for jumping straight to level scenes. Start disables the
 * component outside debug builds unless splash.unlockEverything is set, and that flag also shows
 * the menu at once. Otherwise a click in the bottom-left 200×200 pixel corner reveals it. The
 * panel shows graphics device info and a button that toggles a scrolling list of level buttons.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class DebugLevelSelectUI : MonoBehaviour {

    public GUISkin skin;

    private bool show = false;
    private int antialiasing;

    private Vector2 scrollPosition = new Vector2(0,0);
	private bool showDebugMenu;
    
	public void Start()
    {
		enabled = Debug.isDebugBuild || splash.unlockEverything;
		if (splash.unlockEverything)
			showDebugMenu  = true;
    }

    public void OnGUI()
    {
		if ( Input.GetMouseButtonDown(0) )
			if( Input.mousePosition.x < 200)
				if( Input.mousePosition.y < 200)
				{
					showDebugMenu = true;
					show = true;
				}
		// Once showDebugMenu is set, nothing clears it; afterwards the button toggles only show.
		if( !showDebugMenu ) return;
        GUI.skin = skin;
				GUILayout.Label( SystemInfo.graphicsDeviceType.ToString(), "label_black");
				GUILayout.Label( SystemInfo.graphicsDeviceVersion.ToString(), "label_black");
        if (GUILayout.Button("show/hide debug menu"))
            show = !show;

        if (show)
        {
            // The vertical scrollbar is always shown and the horizontal never is; scrollPosition
            // persists between OnGUI calls, so the list keeps its offset.
            scrollPosition = GUILayout.BeginScrollView(scrollPosition, false, true);            
            

                        // roma: last version, includes lexie and Joe
            GUILayout.Label("Level ROMA: last version, Lexie, Joe", "label_black");
            if (GUILayout.Button ("Level ROMA"))
                SceneManager.LoadScene("LEVEL_ROMA");

                        // roma: last version,  bake ground
			GUILayout.Label("Level ROMA GROUNDBAKED: Lexie, Joe, baked ground", "label_black");
			if (GUILayout.Button ("Level ROMA GROUNDBAKED"))
				SceneManager.LoadScene("LEVEL_ROMA_GROUNDBAKED");


                        // roma: last version, includes lexie but not joe, old stencil
            GUILayout.Label("Level ROMA NOJOE: Lexie, old stencil", "label_black");
            if (GUILayout.Button ("Level ROMA NOJOE"))
                SceneManager.LoadScene("LEVEL_ROMA_NOJOE");

                        // roma: uncombined, includes joe but not lexie
			GUILayout.Label("Level ROMA UNCOMBINED: no Lexie, Joe", "label_black");
			if (GUILayout.Button ("Level ROMA UNCOMBINED"))
				SceneManager.LoadScene("LEVEL_ROMA_UNCOMBINED");

            GUILayout.EndScrollView();          
        }
    }
}

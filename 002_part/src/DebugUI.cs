/*
 * Draws an IMGUI debug panel that runs only in debug builds or when splash.unlockEverything is
 * set. The panel appears only while the game is paused, and it reports the graphics device, the
 * active scene and low-memory warnings. Its buttons change global settings, reload the scene, hide
 * UI objects or start MissionManager endings. Start subscribes to Unity's low-memory event and
 * OnDestroy unsubscribes.
 */
using UnityEngine;
using Colorful;

[System.Serializable]
public class DebugUI : MonoBehaviour {

	public GUISkin skin;
	public Kuwahara kuwahara;
	public int increment = 1;
	public MissionManager missionManager;
	bool show;

	RenderTexture rendertexture;
	int antialiasing;
	Vector2 scrollPosition;

	bool showDebugMenu;

	bool lowMemory;

	public virtual void  Start (){

		// A disabled MonoBehaviour gets no OnGUI calls, so the panel is off in release builds;
		// with unlockEverything the info section is already open without the corner click.
		enabled= (Debug.isDebugBuild || splash.unlockEverything);

		if(splash.unlockEverything) showDebugMenu = true;

		if(enabled){

			GameObject thisMissionManager = GameObject.Find("MISSION MANAGER");
			if(thisMissionManager) missionManager = (MissionManager)thisMissionManager.GetComponent(typeof(MissionManager));

		}

		// The handler is removed in OnDestroy so the static event holds no reference to a
		// destroyed component.
		Application.lowMemory += OnLowMemory;
	}

	public virtual void  OnLowMemory (){

		lowMemory = true;
	}

	public virtual void  OnDestroy (){

		Application.lowMemory -= OnLowMemory;
	}



	public virtual void  OnGUI (){


		// Input.mousePosition counts from the bottom-left, so a click in the lower-left 200 by 200
		// pixels opens the panel.
		if(pauseMenu.paused){

			if(Input.GetMouseButtonDown(0)){
				if(Input.mousePosition.x < 200 && Input.mousePosition.y < 200) {
					showDebugMenu = true;
					show = true;
				}
			}

		if(showDebugMenu){

			GUI.skin = skin;

			GUILayout.Label(SystemInfo.graphicsDeviceType.ToString());
			GUILayout.Label(SystemInfo.graphicsDeviceVersion.ToString());

			GUILayout.Label(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

			if(lowMemory) GUILayout.Label("WARNING: LOW MEMORY");



			if(GUILayout.Button("show/hide debug menu")){
				show = !show;
			}

			if(show){

				scrollPosition = GUILayout.BeginScrollView(scrollPosition, false, true);


				if(GUILayout.Button("Show FPS")){
					DebugHelper.AvtivateFPSCounter();
				}

				if(GUILayout.Button("Half res: "+GameClass.halfRes)){
					GameClass.halfRes = !GameClass.halfRes;
				}

				if (GUILayout.Button("Reset level"))
				{
					MissionManager.nextLevel = true;
					UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
				}


				
				if (GUILayout.Button("Disable Superfilter")) {
					var superfilterScript = Camera.main.GetComponent("SuperFilter") as MonoBehaviour;
					superfilterScript.enabled = false;
				}

				if (GUILayout.Button("Remove DIALOGUE"))
				{
					GameObject.Find("DIALOGUE SYSTEM").SetActive(false);
					GameObject.Find("ScreenSpaceCanvas").SetActive(false);
				}

				if (GUILayout.Button("Remove PAUSE BUTTON"))
				{
					// Color is a struct, so the zero alpha only applies once the copy is assigned
					// back.
					Color color = GameObject.Find("PauseButton").GetComponent<UnityEngine.UI.Image>().color;
					color.a = 0;
					GameObject.Find("PauseButton").GetComponent<UnityEngine.UI.Image>().color = color;
				}

				if (GUILayout.Button("GOTO MAIN DESTINATION"))
				{
					StartCoroutine(missionManager.Ending(missionManager.rg.decorationsGen.endLocation));
				}

				if (GUILayout.Button("GOTO SECONDARY DESTINATION"))
				{
					StartCoroutine(missionManager.Ending(missionManager.rg.decorationsGen.secondaryLocation));
				}

				if (GUILayout.Button("UnloadUnusedAssets"))
				{
					Resources.UnloadUnusedAssets();
					// Clears the warning that OnLowMemory set.
					lowMemory = false;
				}
				
				GUILayout.EndScrollView();

			}
			
		}

		}


	}

}

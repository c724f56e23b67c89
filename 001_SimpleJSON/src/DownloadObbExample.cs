/*
 * On Android, startup waits for the external storage read permission and the main OBB file, then
 * loads scene 1; other platforms load scene 1 at once. Awake hides every UI element and fills in
 * the localized permission text. Update polls each frame. Until permission is granted it shows the
 * prompt and requests access. After that it either shows the missing-file message and button or
 * loads scene 1. The grant callback sets permissionGranted only after a one-second coroutine, and
 * waitForPermission blocks new requests and the check in the meantime.
 */
using System.Collections;
using LanleLia;
using LanleLia.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DownloadObbExample : MonoBehaviour {
  const string STORAGE_PERMISSION = "android.permission.READ_EXTERNAL_STORAGE";

  public Text msg;
  public TMP_Text permissionMsg;
  public Button missingFileButton;
  public Button permissionButton;
  public Text permissionButtonText;
  public GameObject logo;
  public GameObject background;
  public TMP_FontAsset fontArial;

  private bool permissionGranted = false;
  private bool waitForPermission = false;

  void Awake() {
    if (!GooglePlayDownloader.RunningOnAndroid()) {
      SceneManager.LoadScene(1);
    }

    msg.gameObject.SetActive(false);
    permissionMsg.gameObject.SetActive(false);
    missingFileButton.gameObject.SetActive(false);
    permissionButton.gameObject.SetActive(false);
    logo.SetActive(false);
    background.SetActive(false);

    TextManager tm = TextManager.GetInstance();
    permissionMsg.text = tm.GetText("ANDROID_PERMISSION_WARNING");
    permissionButtonText.text = tm.GetText("Continue");
    if (tm.needSpecialFont()) {
      permissionMsg.font = fontArial;
    }
  }

  void Update() {
    if (permissionGranted && !waitForPermission) {
      var expPath = GooglePlayDownloader.GetExpansionFilePath();
      if (expPath == null) {
        msg.gameObject.SetActive(true);
        background.SetActive(true);
        logo.SetActive(true);
        permissionButton.gameObject.SetActive(false);
      } else {
        var mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        // Shows the main path with the expansion folder prefix cut off: expPath "/obb/app" and
        // mainPath "/obb/app/main.obb" give "Main OBB /main.obb".
        msg.text = "Main OBB " + (mainPath == null ? "not available" : mainPath.Substring(expPath.Length));
        if (mainPath == null) {
          background.SetActive(true);
          logo.SetActive(true);
          msg.gameObject.SetActive(true);
          missingFileButton.gameObject.SetActive(true);
          permissionButton.gameObject.SetActive(false);
        } else {
          SceneManager.LoadScene(1);
        }
      }
    } else {
      if (CheckPermissions()) {
        permissionGranted = true;
      } else {
        background.SetActive(true);
        logo.SetActive(true);
        permissionMsg.gameObject.SetActive(true);
        permissionButton.gameObject.SetActive(true);
        // Any left click or touch anywhere on screen starts the request, not only a press on the
        // permission button.
        if (Input.GetMouseButtonDown(0)) {
          OnGrantButtonPress();
        }
      }
    }
  }

  public void OnGrantButtonPress() {
    // Keeps a second request from being made while one is still pending.
    if (waitForPermission) {
      return;
    }

    waitForPermission = true;
    AndroidPermissionsManager.RequestPermission(new[] { STORAGE_PERMISSION }, new AndroidPermissionCallback(
      (grantedPermission) =>
      {
        StartCoroutine(SetPermissionWait());
        permissionMsg.gameObject.SetActive(false);
        permissionButton.gameObject.SetActive(false);
      }, 
      (deniedPermission) =>
      {
        // A denial quits the application rather than returning to the prompt.
        Application.Quit();
      }
    ));
  }

  IEnumerator SetPermissionWait()
  {
    // Both flags change together after the delay, so the next Update takes the OBB-check branch.
    yield return new WaitForSeconds(1);
    permissionGranted = true;
    waitForPermission = false;
  }

  private bool CheckPermissions()
  {
    if (Application.platform != RuntimePlatform.Android)
    {
      return false;
    }

    if (waitForPermission)
    {
      return false;
    }

    return AndroidPermissionsManager.IsPermissionGranted(STORAGE_PERMISSION);
  }

  public void FetchOBB() {
    GooglePlayDownloader.FetchOBB();
  }
}

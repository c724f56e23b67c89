/*
 * Turns every child object of a placed decoration off or on; pieces filed past slot 15 hide
 * themselves three seconds after Start, and Show brings them back.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class DecorationVisibility : MonoBehaviour {

public int index;
public car playerCar;
int visibility=20;   // when visible player index - this index < visibility decoration is displayed
bool visible=true;

public void Start(){
    // Slots 0 to 15 stay visible from the start.
    if(index>15)StartCoroutine(HideAfter(3));
}

public IEnumerator HideAfter(float secs){
    yield return new WaitForSeconds(secs);
    Hide();
}

public void Hide(){
    foreach(Transform child in transform)child.gameObject.SetActive(false);
    visible=false;
}

public void Show(){
    foreach(Transform child in transform)child.gameObject.SetActive(true);
    visible=true;
}

public void Main () {}
}

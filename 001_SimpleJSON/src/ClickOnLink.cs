/*
 * Opens the ID of the TextMeshPro link under a click as a URL, using the text component cached in
 * Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class ClickOnLink : MonoBehaviour, IPointerClickHandler {
    private TextMeshProUGUI text;
    
    void Start()
    {
        text = this.GetComponent<TextMeshProUGUI>();
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(
            text,
            eventData.position,
            null);

        // FindIntersectingLink gives -1 when no link lies under the point.
        if (linkIndex != -1)
        {
            string linkID = text.textInfo.linkInfo[linkIndex].GetLinkID();
            Application.OpenURL(linkID);
        }
    }
}

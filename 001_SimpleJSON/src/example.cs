/*
 * Draws a small test screen that sends a search term and a chosen locale to WikiLoader and appends
 * each reply to an on-screen log. Start loads saved data first. On every GUI pass, OnGUI redraws
 * the text field, the locale button, the request buttons and the log.
 */
using LanleLia.Save;
using UnityEngine;

public class example : MonoBehaviour {
    int locale_index;
    string wiki_request_key = string.Empty;
    /// <summary>
    /// The locale button cycles through these codes and wraps from the last back to the first.
    /// </summary>
    string[] locale = { "en", "it", "fr", "es", "de", "ru", "pt" };
    string label_text = string.Empty;
    
	
	// Use this for initialization
	void Start () {
        // Needs a scene object named LanleLiaManager with a SaveManager on it, or this line
        // throws.
        var sm = (SaveManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(SaveManager));
  
        sm.Load();
    }
    

    void OnGUI()
    { 
        wiki_request_key = GUI.TextField(new Rect(10, 10, 150, 20), wiki_request_key);
        if (GUI.Button(new Rect(160, 10, 40, 20), locale[locale_index]))
        {
            locale_index++;
            if (locale_index >= locale.Length) locale_index = 0;
        }

        // The button is drawn on every pass, but a click while the loader is busy is ignored.
        if (GUI.Button(new Rect(10, 40, 190, 100), "load data") &&!WikiLoader.instance.IsBusy)
        {
            label_text += "\n\nSearching for \"" + wiki_request_key + "\" in " + locale[locale_index] + " locale :\n\n";
            
            WikiLoader.instance.getWikiInfo(wiki_request_key, locale[locale_index], wikiInfoDelegate);
        }
        if (GUI.Button(new Rect(10, 150, 190, 100), "load first paragraph") && !WikiLoader.instance.IsBusy)
        {
            label_text += "\n\nSearching for \"" + wiki_request_key + "\" in " + locale[locale_index] + " locale :\n\n";
            
            WikiLoader.instance.getWikiFirstParagraph(wiki_request_key, locale[locale_index], wikiInfoDelegate);
        }

        if (GUI.Button(new Rect(10, 660, 190, 100), "clear log"))
        {
            label_text = string.Empty;
        }
        GUI.Label(new Rect(210, 10, 500, 1000), label_text);
    }

   /// <summary>
   /// Only the text is used; url, locale and title are ignored, and the locale parameter hides the
   /// field of the same name.
   /// </summary>
   private void wikiInfoDelegate(string text,string url,string locale,string title)
    {
        label_text += text;
        Debug.Log(text);
    }
}

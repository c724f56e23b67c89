using System;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Looks a key up on the wiki server in one language and hands back the page's text, address and
/// title. One request at a time: IsBusy stays true until the answer arrives.
/// </summary>
public class WikiLoader : MonoBehaviour {
    public static WikiLoader instance;

    // The wiki server's address, a setting of the scene (the start program's --wiki).
    public string serverUrl = string.Empty;

    public bool IsBusy { get; private set; }

    GetURL getUrl;

    void Awake() {
        instance = this;
        getUrl = GetComponent<GetURL>();
    }

    public void getWikiInfo(string key, string locale, Action<string, string, string, string> callback) {
        IsBusy = true;
        string url = serverUrl.TrimEnd('/') + "/" + locale + "/page?key=" + Uri.EscapeDataString(key);
        getUrl.getURL(url, (www, pageUrl, title) => {
            IsBusy = false;
            // A server that cannot be reached answers nothing: its error stands in for the text.
            if (www.bytes.Length == 0) {
                callback(www.error, pageUrl, locale, title);
                return;
            }
            JSONNode answer = JSONNode.Parse(www.text);
            callback(answer["text"], answer["url"], locale, answer["title"]);
        }, url, key);
    }

    // The same look-up, handing back only the text's first paragraph (up to its first line break).
    public void getWikiFirstParagraph(string key, string locale, Action<string, string, string, string> callback) {
        getWikiInfo(key, locale, (text, pageUrl, pageLocale, title) => callback(text.Split('\n')[0], pageUrl, pageLocale, title));
    }
}

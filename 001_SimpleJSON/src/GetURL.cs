/*
 * Starts a web request and waits for it to finish. It then logs any error and passes the response,
 * with the stored URL and title, to the caller's callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class GetURL : MonoBehaviour {
    public delegate void GetUrlDelegate(WWW www,string url,string title);
    GetUrlDelegate callback;
    string url;
    string title;
    public void getURL(string url, GetUrlDelegate getUrlDelegate,string originalUrl="",string title="")
    {
        var www = new WWW(url);
        // These fields are shared by all calls, so a later call replaces what the pending callback
        // will receive.
        this.url = originalUrl;
        this.title = title;
        callback = getUrlDelegate;
        StartCoroutine(WaitForRequest(www));
    }

    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;

        // check for errors
        if (!String.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
        }

        callback(www,url,title);
    }

}

// The encyclopedia look-up demo (job 16): the example debug screen, the wiki loader and a text with a link.
using System.IO;
using UnityEngine;

public static partial class Scenes
{
	// The wiki server's address (the start program's --wiki); without it the demo starts the server stand-in on the pages folder.
	public static string WikiUrl;
	static WikiServer s_WikiServer;

	[Scene("WIKIDEMO")]
	static void WikiDemo()
	{
		LanleLiaManager();
		var loader = Build.Object("WikiLoader");
		loader.AddComponent<GetURL>();
		string url = WikiUrl ?? (s_WikiServer ??= new WikiServer(Path.Combine(Application.streamingAssetsPath, "wiki"))).Url;
		loader.AddComponent<WikiLoader>().serverUrl = url;
		Build.Add<example>("example");
		var link = Build.Tmp("Link", Build.Canvas("Canvas").transform, "See <link=\"" + url + "\">the wiki</link>");
		link.rectTransform.sizeDelta = new Vector2(12 * 0.5f * link.fontSize, link.fontSize);
		link.gameObject.AddComponent<ClickOnLink>();
	}
}

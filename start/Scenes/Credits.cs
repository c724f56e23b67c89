// The CREDITS scene: the scrolling credits (main menu), the ending screen (after an epilogue) and the title sequence;
// each object stays active only when its flag is set before the load.
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	[Scene("CREDITS")]
	static void CreditsScene()
	{
		if (!GameObject.Find("LanleLiaManager")) LanleLiaManager();
		CreditsRoll();
		EndingScreenUI();
		TitleSequence();
	}

	static void CreditsRoll()
	{
		var c = Build.Add<Credits>("Credits");
		var canvas = Build.Canvas("CreditsCanvas", c.transform).transform;
		c.canvasCredits = Build.Rect("Scroll", canvas);
		c.creditsText = Build.Tmp("CreditsText", c.canvasCredits);
		c.Background_hintLabel = Build.Tmp("HintLabel", canvas);
		var back = Build.Button("BackButton", canvas);
		back.onClick.AddListener(c.BackToMenu);
		c.backButton = (RectTransform)back.transform;
		c.skipToggle = Build.Rect("SkipToggle", canvas, false).gameObject.AddComponent<Toggle>();
		c.BGgfx = CreditsQuad("Card", c.transform);
		c.cards = CreditsTextures("card", 8);
		c.creditsTheme = Build.Add<StudioEventEmitter>("CreditsTheme", c.transform);
		c.creditsTheme.Event = "event:/Music/credits";
	}

	static void EndingScreenUI()
	{
		var e = Build.Add<EndingScreen>("EndingScreen");
		var canvas = Build.Canvas("EndingCanvas", e.transform).transform;
		e.endingText = Build.Tmp("Ending", canvas);
		e.hintText = Build.Tmp("Hint", canvas);
		var playAgain = Build.Button("PlayAgain", canvas);
		playAgain.onClick.AddListener(e.PlayAgain);
		e.playAgainText = Build.Tmp("Text", playAgain.transform);
		var icons = Build.Rect("Achievements", canvas);
		e.achievementsObj = Enumerable.Range(0, 25).Select(i => Build.Image("Achievement" + i, icons).gameObject).ToArray();
	}

	static void TitleSequence()
	{
		var t = Build.Add<TitleSequenceManager>("TitleSequence");
		var canvas = Build.Canvas("TitleCanvas", t.transform).transform;
		t.openingCreditsText = Build.Tmp("OpeningCredits", canvas);
		t.skipToggle = Build.Rect("SkipToggle", canvas, false).gameObject.AddComponent<Toggle>();
		t.skipToggle.onValueChanged.AddListener(on => t.SkipIntro());
		t.fadeOut = Build.Image("Fade", canvas).gameObject.AddComponent<UIFadeInOut>();
		t.BG = CreditsQuad("Background", t.transform);
		t.openingTheme = Build.Add<StudioEventEmitter>("OpeningTheme", t.transform);
		t.openingTheme.Event = "event:/Music/opening";
		t.character = Build.Prefab(() => { var r = CreditsQuad("Character", null); r.gameObject.AddComponent<titleSeqAnimation>(); return r.gameObject; });
		var captions = new[] { "CREDIT_GAME_DESIGN", "CREDIT_WRITING", "CREDIT_ART", "CREDIT_MUSIC", "CREDIT_PROGRAMMING", "CREDIT_SOUND" };
		t.charsProperties = captions.Select((k, i) => new CHARPROPERTIES { titString = k, maskTexture = new Texture2D(4, 4) { name = "mask" + i },
			occlTexture = new Texture2D(4, 4) { name = "occl" + i }, emisTexture = new Texture2D(4, 4) { name = "emis" + i }, BGTexture = new Texture2D(4, 4) { name = "charBG" + i } }).ToArray();
		t.BGS = CreditsTextures("titleBG", captions.Length);
	}

	static Renderer CreditsQuad(string name, Transform parent)
	{
		var r = Build.Object(name, parent).AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material(Shader.Find("Standard")) { name = name };
		return r;
	}

	static Texture2D[] CreditsTextures(string name, int count)
	{
		return Enumerable.Range(0, count).Select(i => new Texture2D(4, 4) { name = name + i }).ToArray();
	}
}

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
		// The manager is made only when no object of that name exists yet, so a copy kept from an
		// earlier scene is not doubled.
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
		// The back button is wired to the Credits component's BackToMenu; the button's transform
		// is also kept on the component as backButton.
		back.onClick.AddListener(c.BackToMenu);
		c.backButton = (RectTransform)back.transform;
		c.skipToggle = Build.Rect("SkipToggle", canvas, false).gameObject.AddComponent<Toggle>();
		c.BGgfx = CreditsQuad("Card", c.transform);
		// Eight placeholder card textures, card0 to card7, from CreditsTextures.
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
		// Exactly 25 achievement images, Achievement0 to Achievement24, all under "Achievements";
		// the array index equals the number in the name.
		e.achievementsObj = Enumerable.Range(0, 25).Select(i => Build.Image("Achievement" + i, icons).gameObject).ToArray();
	}

	static void TitleSequence()
	{
		var t = Build.Add<TitleSequenceManager>("TitleSequence");
		var canvas = Build.Canvas("TitleCanvas", t.transform).transform;
		t.openingCreditsText = Build.Tmp("OpeningCredits", canvas);
		t.skipToggle = Build.Rect("SkipToggle", canvas, false).gameObject.AddComponent<Toggle>();
		// Any value change, on or off, calls SkipIntro; the new value is ignored.
		t.skipToggle.onValueChanged.AddListener(on => t.SkipIntro());
		t.fadeOut = Build.Image("Fade", canvas).gameObject.AddComponent<UIFadeInOut>();
		t.BG = CreditsQuad("Background", t.transform);
		t.openingTheme = Build.Add<StudioEventEmitter>("OpeningTheme", t.transform);
		t.openingTheme.Event = "event:/Music/opening";
		// The character is built as a prefab with no parent, a quad carrying titleSeqAnimation, so
		// the manager can instantiate it later.
		t.character = Build.Prefab(() => { var r = CreditsQuad("Character", null); r.gameObject.AddComponent<titleSeqAnimation>(); return r.gameObject; });
		var captions = new[] { "CREDIT_GAME_DESIGN", "CREDIT_WRITING", "CREDIT_ART", "CREDIT_MUSIC", "CREDIT_PROGRAMMING", "CREDIT_SOUND" };
		// One CHARPROPERTIES per caption, in caption order; index i names its textures, e.g. the
		// third caption gets mask2, occl2, emis2 and charBG2.
		t.charsProperties = captions.Select((k, i) => new CHARPROPERTIES { titString = k, maskTexture = new Texture2D(4, 4) { name = "mask" + i },
			occlTexture = new Texture2D(4, 4) { name = "occl" + i }, emisTexture = new Texture2D(4, 4) { name = "emis" + i }, BGTexture = new Texture2D(4, 4) { name = "charBG" + i } }).ToArray();
		// One background per caption, titleBG0 to titleBG5, so BGS lines up with charsProperties.
		t.BGS = CreditsTextures("titleBG", captions.Length);
	}

	// The epilogue pages' backgrounds (MissionManager.epilogues, two an ending, A to P), for the level's epilogue canvas.
	public static epilogue[] Epilogues()
	{
		// e runs from 1, so the leading '-' is never used: ending 1 gets EpilogueA0 and
		// EpilogueA1. More than 16 endings would index past the string and throw.
		return Enumerable.Range(1, MissionManager.ENDINGS_NUM).Select(e => new epilogue { backgrounds = CreditsTextures("Epilogue" + "-ABCDEFGHIJKLMNOP"[e], 2) }).ToArray();
	}

	// The first level's road credits: labels in a world-space canvas beside blocks 6, 11, 17, 22, 27 and 31 of its road
	// (seed 19550), each fading in and following the car a while once it comes near.
	public static void RoadCredits()
	{
		var canvas = Build.Canvas("RoadCredits");
		canvas.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
		// Looks the car up by the name Level gives the player, so this must run after Level, as
		// LevelRoma does.
		var car = GameObject.Find("PlayerCar Test").transform;
		var roles = new[] { "CREDIT_GAME_DESIGN", "CREDIT_WRITING", "CREDIT_ART", "CREDIT_MUSIC", "CREDIT_PROGRAMMING", "CREDIT_SOUND" };
		var spots = new[] { new Vector3(4.82f, 0f, 8.96f), new Vector3(13.48f, 0f, 13.96f), new Vector3(17.43f, 0f, 23.26f),
			new Vector3(12.43f, 0f, 31.92f), new Vector3(4.09f, 0f, 36.74f), new Vector3(-3.15f, 0f, 38.14f) };
		// roles and spots are paired by index and both hold six entries.
		for (int i = 0; i < roles.Length; i++)
		{
			var label = Build.Tmp("Credit" + i, canvas.transform);
			label.transform.position = spots[i];
			var c = label.gameObject.AddComponent<creditsInGame>();
			c.playercar = car;
			c.textId = roles[i];
			c.minDistance = 1.5f;
			c.duration = 4f;
			c.speed = 0.5f;
			c.alphaSpeed = 1f;
		}
	}

	static Renderer CreditsQuad(string name, Transform parent)
	{
		var r = Build.Object(name, parent).AddComponent<MeshRenderer>();
		// Each quad gets its own Standard material, named after the object.
		r.sharedMaterial = new Material(Shader.Find("Standard")) { name = name };
		return r;
	}

	static Texture2D[] CreditsTextures(string name, int count)
	{
		// Placeholder 4 by 4 textures named by prefix and index, e.g. ("card", 8) gives card0 to
		// card7.
		return Enumerable.Range(0, count).Select(i => new Texture2D(4, 4) { name = name + i }).ToArray();
	}
}

/*
 * Drives the driver and passenger portraits in dialogue. Sprites come from charactersExpressions
 * indexed by the CHARACTERS enum value: the driver always uses slot 0, the passenger
 * currentPassengerIndex. Changing passenger slides the portrait out and back and swaps the sprite
 * midway. Other coroutines slide it off and on, nudge both portraits for cutscenes, or scale them
 * with LeanTween. These coroutines share the animatingSprite flag so that one slide does not start
 * while another runs.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ExpressionsManager : MonoBehaviour
{
	/// <summary>
	/// Indexed by CHARACTERS values; each entry needs at least one expression, and its first
	/// expression is the fallback.
	/// </summary>
	public CHARACTERSEXPRESSIONS[] charactersExpressions;

	public Image driverPortrait;

	public Image passengerPortrait;

	public int currentPassengerIndex;

	public dialogueSystem ds;

	private string currentPassenger;

	public Vector2 portraitLeftP;

	public Vector2 portraitRightP;

	public Vector2 portraitLeftL;

	public Vector2 portraitRightL;

	/// <summary>
	/// Set while a slide runs; ChangeCharacter, SpriteExit and AnimateCutscene check it before
	/// moving the portrait.
	/// </summary>
	private bool animatingSprite;

	public bool spriteExited;

	/// <summary>
	/// Passenger x saved by SpriteExit so that SpriteEnter can slide back to it.
	/// </summary>
	public float portraitX;

	public ExpressionsManager()
	{
		charactersExpressions = new CHARACTERSEXPRESSIONS[15];
		currentPassengerIndex = 1;
		currentPassenger = "Olga";
	}

	public virtual void Start()
	{
		currentPassenger = "Olga";
		ChangeCharacter("Olga");
		// currentPassenger is set before each call, so ChangeCharacter sees no change and sets the
		// sprite without sliding. Edoardo is checked last and wins if both topics are set.
		if (ds.linecodeManager.m_gTopicManager.GetTopicValue("switchAngelo", false))
		{
			currentPassenger = "Angelo";
			ChangeCharacter("Angelo");
		}
		if (ds.linecodeManager.m_gTopicManager.GetTopicValue("switchEdoardo", false))
		{
			currentPassenger = "Edoardo";
			ChangeCharacter("Edoardo");
		}
		// Picks the P or L position pair according to the fixPortrait flag.
		if (splash.fixPortrait)
		{
			driverPortrait.rectTransform.anchoredPosition = portraitLeftP;
			passengerPortrait.rectTransform.anchoredPosition = portraitRightP;
		}
		else
		{
			driverPortrait.rectTransform.anchoredPosition = portraitLeftL;
			passengerPortrait.rectTransform.anchoredPosition = portraitRightL;
		}
	}

	public virtual string GetCurrentPassenger()
	{
		return currentPassenger;
	}

	public virtual void SetCurrentPassenger(string passenger)
	{
		currentPassenger = passenger;
		ChangeCharacter(currentPassenger);
	}

	/// <summary>
	/// Resets to the idle expression; the driver is always character index 0.
	/// </summary>
	public virtual void ChangeExpression(bool isPassenger)
	{
		int characterIndex = 0;
		if (isPassenger)
		{
			characterIndex = currentPassengerIndex;
			passengerPortrait.sprite = GetSprite(characterIndex, "idle");
		}
		else
			driverPortrait.sprite = GetSprite(characterIndex, "idle");
	}

	public virtual void ChangeExpression(string expName, bool isPassenger)
	{
		int characterIndex = 0;
		if (isPassenger)
		{
			characterIndex = currentPassengerIndex;
			passengerPortrait.sprite = GetSprite(characterIndex, expName);
		}
		else
			driverPortrait.sprite = GetSprite(characterIndex, expName);
	}

	/// <summary>
	/// Fire-and-forget wrapper that always shows the idle expression.
	/// </summary>
	public virtual void ChangeCharacter(string charName)
	{
		StartCoroutine(ChangeCharacter(charName, "idle"));
	}

	public virtual IEnumerator ChangeCharacter(string charName, string expName)
	{
		// A new passenger starts the slide and waits 0.25 s, when the portrait reaches its
		// mirrored x, before swapping. If a slide is already running, the sprite changes at once
		// and currentPassenger keeps its old value.
		if (charName != currentPassenger && !animatingSprite)
		{
			StartCoroutine(AnimateSprite());
			yield return new WaitForSeconds(0.25f);
			currentPassenger = charName;
		}
		// Enum.Parse throws if charName is not a CHARACTERS member name.
		int characterIndex = Convert.ToInt32(Enum.Parse(typeof(CHARACTERS), charName));
		currentPassengerIndex = characterIndex;
		passengerPortrait.sprite = GetSprite(characterIndex, expName);
	}

	public virtual Sprite GetSprite(int characterIndex, string expName)
	{
		Sprite result = null;
		// Linear search by name; an unknown name falls back to the first expression, and an empty
		// list or an out-of-range index throws.
		CHARACTERSEXPRESSIONS characterExpressions = charactersExpressions[characterIndex];
		for (int i = 0; i < characterExpressions.expressions.Length; i++)
			if (characterExpressions.expressions[i].expressionName == expName)
			{
				result = characterExpressions.expressions[i].expressionTexture;
				break;
			}
		if (result == null)
			result = characterExpressions.expressions[0].expressionTexture;
		return result;
	}

	public virtual IEnumerator AnimateSprite()
	{
		animatingSprite = true;
		float t = 0f;
		// Out to the mirrored x and back, 0.25 s each way: an x of 300 goes to -300 and returns to
		// 300.
		float animationT = 0.25f;
		float currentX = passengerPortrait.rectTransform.anchoredPosition.x;
		while (t < animationT)
		{
			// Mathf.Lerp clamps t/animationT, so the last frame lands exactly on the target even
			// when t overshoots.
			t = t + Time.deltaTime;
			Vector2 position = passengerPortrait.rectTransform.anchoredPosition;
			position.x = Mathf.Lerp(currentX, -currentX, t / animationT);
			passengerPortrait.rectTransform.anchoredPosition = position;
			yield return null;
		}
		t = 0f;
		while (t < animationT)
		{
			t = t + Time.deltaTime;
			Vector2 position = passengerPortrait.rectTransform.anchoredPosition;
			position.x = Mathf.Lerp(-currentX, currentX, t / animationT);
			passengerPortrait.rectTransform.anchoredPosition = position;
			yield return null;
		}
		animatingSprite = false;
	}

	public virtual IEnumerator SpriteExit()
	{
		// Ignored while any slide runs or while the portrait is already out.
		if (animatingSprite || spriteExited)
			yield break;
		animatingSprite = true;
		float t = 0f;
		float animationT = 0.25f;
		portraitX = passengerPortrait.rectTransform.anchoredPosition.x;
		while (t < animationT)
		{
			t = t + Time.deltaTime;
			Vector2 position = passengerPortrait.rectTransform.anchoredPosition;
			position.x = Mathf.Lerp(portraitX, -portraitX, t / animationT);
			passengerPortrait.rectTransform.anchoredPosition = position;
			yield return null;
		}
		animatingSprite = false;
		// The portrait stays at -portraitX until SpriteEnter runs.
		spriteExited = true;
	}

	public virtual IEnumerator SpriteEnter()
	{
		// Without a prior exit this only clears the flag.
		if (spriteExited)
		{
			animatingSprite = true;
			float t = 0f;
			float animationT = 0.25f;
			while (t < animationT)
			{
				t = t + Time.deltaTime;
				Vector2 position = passengerPortrait.rectTransform.anchoredPosition;
				position.x = Mathf.Lerp(-portraitX, portraitX, t / animationT);
				passengerPortrait.rectTransform.anchoredPosition = position;
				yield return null;
			}
			animatingSprite = false;
			// Snaps to the saved x so the resting position matches it exactly.
			Vector2 endPosition = passengerPortrait.rectTransform.anchoredPosition;
			endPosition.x = portraitX;
			passengerPortrait.rectTransform.anchoredPosition = endPosition;
		}
		spriteExited = false;
	}

	public virtual IEnumerator AnimateCutscene(bool end)
	{
		// Waits for any running slide to finish before taking the flag.
		while (animatingSprite)
			yield return null;
		animatingSprite = true;
		float t = 0f;
		float animationT = 0.25f;
		float currentX1p = driverPortrait.rectTransform.anchoredPosition.x;
		float currentX2p = passengerPortrait.rectTransform.anchoredPosition.x;
		while (t < animationT)
		{
			t = t + Time.deltaTime;
			if (end)
			{
				Vector2 driverPosition = driverPortrait.rectTransform.anchoredPosition;
				// Moves each portrait by an eighth of its x toward zero: 400 becomes 350 over 0.25
				// s.
				driverPosition.x = Mathf.Lerp(currentX1p, currentX1p - currentX1p / 8f, t / animationT);
				driverPortrait.rectTransform.anchoredPosition = driverPosition;
				Vector2 passengerPosition = passengerPortrait.rectTransform.anchoredPosition;
				passengerPosition.x = Mathf.Lerp(currentX2p, currentX2p - currentX2p / 8f, t / animationT);
				passengerPortrait.rectTransform.anchoredPosition = passengerPosition;
			}
			else
			{
				Vector2 driverPosition = driverPortrait.rectTransform.anchoredPosition;
				// Lerps from seven-eighths of the current x up to the current x.
				driverPosition.x = Mathf.Lerp(currentX1p - currentX1p / 8f, currentX1p, t / animationT);
				driverPortrait.rectTransform.anchoredPosition = driverPosition;
				Vector2 passengerPosition = passengerPortrait.rectTransform.anchoredPosition;
				passengerPosition.x = Mathf.Lerp(currentX2p - currentX2p / 8f, currentX2p, t / animationT);
				passengerPortrait.rectTransform.anchoredPosition = passengerPosition;
			}
			yield return null;
		}
		animatingSprite = false;
	}

	public virtual void ScaleSprite(bool end)
	{
		// With end set, both portraits tween up to 1.2 times their scale over 1.5 s with cubic
		// ease-out. Otherwise they snap to 1.2 times now and tween back to their earlier scale, so
		// 1 jumps to 1.2 and eases back to 1.
		float duration = 1.5f;
		float scaleFactor = 1.2f;
		if (end)
		{
			LeanTween.scale(driverPortrait.rectTransform, driverPortrait.rectTransform.localScale * scaleFactor, duration).setEase(LeanTweenType.easeOutCubic);
			LeanTween.scale(passengerPortrait.rectTransform, passengerPortrait.rectTransform.localScale * scaleFactor, duration).setEase(LeanTweenType.easeOutCubic);
			return;
		}
		// Scales are captured before enlarging so that the tweens return to them.
		Vector3 driverScale = driverPortrait.rectTransform.localScale;
		Vector3 passengerScale = passengerPortrait.rectTransform.localScale;
		driverPortrait.rectTransform.localScale = driverPortrait.rectTransform.localScale * scaleFactor;
		passengerPortrait.rectTransform.localScale = passengerPortrait.rectTransform.localScale * scaleFactor;
		LeanTween.scale(driverPortrait.rectTransform, driverScale, duration).setEase(LeanTweenType.easeOutCubic);
		LeanTween.scale(passengerPortrait.rectTransform, passengerScale, duration).setEase(LeanTweenType.easeOutCubic);
	}

	public virtual void Main()
	{
	}
}

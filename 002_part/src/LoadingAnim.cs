/*
 * Animates a RawImage by stepping through loadingSprites every 0.3 s. StartLoadingAnim tints the
 * image, shows it and starts repeating UpdateAnim; StopLoadingAnim hides it and cancels every
 * Invoke on this component.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LoadingAnim : MonoBehaviour
{
    public RawImage image;
    public Sprite[] loadingSprites;
    private int imageIndex;

    public Color normalColor;
    public Color specialColor;

    public virtual void StartLoadingAnim(bool useNormalColor)
    {
        image.color = useNormalColor ? normalColor : specialColor;
        image.enabled = true;
        InvokeRepeating("UpdateAnim", 0f, 0.3f);
    }

    public virtual void StopLoadingAnim()
    {
        image.enabled = false;
        CancelInvoke();
    }

    public virtual void UpdateAnim()
    {
        image.texture = loadingSprites[imageIndex].texture;
        // Wraps the index around, so with 4 sprites it goes from 3 back to 0.
        imageIndex = (imageIndex + 1) % loadingSprites.Length;
    }
}

/*
 * Shows frames per second in a Text, averaged over windows of 1 / updateRate seconds (0.25 s at
 * the default 4), and writes the text every frame.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FPScounter : MonoBehaviour
{
    public int frameCount;
    public float dt;
    public float fps;
    public float updateRate = 4f;  // 4 updates per sec.

    public Text fpsText;

    public virtual void Update()
    {
        frameCount++;
        dt += Time.deltaTime;
        if (dt > 1.0f / updateRate)
        {
            fps = frameCount / dt;
            frameCount = 0;
            dt -= 1.0f / updateRate;
        }

        fpsText.text = fps.ToString("00.00");
    }
}

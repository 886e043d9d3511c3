/*
 * Counts frames and, every 1/updateRate seconds, turns that count into a frames-per-second figure.
 * The figure is drawn as a GUI label.
 */
using UnityEngine;

[AddComponentMenu("Utils/FPS Counter")]
public class FPSCounter : MonoBehaviour
{
    Rect rec = new Rect(400, 0, 100, 100);
    int frameCount = 0;
    float nextUpdate = 0;
    int fps = 0;
    float updateRate = 4;

    void Update()
    {
        frameCount++;
        if (Time.time > nextUpdate)
        {
            // With updateRate 4, the sample window is 0.25 s, so 15 frames counted in that window
            // gives 15 × 4 = 60 fps.
            nextUpdate = Time.time + 1 / updateRate;
            fps = (int)(frameCount * updateRate);
            frameCount = 0;
        }
    }

    void OnGUI()
    {
        GUI.Label(rec, fps.ToString());
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the average per-frame FPS over each interval, scaled by timeScale, so a paused game reads
/// 0.
/// </summary>
public class UiFramePerSecond: MonoBehaviour {

    private Text lb_fps;
    // Update interval in seconds
    public float updateInterval = 0.5F;
    // Accumulated FPS for this interval
    private float accum = 0; // FPS accumulated over the interval
    // Frames drawn over the interval
    private int frames = 0;
    // Left time for current interval
    private float timeleft;
    // What is actual fps
    public string fps;

    void Start() {
        lb_fps = GetComponent<Text>();
        timeleft = updateInterval;
    }

    void Update() {
        timeleft -= Time.unscaledDeltaTime;
        // e.g. at 60 fps and timeScale 1 each frame adds 60, so the average stays 60.
        accum += Time.timeScale / Time.unscaledDeltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0) {
            // display two fractional digits (f2 format)
            fps = "" + (accum / frames).ToString("f2");
            lb_fps.text = fps;
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}

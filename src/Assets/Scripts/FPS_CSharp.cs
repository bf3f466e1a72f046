using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a frames-per-second figure averaged over half-second windows.
/// </summary>
public class FPS_CSharp : MonoBehaviour
{

    public Text txt;
	float fps_accum = 0.0f;
	float fps_frames = 0;
	float fps_timeleft;
	float fps_updateInterval = 0.5f;

	// Use this for initialization
	void Start () {
        if (txt == null)
        {
            txt = GetComponent<Text>();
        }
		fps_timeleft = fps_updateInterval;
	}
	
	// Update is called once per frame
	void Update () {

        fps_timeleft -= Time.deltaTime;
        // Dividing timeScale by the scaled deltaTime gives the real rate: at timeScale 1 and 20 ms
        // frames each sample is 50, and the label shows the floor of the window's mean.
        fps_accum += Time.timeScale / Time.deltaTime;
        ++fps_frames;

        if (fps_timeleft <= 0.0f)
        {
            txt.text = "FPS - " + Mathf.Floor(fps_accum / fps_frames);
            fps_timeleft = fps_updateInterval;
            fps_accum = 0.0f;
            fps_frames = 0;
        }
	}
}

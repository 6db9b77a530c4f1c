/*
 * Shows an averaged frame rate in a text field when debug mode is on, and hides the text
 * otherwise.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FpsCounterC : MonoBehaviour
{
    public TMP_Text Text;

    public float updateInterval = .5f;
    float accum = 0.0f; 
    float frames = 0;
    float timeleft;
    bool isEnable;
    // Use this for initialization
    void Start()
    {

        timeleft = updateInterval;
        isEnable = ResourceManager.GetGeneralSettings().DebugMode;
    }

    // Update is called once per frame
    void Update()
    {
        if (isEnable)
        {
            timeleft -= Time.deltaTime;
            if (Time.deltaTime > 0)
            {
                // Each frame adds timeScale over deltaTime; at 60 fps and timeScale 1, about 30
                // frames in 0.5 s add 1800, shown as 60.00.
                accum += Time.timeScale / Time.deltaTime;
                ++frames;
            }

            if (timeleft <= 0.0)
            {
                Text.text = "FPS - "+ (accum / frames).ToString("f2");
                timeleft = updateInterval;
                accum = 0.0f;
                frames = 0;
            }
        }
        else
        {
            Text.enabled = false;
        }
    }
}

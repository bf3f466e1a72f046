using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lights one highlight image per button index while it is pressed, fades it on release, and
/// forwards the index to optional listeners. Awake pairs each image with the TweenAlpha on the same
/// object, so both arrays share indices.
/// </summary>
public class AnalogControl : MonoBehaviour
{
    public Image[] imgHighlights;
    public TweenAlpha[] twnAlpha_Highlights;
    public System.Action<int> EventOnButtonDown;
    public System.Action<int> EventOnButtonUp;

    void Awake()
    {
        twnAlpha_Highlights = new TweenAlpha[imgHighlights.Length];
        for (int i = 0; i < imgHighlights.Length; i++)
        {
            twnAlpha_Highlights[i] = imgHighlights[i].GetComponent<TweenAlpha>();
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnButtonDown(int index)
    {
        // The tween is disabled first so it cannot overwrite the full alpha set on the next line.
        twnAlpha_Highlights[index].enabled = false;
        imgHighlights[index].SetAlpha(1f);
        if (EventOnButtonDown != null)
        {
            EventOnButtonDown(index);
        }
    }

    public void OnButtonUp(int index)
    {
        twnAlpha_Highlights[index].PlayFromStart();
        if (EventOnButtonUp != null)
        {
            EventOnButtonUp(index);
        }
    }
}

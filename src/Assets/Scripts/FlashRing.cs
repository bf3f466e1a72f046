using UnityEngine;
using UnityEngine.UI;

public class FlashRing : MonoBehaviour
{
    public Image img;
    public TweenAlpha twnAlpha;

    public TweenScale twnScale;

    // Use this for initialization
    void Awake()
    {
        // Hidden until Play. Each Play restarts both tweens from their start values.
        img.SetAlpha(0f);
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Play()
    {
        twnAlpha.PlayFromStart();
        twnScale.PlayFromStart();
    }
}

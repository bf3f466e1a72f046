using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a selection flash on the avatar button and then a chain of ping-pong alpha tweens over a
/// list of images. Play_ rebuilds each tween with fixed settings, then starts them one frame apart;
/// the visible stagger comes from each tween's delay.
/// </summary>
public class AvatarHighlight : MonoBehaviour
{
    public TweenAlpha twnAlpha_Btn, twnAlpha_F;
    public TweenScale twnScale_F;
    public TweenAlpha[] twnAlphas;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Play()
    {
        StartCoroutine(Play_());
    }

    IEnumerator Play_()
    {
        PlaySelectEffect();
        twnAlpha_F.PlayFromStart();
        twnScale_F.PlayFromStart();
        for (int i = 0; i < twnAlphas.Length; i++)
        {
            GameObject goImg = twnAlphas[i].gameObject;
            // Replacing the component drops whatever settings and progress the old tween had; the
            // array slot is pointed at the new one.
            DestroyImmediate(twnAlphas[i]);
            twnAlphas[i] = goImg.AddComponent<TweenAlpha>();
            twnAlphas[i].duration = 0.3f;
            twnAlphas[i].from = 0f;
            twnAlphas[i].to = 1f;
            twnAlphas[i].style = UITweener.Style.PingPong;
            twnAlphas[i].animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            // The delay grows by 0.15 s per index, so the third image (i = 2) starts 0.3 s after
            // the first.
            twnAlphas[i].delay = i * 0.15f;
            twnAlphas[i].ResetToBeginning();
            twnAlphas[i].GetComponent<Image>().SetAlpha(i == 0 ? 1 : 0);
            twnAlphas[i].enabled = false;
        }

        for (int i = 0; i < twnAlphas.Length; i++)
        {
            twnAlphas[i].PlayForward();
            // WaitForSeconds(0) still yields, so each PlayForward lands in a separate frame.
            yield return new WaitForSeconds(0f);
        }
    }

    public void PlaySelectEffect()
    {
        twnAlpha_Btn.ResetToBeginning();
        twnAlpha_Btn.PlayForward();
    }
}

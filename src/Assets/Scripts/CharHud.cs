using UnityEngine;
using Spine;
using LitJson;
using UnityEngine.UI;

/// <summary>
/// Drives the lagging trail images behind the HP and MP bars. FadeHP and FadeMP pin the trail at
/// the old value and arm a delay; when Update runs the delay out it plays the fade tween once,
/// marks the state with -1, and from then on eases the trail fill toward the bar's progress.
/// ResetAll clears the shield and dash cooldown overlays.
/// </summary>
public class CharHud : MonoBehaviour
{
    public Image imgShieldCD, imgShieldCD1, imgDashCD, imgDashCD1;
    public BaseCharacter owner;
    public TweenAlpha twnAlpha_manaWarning, twnAlpha_manaWarningT;
    public TweenAlpha twnAlpha_hpFade, twnAlpha_mpFade;
    public Image imgHPfade, imgMPfade;
    public ProgressBar progUltimate, progHP, progMP;
    public Image imgAvatar;
    public GameObject effectUltiReady;
    /// <summary>
    /// Counters start at 0.3 s, so each fade tween plays shortly after start even without a hit.
    /// </summary>
    private float updateHPdelay = 0.7f, currentUpdateHPdelay = 0.3f, updateHPspeed = 3f;
    private float updateMPdelay = 0.7f, currentUpdateMPdelay = 0.3f, updateMPspeed = 3f;
    public GameObject[] scoreMarks;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (currentUpdateHPdelay > 0f)
        {
            currentUpdateHPdelay -= Time.deltaTime;
        }
        else if (currentUpdateHPdelay > -1)
        {
            currentUpdateHPdelay = -1;
            twnAlpha_hpFade.ResetToBeginning();
            twnAlpha_hpFade.PlayForward();
        }
        else if (imgHPfade.fillAmount != progHP.progress)
        {
            // At speed 3 and 60 fps the trail closes 5% of the remaining gap per frame.
            imgHPfade.fillAmount = Mathf.Lerp(imgHPfade.fillAmount, progHP.progress, Time.deltaTime * updateHPspeed);
        }

        if (currentUpdateMPdelay > 0f)
        {
            currentUpdateMPdelay -= Time.deltaTime;
        }
        else if (currentUpdateMPdelay > -1)
        {
            currentUpdateMPdelay = -1;
            twnAlpha_mpFade.ResetToBeginning();
            twnAlpha_mpFade.PlayForward();
        }
        else if (imgMPfade.fillAmount != progMP.progress)
        {
            imgMPfade.fillAmount = Mathf.Lerp(imgMPfade.fillAmount, progMP.progress, Time.deltaTime * updateMPspeed);
        }
    }

    public void FadeHP(float from)
    {
        // The trail snaps to the old value only when no fade is pending; repeated hits within the
        // delay keep the first starting point and just restart the 0.7 s wait.
        if (currentUpdateHPdelay == -1)
        {
            imgHPfade.fillAmount = from;
            twnAlpha_hpFade.ResetToBeginning();
            twnAlpha_hpFade.enabled = false;
        }

        currentUpdateHPdelay = updateHPdelay;
    }

    public void FadeMP(float from, bool instantly = false)
    {
        if (!instantly)
        {
            if (currentUpdateMPdelay == -1)
            {
                imgMPfade.fillAmount = from;
                twnAlpha_mpFade.ResetToBeginning();
                twnAlpha_mpFade.enabled = false;
            }

            currentUpdateMPdelay = updateMPdelay;
        }
        else
        {
            // Instant mode skips the trail: it is set straight to the bar and marked idle.
            currentUpdateMPdelay = -1;
            if (twnAlpha_mpFade.enabled)
            {
                twnAlpha_mpFade.enabled = false;
            }

            imgMPfade.fillAmount = progMP.progress;
        }
    }

    public void ResetAll()
    {
        imgShieldCD.SetAlpha(1f);
        imgDashCD.SetAlpha(1f);
        imgShieldCD1.fillAmount = 0f;
        imgDashCD1.fillAmount = 0f;
    }
}

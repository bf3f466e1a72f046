using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a daily gift button as ready or waiting, based on a date string saved in PlayerPrefs under
/// "GiftClaimed". OnEnable checks at once and starts a loop that rechecks about every second and,
/// while waiting, shows the time left until next midnight.
/// </summary>
public class ButtonGift : MonoBehaviour
{
    public TweenAlpha twnAlpha_btn;
    public Button btn;
    public GameObject objReady, objNotReady;
    public Text txtTimer;
    public DateTime currentTime, readyTime;

    void Awake()
    {
        btn = GetComponent<Button>();
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        CheckReady();
        StartCoroutine(UpdateTime());
    }

    public void CheckReady()
    {
        if (PlayerPrefs.HasKey("GiftClaimed"))
        {
            // Any stored value other than today's date string counts as ready.
            if (PlayerPrefs.GetString("GiftClaimed") != DateTime.Today.ToString())
            {
                MakeReady(true);
            }
            else
            {
                MakeReady(false);
            }
        }
        else
        {
            // A missing key is created on the spot so later checks take the first branch.
            MakeReady(true);
            PlayerPrefs.SetString("GiftClaimed", string.Empty);
            PlayerPrefs.Save();
        }
    }

    public void MakeReady(bool isReady)
    {
        objReady.SetActive(isReady);
        objNotReady.SetActive(!isReady);
        btn.interactable = isReady;
    }

    IEnumerator UpdateTime()
    {
        yield return new WaitForSeconds(1f);
        CheckReady();
        if (objNotReady.activeSelf)
        {
            // The countdown targets next midnight: at 21:30:15 the label reads 2:29:45.
            readyTime = DateTime.Today.AddDays(1);
            currentTime = DateTime.Now;
            TimeSpan remaining = readyTime - currentTime;
            if (remaining.TotalSeconds > 0)
            {
                txtTimer.text = string.Format("{0}:{1:D2}:{2:D2}", remaining.Hours,
                    remaining.Minutes,
                    remaining.Seconds);
            }
        }

        // Each pass starts the next one, so the check repeats while the object stays active.
        StartCoroutine(UpdateTime());
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnFinishClosing()
    {
        if (gameObject.GetComponent<CanvasGroup>().alpha <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}

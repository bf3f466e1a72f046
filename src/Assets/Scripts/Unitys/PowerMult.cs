/*
 * Drives the charge display. Show makes it fully visible and activates only the icon whose object
 * name equals the skill type. SetLevel writes "xN" and replays a scale tween only when the level
 * changes. Hide plays the alpha tween, or sets alpha to 0 when there is no tween.
 */
using UnityEngine;
using UnityEngine.UI;

// The charge multiplier shown while a skill charges: the skill's icon and "xN".
public class PowerMult : MonoBehaviour
{
    public CanvasGroup cgrp;
    public Text txtMult;
    public GameObject[] typeIcons; // one per skill type, named after it (throw, kame, disc, bomb)
    TweenAlpha twnCgrp;
    TweenScale twnScale_mult;
    int currentLevel;

    void Awake()
    {
        twnCgrp = cgrp.GetComponent<TweenAlpha>();
        twnScale_mult = txtMult.GetComponent<TweenScale>();
    }

    public void Show(string skillType)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        if (twnCgrp != null)
        {
            // The fade is disabled so that a running fade cannot change the alpha set on the next
            // line.
            twnCgrp.enabled = false;
        }
        cgrp.alpha = 1;

        for (int i = 0; i < typeIcons.Length; i++)
        {
            bool isType = typeIcons[i].name == skillType;
            if (typeIcons[i].activeSelf != isType)
            {
                typeIcons[i].SetActive(isType);
            }
        }
    }

    public void SetLevel(int level)
    {
        if (level == currentLevel)
        {
            return;
        }
        currentLevel = level;
        txtMult.text = "x" + level;
        if (twnScale_mult != null)
        {
            twnScale_mult.PlayFromStart();
        }
    }

    public void Hide()
    {
        // Clearing the level makes the next SetLevel redraw and replay even if it repeats the last
        // level.
        currentLevel = 0;
        if (twnCgrp != null)
        {
            twnCgrp.PlayFromStart();
        }
        else
        {
            cgrp.alpha = 0;
        }
    }
}

/*
 * Keeps a progress value clamped to 0–1 and copies it into an Image's fillAmount, using the Image
 * on this object when none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

// A bar filled from 0 to 1 (health, mana, ultimate).
public class ProgressBar : MonoBehaviour
{
    public Image imgFill;
    float _progress;

    public float progress
    {
        get
        {
            return _progress;
        }
        set
        {
            _progress = Mathf.Clamp(value, 0f, 1f);
            if (imgFill == null)
            {
                imgFill = GetComponent<Image>();
            }
            imgFill.fillAmount = _progress;
        }
    }
}

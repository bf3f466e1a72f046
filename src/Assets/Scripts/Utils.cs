using UnityEngine;

public static class Utils
{
    private const string HEX_DIGITS = "0123456789ABCDEF";

    /// <summary>
    /// The colour of toBase with the alpha of from (a faded item keeps its fade when re-tinted).
    /// </summary>
    public static Color TintColor(Color from, Color toBase)
    {
        // Only the alpha of from is used.
        return new Color(toBase.r, toBase.g, toBase.b, from.a);
    }

    public static char GetHex(int value)
    {
        // Values outside 0..15 are clamped, so -3 gives '0' and 20 gives 'F'.
        return HEX_DIGITS[value < 0 ? 0 : (value > 15 ? 15 : value)];
    }

    public static int HexToInt(char hexChar)
    {
        // Case is ignored. A character that is not a hex digit gives -1.
        return HEX_DIGITS.IndexOf(char.ToUpper(hexChar));
    }

    /// <summary>
    /// Plays the tweens in one direction.
    /// </summary>
    /// <param name="recursive">Also the tweens under each tween's object, and all of them from their beginning;
    /// if false the given tweens only turn to the direction from where they are.</param>
    /// <param name="isForward">Forward or reverse.</param>
    /// <param name="setActive">Switch the tweens' objects on first.</param>
    public static void PlayTweens(UITweener[] tweens, bool recursive = true, bool isForward = true, bool setActive = false)
    {
        for (int i = 0; i < tweens.Length; i++)
        {
            if (tweens[i] == null)
            {
                continue;
            }
            if (setActive && !tweens[i].gameObject.activeSelf)
            {
                tweens[i].gameObject.SetActive(true);
            }

            // The group includes the tween itself and tweens on inactive children.
            UITweener[] group = recursive ? tweens[i].GetComponentsInChildren<UITweener>(true) : new UITweener[] { tweens[i] };
            for (int j = 0; j < group.Length; j++)
            {
                if (recursive)
                {
                    // The beginning depends on the direction, so turn it first.
                    PlayTween(group[j], isForward);
                    group[j].ResetToBeginning();
                }
                PlayTween(group[j], isForward);
            }
        }
    }

    private static void PlayTween(UITweener tween, bool isForward)
    {
        if (isForward)
        {
            tween.PlayForward();
        }
        else
        {
            tween.PlayReverse();
        }
    }

    public static void StopTweens(UITweener[] tweens, bool deactivate)
    {
        for (int i = 0; i < tweens.Length; i++)
        {
            if (tweens[i] == null)
            {
                continue;
            }
            // This only disables the tween. The target stays where it stopped.
            tweens[i].enabled = false;
            if (deactivate)
            {
                tweens[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The two points at +width and -width from start, square to the line from start to end.
    /// </summary>
    public static Vector2[] CalcPerpendicularPoints2D(Vector2 start, Vector2 end, float width = 1)
    {
        // If end equals start, the direction is zero and both points equal start.
        Vector3 dir = ((Vector3)(end - start)).normalized;
        // The direction turned 90° counter-clockwise. Start (0,0), end (2,0) and width 1 give
        // (0,1) and (0,-1).
        Vector2 side = new Vector2(-dir.y, dir.x) * width;
        return new Vector2[] { start + side, start - side };
    }

    /// <summary>
    /// A random index, each index as likely as its weight; -1 when no weight is above zero.
    /// </summary>
    public static int RollChance(params float[] weights)
    {
        float total = 0;
        int last = -1;
        // Weights of zero or less are neither counted nor chosen.
        for (int i = 0; i < weights.Length; i++)
        {
            if (weights[i] > 0)
            {
                total += weights[i];
                last = i;
            }
        }
        if (last < 0)
        {
            return -1;
        }

        // With weights 1 and 3 the roll is in 0..4. Below 1 gives 0, otherwise 1, so index 1 has a
        // 75% chance.
        float roll = Random.value * total;
        for (int i = 0; i < weights.Length; i++)
        {
            if (weights[i] > 0)
            {
                if (roll < weights[i])
                {
                    return i;
                }
                roll -= weights[i];
            }
        }
        // Reached when Random.value returns 1 and the roll equals total. The last positive weight
        // takes it.
        return last;
    }
}

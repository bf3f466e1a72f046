/*
 * Moves a scroll content so that a chosen child lands where child 0 was when paging began. SetPage
 * jumps there at once, and LerpToPage eases there in Update. Both go through Select, which clamps
 * the page, sets the target and fires onSelectionChange only when the index changes. The index
 * starts at 0, so a first selection of page 0 fires nothing.
 */
using System;
using UnityEngine;

// Pages through the children of a scroll content: the selected child is brought to where the first one started.
public class ScrollSnapRect : MonoBehaviour
{
    public RectTransform content;
    public float lerpSpeed = 10f;
    public event Action onSelectionChange;

    int _selectedIndex;
    bool inited;
    bool isLerping;
    Vector2 startPos;
    Vector2 targetPos;
    float currentLerpSpeed;

    public int selectedIndex
    {
        get
        {
            return _selectedIndex;
        }
    }

    void Init()
    {
        if (!inited)
        {
            inited = true;
            // This is recorded on the first Select, so the content must already be at page 0's
            // position by then.
            startPos = content.anchoredPosition;
        }
    }

    void Update()
    {
        if (isLerping)
        {
            content.anchoredPosition = Vector2.Lerp(content.anchoredPosition, targetPos, Time.deltaTime * currentLerpSpeed);
            if (Vector3.Distance(content.anchoredPosition, targetPos) < 0.5f)
            {
                content.anchoredPosition = targetPos;
                isLerping = false;
            }
        }
    }

    public void SetPage(int page)
    {
        Select(page);
        content.anchoredPosition = targetPos;
        isLerping = false;
    }

    public void LerpToPage(int page, float speed)
    {
        Select(page);
        currentLerpSpeed = speed > 0 ? speed : lerpSpeed;
        isLerping = true;
    }

    void Select(int page)
    {
        Init();
        if (page >= content.childCount)
        {
            page = content.childCount - 1;
        }
        if (page < 0)
        {
            page = 0;
        }
        if (content.childCount > 0)
        {
            // Example: with children at x 0 and 400 and a start of (0,0), page 1 gives a target of
            // (−400,0).
            targetPos = startPos - (Vector2)(content.GetChild(page).localPosition - content.GetChild(0).localPosition);
        }

        if (page != _selectedIndex)
        {
            _selectedIndex = page;
            if (onSelectionChange != null)
            {
                onSelectionChange();
            }
        }
    }
}

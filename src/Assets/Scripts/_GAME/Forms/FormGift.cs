/*
 * Shows a gift-picking screen. Refresh shuffles eight pack ids over the gift boxes, resets each
 * box to idle, and makes its button clickable again. Open fades the form in and hides the
 * characters and start button. Close fades it out, and OnFinishClosing deactivates the object only
 * once it is fully transparent.
 */
using UnityEngine;
using System.Collections.Generic;

public class FormGift : FormBase {
	public AudioClip acGiftOpen;
	public AudioClip acGiftOpenFinish;
	public TweenAlpha twnAlpha_flare;
	public GiftBoxAnimEvent[] giftBoxes;

    public CanvasGroup cgForm;
    public TweenAlpha twnAlpha_form;

    public void OnFinishClosing() {
        // Deactivates only when the fade ended at zero alpha, so the same callback at the end of a
        // fade-in leaves the form visible.
        if (cgForm.alpha <= 0f) {
            gameObject.SetActive(false);
        }
    }
    
    public void Refresh() {
		// Each box takes indexes[i], so at most eight boxes are supported. Pack id 0 goes to three
		// boxes, 1 to two, and 2, 3 and 4 to one each.
		List<int> indexes = new List<int>(new int[]{ 0, 0, 0, 1, 1, 2, 3, 4 });
		indexes.Shuffle();
		
		if (giftBoxes == null || giftBoxes.Length == 0) {
            // Boxes are gathered lazily, including inactive children, when none are assigned.
            giftBoxes = GetComponentsInChildren<GiftBoxAnimEvent>(true);
		}
		
		for (int i = 0; i < giftBoxes.Length; i++) {
			giftBoxes[i].packId = indexes[i];
			giftBoxes[i].Idle();
			// Each box's button sits on its parent object and is re-enabled for a new round.
			giftBoxes[i].transform.parent.GetComponent<UnityEngine.UI.Button>().interactable = true;
		}
		
		twnAlpha_flare.gameObject.SetActive(false);
	}

	public override void Open() {
        base.Open();

		cgForm.alpha = 0f;
		twnAlpha_form.PlayForward();
        cgForm.interactable = true;

		Refresh();
		
		GUIManager.instance.ShowChars(false);
		GUIManager.instance.DisableStartButton();
	}

    public override void Close()
    {
        base.Close();
        
        twnAlpha_form.PlayReverse();
        cgForm.interactable = false;
    }
    
}

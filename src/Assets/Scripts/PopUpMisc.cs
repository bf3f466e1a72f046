/*
 * General message popup. ShowPopUp sets the title and text, moves the text up when there is no
 * title, and shows one button when no callback is given or yes and no when one is. It then sets
 * the alignment and scale and opens. Answer runs after the base closes, and it is cleared on
 * disable so a stale callback is dropped once the popup is hidden.
 */
using System;
using LitJson;
using UnityEngine.UI;
using UnityEngine;

public class PopUpMisc : PopUpBase
{
	public Action<bool> Answer;
	public Text txtTitle;
	public Text txtDesc;
	public GameObject singleButtonObj;

	float descMaxY = 205;
	float descMinY = 95;

	public override void Close ()
	{
		base.Close ();
		// Returns the zoom to the top form of the stack, if there is one and it has a zoom rect.
		if (GUIManager.instance != null && GUIManager.instance.formStack.Count > 0 && GUIManager.instance.formStack [GUIManager.instance.formStack.Count - 1].zoomRect != null)
			GUIManager.instance.ZoomTo (GUIManager.instance.formStack [GUIManager.instance.formStack.Count - 1].zoomRect);
	}

	public override void Open ()
	{
		base.Open ();
	}

	public override void OnClickYes ()
	{
		base.OnClickYes ();
		if (Answer != null)
			Answer (true);
	}

	public override void OnClickNo ()
	{
		base.OnClickNo ();
		if (Answer != null)
			Answer (false);
	}

	void OnDisable ()
	{
		Answer = null;
	}

	public void ShowPopUp (string title, string desc, Action<bool> callback, bool centerized = false, float zoom = 1.0f)
	{
		if (!string.IsNullOrEmpty (title)) {
			txtTitle.text = title;
			txtDesc.transform.localPosition = new Vector3 (txtDesc.transform.localPosition.x, descMinY, txtDesc.transform.localPosition.z);
		} else {
			txtTitle.text = string.Empty;
			// Without a title the text sits at y 205 instead of 95.
			txtDesc.transform.localPosition = new Vector3 (txtDesc.transform.localPosition.x, descMaxY, txtDesc.transform.localPosition.z);
		}

		txtDesc.text = desc;
		Answer = callback;
		if (callback == null) {
			singleButtonObj.SetActive (true);
			btnYes.gameObject.SetActive (false);
			btnNo.gameObject.SetActive (false);
		} else {
			singleButtonObj.SetActive (false);
			btnYes.gameObject.SetActive (true);
			btnNo.gameObject.SetActive (true);
		}


		if (centerized)
			txtDesc.alignment = TextAnchor.UpperCenter;
		else
			txtDesc.alignment = TextAnchor.UpperLeft;

		// zoom scales the whole popup; the purchase messages in PopUpGold pass 0.7.
		transform.localScale = Vector3.one * zoom;

		Open ();
	}
}

/*
 * A scoreboard row that reacts when its data carries an add list. It resets the value to 0, then a
 * coroutine run on the scoreboard shows each add entry in turn, 1.5 seconds apart. Each entry's
 * text fades and slides in while the number tweens to the matching addVal.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Rooster;
using UnityEngine;
using UnityEngine.UI;

public class ListItemScoreboard : ListItem
{
	public TweenNumber twnNumber;
	public Text txtAdd; 

	public TweenAlpha twnAlpha_add;
	public TweenPosition twnPos_add;

	float addDelay = 1.5f;

	public void ShowAdd (string content, float val)
	{
		txtAdd.text = content;
		twnAlpha_add.PlayFromStart ();

		if (!GameManager.isStory) {
			// Outside story mode the text rises 77 units to its rest position and is centred.
			twnPos_add.from = new Vector3 (0, -77, 0);
			twnPos_add.to = new Vector3 (0, 0, 0);
			txtAdd.alignment = TextAnchor.MiddleCenter;

			txtAdd.rectTransform.pivot = new Vector2 (0.5f, 0.5f);
		}

		TweenNum ((int)val);
		twnPos_add.PlayFromStart ();


	}

	public void TweenNum (int toVal)
	{
		// The tween starts from the number currently displayed, so txtValue must hold a plain
		// integer; RenderItem sets it to 0 before the adds begin.
		int curVal = int.Parse (txtValue.text);
		if (curVal != toVal) {
			twnNumber.from = curVal;
			twnNumber.to = toVal;
			twnNumber.duration = 0.3f;
			twnNumber.delay = 1.2f;
			twnNumber.PlayFromStart ();
		}
	}

	public override void RenderItem (JsonData _itemData)
	{
		base.RenderItem (_itemData);

		if (_itemData != null) {
			if (_itemData.ContainsKey ("add") && _itemData ["add"].Count > 0) {				
				txtValue.text = "0";
				// The coroutine runs on the scoreboard object, not on this row. add and addVal are
				// read by the same index, so addVal needs at least as many entries as add.
				GameManager.instance.scoreBoard.StartCor (ShowAdds (_itemData ["add"], _itemData ["addVal"]));			
			}
		}
	}

	IEnumerator ShowAdds (JsonData addContent, JsonData addVal)
	{
		for (int i = 0; i < addContent.Count; i++) {
			yield return new WaitForSeconds (addDelay);
			ShowAdd (addContent [i].ToString (), addVal [i].ToFloat ());
		}
	}

}

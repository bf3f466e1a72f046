/*
 * Shows the play-mode menu. Story opens the story form and closes this menu. Versus opens an info
 * popup while the save's showWagerInfo flag is set, and otherwise goes straight to the versus
 * form. Open fades the menu in and shows the rep button, Close fades it out and hides it, and
 * OnFinishClosing deactivates the object once it is transparent.
 */
using UnityEngine;

public class FormPlayMode : FormBase {
	public GameObject container;
	public TweenScale twnScale_form;
	public TweenAlpha twnAlpha_form;

	public void OnClickedStory() {
		GUIManager.instance.formStory.Open();
		
		Close();
	}

	public void OnClickedVersus() {
		if (ConfigManager.DATA_GAMESAVE["showWagerInfo"].ToBool()) {
			GUIManager.instance.popupVersus.Open();
		} else {
			GUIManager.instance.OpenFormVersus();
		}
	}

	public override bool ProcessKey (KeyCode key)
	{
		// Escape closes this menu whenever the component is enabled, whatever escapeKeyBack is set
		// to.
		if (enabled && key == KeyCode.Escape) {
			Close();

			return true;
		}

		return base.ProcessKey(key);
	}

	public override void Close()
	{
		twnAlpha_form.PlayReverse();

		base.Close();

		GUIManager.instance.ShowBtnRep(false);
	}
	
	public void OnFinishClosing() {
		if (container.GetComponent<CanvasGroup>().alpha <= 0f) {
			gameObject.SetActive(false);
		}
	}

	public override void Open()
	{
		base.Open();

		twnAlpha_form.PlayForward();
		
		GUIManager.instance.ShowChars(false);
		GUIManager.instance.DisableStartButton();
		
		GUIManager.instance.ShowBtnRep(true);
	}
}

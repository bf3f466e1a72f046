/*
 * Provides the open, close, tab and Escape-key behaviour shared by all the forms below, tracking
 * each open form through GUIManager's form stack. Open activates the object and, if
 * closeOtherForms is set, force-closes every stacked form before pushing itself. Close removes the
 * form and returns to the main screen once the stack is empty. Subclasses usually run their own
 * tweens around the calls to base.Open and base.Close.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FormBase : BaseGameObject
{
    public bool isOpened;
    public RectTransform zoomRect;
	public bool closeOtherForms = false;
	public bool requireBackButton = false;
	public bool escapeKeyBack = true;
	public bool requireCollapse = false;
    public bool isForcingClose;
	public FormTab[] formTabs;

	/// <summary>
	/// -1 means no tab is selected; formTabs must hold an entry for every index that is assigned.
	/// </summary>
	private int _selectedTabIndex = -1;
	public int selectedTabIndex {
		get {
			return _selectedTabIndex;
		}
		set {
			// Assigning the current index again closes and reopens that tab and fires
			// OnSelectNewTab once more. Assigning -1 closes the current tab without opening
			// another.
			if (_selectedTabIndex >= 0) {
				formTabs[_selectedTabIndex].CloseTab();
			}

			_selectedTabIndex = value;

			if (_selectedTabIndex >= 0) {
				formTabs[_selectedTabIndex].OpenTab();
			}

			OnSelectNewTab();
		}
	}

	public virtual void OnSelectNewTab() {
		
	}

	public virtual void Open()
	{
		gameObject.SetActive(true);

        isOpened = true;

		if (GUIManager.instance != null) {
			if (closeOtherForms) {
                // Walks from the top of the stack down, so the loop stays valid if each Close
                // shrinks formStack. isForcingClose is true only for the duration of each Close
                // call.
                for (int i = GUIManager.instance.formStack.Count - 1; i >= 0; i--) {
                    FormBase formBase = GUIManager.instance.formStack[i];
					formBase.isForcingClose = true;
					formBase.Close();
					formBase.isForcingClose = false;
				}
			}

			GUIManager.instance.AddToFormStack(this);

			if (requireBackButton) {
				GUIManager.instance.ShowButtonBack(true);
				GUIManager.instance.ShowButtonGift(false);
			}
		}

		if (requireCollapse) {
			GUIManager.instance.CollapseAll();
		}
	}

	public virtual void Close()
	{
        isOpened = false;

		if (GUIManager.instance != null) {
			GUIManager.instance.RemoveFromFormStack(this);

			if (zoomRect != null) {
				if (GUIManager.instance.focusedRect == zoomRect) {
					GUIManager.instance.ZoomTo(GUIManager.instance.mainRectT, 0.2f);
				}
			}

			// Closing the last stacked form hands control back to the main screen.
			if (GUIManager.instance.formStack.Count <= 0) {
				GUIManager.instance.BackToMainScreen();
			}
		}
	}

	public override bool ProcessKey (KeyCode key)
	{
		// Escape is handled only while the component is enabled and escapeKeyBack is set. Any
		// other case falls through to the base handler.
		if (enabled && key == KeyCode.Escape) {
			if (escapeKeyBack) {
				Close();

				return true;
			}
		}

		return base.ProcessKey(key);
	}
}

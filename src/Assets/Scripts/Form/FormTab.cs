/*
 * Tab inside a form that fades its canvas group in on open and out on close, deactivating itself
 * only after the fade reaches zero alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FormTab : MonoBehaviour
{
	public CanvasGroup cg;
	public TweenAlpha twnAlpha_cg;
	
	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}
	
	public virtual void OpenTab()
	{
		gameObject.SetActive(true);
		twnAlpha_cg.PlayForward();
	}
	
	public virtual void CloseTab()
	{
		twnAlpha_cg.PlayReverse();
	}
	
	public virtual void OnFinishClose()
	{
		if (cg.alpha <= 0.0f)
		{
			gameObject.SetActive(false);
		}
	}
}

/*
 * Shows the gold shop. Open widens the panel, builds one row per CONFIG_IAP entry (gold, currency,
 * bonus and sku as strings), and reports an analytics event. Close narrows the panel and reopens
 * lastForm when a form such as FormEquip or FormStats set it before opening the shop.
 * OnTwnCloseComplete deactivates the object after the closing tween, unless the shop was reopened
 * in the meantime.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FormGold : FormBase {
	public ListBase listGold;

	/// <summary>
	/// Set by the caller just before Open, and consumed and cleared by Close.
	/// </summary>
	public FormBase lastForm;

	public TweenAlpha twnAlpha_bg;
	public TweenWidthU twnWidthU;
	public TweenAlpha twnAlpha_close;

	public float minWidth = 491f;
	public float maxWidth = 1330f;
    
	public override void Open()
    {
    	GUIManager.instance.txtGold = GUIManager.instance.txtGolds[3];
    
        gameObject.SetActive(true);

        GUIManager.instance.ZoomTo(zoomRect, 0.2f);

        twnWidthU.from = twnWidthU.GetComponent<RectTransform>().sizeDelta.x;
        twnWidthU.to = maxWidth;
        twnWidthU.ResetToBeginning();
        twnWidthU.PlayForward();

        GUIManager.instance.ShowBtnGold(false);
       
        twnAlpha_close.PlayForward();
        
       	twnAlpha_bg.PlayForward();
       

        JsonData datas = new JsonData();
		// CONFIG_IAP is read as an indexed list. Every entry must provide all four fields.
		for (int i = 0; i < ConfigManager.CONFIG_IAP.Count; i++) {
			JsonData data = new JsonData();
			data["gold"] = ConfigManager.CONFIG_IAP[i]["gold"].ToString();
			data["currency"] = ConfigManager.CONFIG_IAP[i]["currency"].ToString();
			data["bonus"] = ConfigManager.CONFIG_IAP[i]["bonus"].ToString();
			data["sku"] = ConfigManager.CONFIG_IAP[i]["sku"].ToString();

			datas.Add(data);
		}

		listGold.RenderList(datas);

		Singleton<GoogleAnalyticManager>.Instance.ReportEvent(EventCategory.FormGoldOpened, string.Empty);

		base.Open();
    }

    public override void Close()
    {
    	twnWidthU.from = twnWidthU.GetComponent<RectTransform>().sizeDelta.x;
        twnWidthU.to = minWidth;
        twnWidthU.ResetToBeginning();
        twnWidthU.PlayForward();

        GUIManager.instance.ShowBtnGold(true);
        
		twnAlpha_close.PlayReverse();
        twnAlpha_bg.PlayReverse();

        base.Close();
    
		// lastForm is reopened after base.Close, so it is pushed after this form leaves the stack.
		// Clearing it stops a later close from reopening it again.
		if (lastForm != null) {
			lastForm.Open();
			lastForm = null;
		}
    }

    public void OnTwnCloseComplete()
    {
        // Skips hiding when the shop was opened again before the close tween finished.
        if (isOpened == false)
        {
            gameObject.SetActive(false);
        }
    }
}

/*
 * Shows the upgrades panel. Refresh builds one row per CONFIG_Upgrades entry through GetItemDataAt
 * and renders the list. Open refreshes the rows and widens the panel, and Close narrows it again.
 * OnBuyGoldClicked hands over to the gold shop, which reopens this form when the shop closes.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FormStats : FormBase {
    public RectTransform rtBG;
    public ListBase list;

	public TweenWidthU twnWidthU;
	public GameObject btnOpenForm;
	public TweenAlpha twnAlpha_glow;
	public TweenAlpha twnAlpha_close;
	public TweenAlpha twnAlpha_btnMain;

	public float minWidth = 491f;
	public float maxWidth = 1330f;

    protected override void Start()
    {
        base.Start();

        Refresh();
    }

    /// <summary>
    /// The i-th upgrade's key is used both to read the saved level and as the row id.
    /// </summary>
    public JsonData GetItemDataAt(int i)
    {
        JsonData itemData = new JsonData();

        int level = ConfigManager.DATA_GAMESAVE["upgrades"][ConfigManager.CONFIG_Upgrades.GetKeyByIndex(i)].ToInt();
        itemData["level"] = level;

        string id = ConfigManager.CONFIG_Upgrades.GetKeyByIndex(i);
        itemData["id"] = id;

        itemData["label"] = id.ToUpper();
		
		float total = ConfigManager.GetCurrentUpgradeAmount(id);

        // total is appended with default float formatting, for example "+12.5%".
        itemData["total"] = "+" + total + "%";
        itemData["name"] = ConfigManager.CONFIG_Upgrades[i]["name"].ToString();
        // incr's length is the number of upgrade steps. With a total of 10, level 2, incr[2] = 5
        // and gold[2] = 200, the row shows "+15%" and costs 100 (half of gold[level]). Once level
        // reaches incr's length, the row shows the current total and a gold cost of 0.
        if (level < ConfigManager.CONFIG_Upgrades[i]["incr"].Count)
        {
            itemData["desc"] = "Upgrade: " + ConfigManager.CONFIG_Upgrades[i]["desc"].ToString() + "?";
			itemData["incr"] = "+" + (total + ConfigManager.CONFIG_Upgrades[i]["incr"][level].ToFloat()) + "%";
            itemData["gold"] = ConfigManager.CONFIG_Upgrades[i]["gold"][level].ToFloat() * 0.5f;
        } else {
            itemData["desc"] = ConfigManager.CONFIG_Upgrades[i]["desc"].ToString() + ".";
			itemData["incr"] = "+" + total + "%";
            itemData["gold"] = 0;
        }

        return itemData;
    }

    public void Refresh()
    {
        JsonData datas = new JsonData();
        for (int i = 0; i < ConfigManager.CONFIG_Upgrades.Count; i++)
        {
            datas.Add(GetItemDataAt(i));
        }

        list.RenderList(datas);
    }

	public override void Open()
    {
		GUIManager.instance.txtGold = GUIManager.instance.txtGolds[1];
    
        btnOpenForm.SetActive(false);

        GUIManager.instance.ZoomTo(zoomRect, 0.2f);

        twnWidthU.from = twnWidthU.GetComponent<RectTransform>().sizeDelta.x;
        twnWidthU.to = maxWidth;
        twnWidthU.ResetToBeginning();
        twnWidthU.PlayForward();
        
        twnAlpha_glow.PlayForward();
        twnAlpha_close.PlayForward();
        twnAlpha_btnMain.PlayForward();

        GUIManager.instance.ShowBtnGold(false);
        
        // Rows are rebuilt on every open, so they show levels bought since the last render.
        Refresh();

        base.Open();
    }

    public override void Close()
    {
        btnOpenForm.SetActive(true);
        
        twnWidthU.from = twnWidthU.GetComponent<RectTransform>().sizeDelta.x;
        twnWidthU.to = minWidth;
        twnWidthU.ResetToBeginning();
        twnWidthU.PlayForward();

		twnAlpha_glow.PlayReverse();

        GUIManager.instance.ShowBtnGold(true);

        twnAlpha_close.PlayReverse();
        twnAlpha_btnMain.PlayReverse();

        base.Close();
    }

	public void OnBuyGoldClicked() {
		// Makes the gold shop reopen this form when it closes.
		GUIManager.instance.formGold.lastForm = this;
		
		Close();
		GUIManager.instance.formGold.Open();
	}
}

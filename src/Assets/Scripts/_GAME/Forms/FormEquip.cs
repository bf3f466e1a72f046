/*
 * Shows the emblem equipment panel. Refresh reads the equipped emblem id from the save, merges
 * each emblem in the config with its owned quantity into list rows, and then reselects the
 * equipped row. Selecting a row always previews that emblem, but equips it only if the player owns
 * at least one: it then writes the save and updates the power rating. Open and Close widen and
 * narrow the panel and play the matching tweens. Close drops the preview of an unowned emblem and
 * shows the equipped one again.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FormEquip : FormBase {
	public GameObject objPowerRating;
	public Image imgEmblemGlow;
    public RectTransform rtBG;
	public GameObject btnBuy;
	public Text txtBtnBuy;
	public FlashRing frEmblem;
	public TweenAlpha twnAlpha_emblemFlash;
	public ListBase listStats;
	public TweenAlpha twnAlpha_statList;
	public TweenAlpha twnAlpha_emblemText;
	public TweenPosition twnPos_emblem;
	public Image imgEmblem;
	public ListBase list;
	public TweenWidthU twnWidthU;
	public GameObject btnOpenForm;
	public TweenAlpha twnAlpha_glow;
	public TweenAlpha twnAlpha_close;
	public TweenAlpha twnAlpha_btnMain;

    /// <summary>
    /// Id of the emblem currently previewed, which can differ from the equipped one when an unowned
    /// emblem is clicked. Close sets it back to null.
    /// </summary>
    public string selectedEmblemId;

    /// <summary>
    /// Width targets for the panel: Open animates it to maxWidth and Close animates it back to
    /// minWidth.
    /// </summary>
    public int maxSmallSlots = 3;
	public float minWidth = 491f;
	public float maxWidth = 1330f;

	protected override void Start ()
	{
		base.Start ();

		Refresh();
	}

	public void Refresh() {
		string newEmblemId = ConfigManager.DATA_GAMESAVE["equipped"]["emblem"].ToString();
		// An empty id means nothing is equipped, so the image and buy button are hidden and
		// selectedEmblemId is left unchanged.
		if (newEmblemId != null && newEmblemId.Length > 0) {
			imgEmblem.gameObject.SetActive(true);

			imgEmblem.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/" + newEmblemId);
			imgEmblemGlow.sprite = imgEmblem.sprite;

			btnBuy.gameObject.SetActive(true);

            selectedEmblemId = newEmblemId;
		} else {
			imgEmblem.gameObject.SetActive(false);

			btnBuy.gameObject.SetActive(false);
		}

		RenderListStats(newEmblemId);

		JsonData datas = new JsonData();
		// One row per emblem key, in config order, each carrying its config fields plus id and the
		// quantity stored under the same key in the save.
		for (int i = 0; i < ConfigManager.CONFIG_Equips["emblem"].Count; i++) {
			string key = ConfigManager.CONFIG_Equips["emblem"].GetKeyByIndex(i);
			int quantity = ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][key].ToInt();
			JsonData emblemData = ConfigManager.CONFIG_Equips["emblem"][key];
			JsonData data = emblemData.CloneData();
			data["id"] = key;
			data["quantity"] = quantity;
			datas.Add(data);
		}

		list.RenderList(datas);
	
        // Runs after RenderList so that OnItemClicked can find the equipped emblem among the
        // freshly rendered rows.
        if (string.IsNullOrEmpty(newEmblemId) == false) {
			OnItemClicked(newEmblemId);
		}
    }

	public void RenderListStats(string id) {
		if (string.IsNullOrEmpty(id)) {
			listStats.gameObject.SetActive(false);
		}
		else {
			listStats.gameObject.SetActive(true);
            
			JsonData emblemData = ConfigManager.CONFIG_Equips["emblem"][id];
			float quantity = ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][id].ToFloat();

			// Button label: MAX at or above maxEmblemQuantity, UPGRADE when at least one is owned,
			// and BUY when none is owned.
			if (quantity >= ConfigManager.maxEmblemQuantity) {
				txtBtnBuy.text = "MAX";
			} else if (quantity > 0) {
				txtBtnBuy.text = "UPGRADE";
			} else {
				txtBtnBuy.text = "BUY";
			}
			
			JsonData datas = new JsonData();
			for (int i = 0; i < emblemData["stats"].Count; i++) {
				// Stats whose base value is 0 or less get no row.
				if (emblemData["stats"][i].ToFloat() > 0) {
					JsonData itemData = new JsonData();
					itemData["label"] = emblemData["stats"].GetKeyByIndex(i).ToUpper();
					
					// Each extra copy beyond the first adds emblemQuantityAddPercent, and the
					// first stat gains double. For example, with a base of 10, quantity 3 and an
					// add percent of 5, the first stat is 10 + 2*5*2 = 30 and the others are 10 +
					// 2*5 = 20. CeilToInt then rounds up, so 12.2 is shown as 13%.
					float value = emblemData["stats"][i].ToFloat() + Mathf.Clamp((quantity - 1), 0, ConfigManager.maxEmblemQuantity) * ConfigManager.emblemQuantityAddPercent * (i == 0 ? 2 : 1);
					itemData["value"] = Mathf.CeilToInt(value).ToString() + "%";
					
					// Rows are highlighted only once the emblem has been upgraded past its first
					// copy.
					if (quantity > 1) {
						itemData["highlight"] = true;
					}
					
					datas.Add(itemData);
				}
			}
			
			listStats.RenderList(datas);
		}
	}

    public override void Open()
    {
		twnAlpha_statList.PlayForward();
		twnAlpha_emblemText.PlayForward();
		twnPos_emblem.PlayForward();

		GUIManager.instance.txtGold = GUIManager.instance.txtGolds[2];

        btnOpenForm.SetActive(false);

        GUIManager.instance.ZoomTo(zoomRect, 0.2f);

        // The width tween starts from the current width, so reversing midway through an open or
        // close continues from where the panel is.
        twnWidthU.from = twnWidthU.GetComponent<RectTransform>().sizeDelta.x;
        twnWidthU.to = maxWidth;
        twnWidthU.ResetToBeginning();
        twnWidthU.PlayForward();

        twnAlpha_glow.PlayForward();
        twnAlpha_close.PlayForward();
        twnAlpha_btnMain.PlayForward();

        GUIManager.instance.ShowBtnGold(false);
        objPowerRating.SetActive(true);

        // Refresh runs before base.Open, so the list and selection are filled in before the form
        // joins the stack.
        Refresh();

        base.Open();
    }

    public override void Close()
    {
        objPowerRating.SetActive(false);

		// If the previewed emblem is not owned, its image and stats are cleared. The equipped
		// emblem is then shown again by the block that follows.
		if (string.IsNullOrEmpty(selectedEmblemId) == false) {
			int quantity = ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][selectedEmblemId].ToInt();
			if (quantity <= 0) {
				imgEmblem.gameObject.SetActive(false);
				RenderListStats(null);
			}

            selectedEmblemId = null;
		}

		string equippedEmblemId = ConfigManager.DATA_GAMESAVE["equipped"]["emblem"].ToString();
		if (string.IsNullOrEmpty(equippedEmblemId) == false) {
			imgEmblem.gameObject.SetActive(true);

			imgEmblem.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/" + equippedEmblemId);
			imgEmblemGlow.sprite = imgEmblem.sprite;
		}

		btnBuy.gameObject.SetActive(false);

		twnAlpha_statList.PlayReverse();
		twnAlpha_emblemText.PlayReverse();
		twnPos_emblem.PlayReverse();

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

	/// <summary>
	/// Setting lastForm makes FormGold.Close reopen this form when the gold shop closes.
	/// </summary>
	public void OnBuyGoldClicked() {
		GUIManager.instance.formGold.lastForm = this;
		Close();
		GUIManager.instance.formGold.Open();
	}
    
     /// <summary>
     /// Assigning null only unmarks the previous row. Any non-null item is previewed, and it
     /// becomes equipped if its quantity is above 0.
     /// </summary>
     public ListItemEquip selectedItem {
         get {
             return _selectedItem;
         }
         set {
			if (_selectedItem != null) {
				_selectedItem.MarkSelected(false);
			}

			_selectedItem = value;
			if (_selectedItem != null) {
				_selectedItem.MarkSelected(true);
                
				string newEmblemId = _selectedItem.itemData["id"].ToString();

				int quantity = ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][newEmblemId].ToInt();
				// Only owned emblems are equipped: the save is written immediately, and the
				// equipped marker moves to this row.
				if (quantity > 0) {
					ConfigManager.DATA_GAMESAVE["equipped"]["emblem"] = newEmblemId;
					ConfigManager.SaveGame();

					equippedItem = _selectedItem;

					GUIManager.instance.UpdatePowerRating();
					SingletonGame<GPSManager>.Instance.PutPowerRating();
				}
				
				btnBuy.gameObject.SetActive(true);

                selectedEmblemId = newEmblemId;

				imgEmblem.gameObject.SetActive(true);

				imgEmblem.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/" + newEmblemId);
				imgEmblemGlow.sprite = imgEmblem.sprite;

                RenderListStats(newEmblemId);

				twnAlpha_emblemFlash.PlayFromStart();
				frEmblem.Play();
			}
         }
     }
     
     /// <summary>
     /// Moves the equipped marker from the old row to the new one. Null just clears it.
     /// </summary>
     public ListItemEquip equippedItem {
         get {
             return _equippedItem;
         }
         set {
			if (_equippedItem != null) {
				_equippedItem.MarkEquipped(false);
			}

			_equippedItem = value;

			if (_equippedItem != null) {
				_equippedItem.MarkEquipped(true);
			}
         }
     }
	
	/// <summary>
	/// When no row is passed, the row is looked up by id among the rendered items. If none matches,
	/// eItem stays null and the selection is cleared.
	/// </summary>
	public void OnItemClicked(string id, ListItemEquip eItem = null) {
		if (eItem == null) {
			for (int i = 0; i < list.items.Count; i++) {
				if (list.items[i].itemData["id"].ToString() == id) {
					eItem = list.items[i].GetComponent<ListItemEquip>();
					break;
				}
			}
		}

		selectedItem = eItem;
	}

    public ListItemEquip _selectedItem;
    public ListItemEquip _equippedItem;

    /// <summary>
    /// Opens the purchase popup and then fills it with the emblem being previewed.
    /// </summary>
    public void OnClickBuy() {
		GUIManager.instance.popUpEquip.Open();
		GUIManager.instance.popUpEquip.RenderItem(selectedEmblemId);
	}
}

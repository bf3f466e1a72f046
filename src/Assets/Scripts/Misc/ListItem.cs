/*
 * Shows a JSON entry's "label" and "value" fields, and colors the value with highlightColor when
 * the entry has a true "highlight" field.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ListItem : MonoBehaviour
{
	public Text txtLabel;
	public Text txtValue;
	public JsonData itemData;
	public Color highlightColor;
	/// <summary>
	/// The value text's original color, captured on the first render.
	/// </summary>
	Color normalColor;
	bool normalColorKept;

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}
	
	public virtual void RenderItem(JsonData _itemData)
	{
		itemData = _itemData;
		if (txtLabel != null)
			txtLabel.text = itemData == null ? string.Empty : itemData["label"].ToString();
		if (txtValue != null)
		{
			txtValue.text = itemData == null ? string.Empty : itemData["value"].ToString();
			// Captured only once, so a highlighted render cannot overwrite the saved normal color.
			if (!normalColorKept)
			{
				normalColor = txtValue.color;
				normalColorKept = true;
			}
			if (itemData.ContainsKey("highlight") && itemData["highlight"].ToBool())
				txtValue.color = highlightColor;
			else
				txtValue.color = normalColor;
		}
	}
}

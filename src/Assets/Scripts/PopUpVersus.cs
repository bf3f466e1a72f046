using UnityEngine;

// Explains the reputation wager before the first versus match.
public class PopUpVersus : PopUpBase
{
    public override void OnClickYes()
    {
        // The flag is cleared and saved before the versus form opens.
        ConfigManager.DATA_GAMESAVE["showWagerInfo"] = false;
        ConfigManager.SaveGame();
        base.OnClickYes();
        GUIManager.instance.OpenFormVersus();
    }
}

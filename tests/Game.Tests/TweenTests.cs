/*
 * Checks two tween-driven UI pieces built on bare Host objects. One is a PopUpMisc that fades in,
 * calls its answer back when a button is clicked and deactivates once its fade-out ends. The other
 * is the gold text, whose TweenNumber counts from the old amount to the new one.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TweenTests
{
    [Fact]
    public void AnsweredPopUpCallsBackAndHidesWhenItsFadeEnds()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        GUIManager.instance = null;
        var popUp = Wiring.Make<PopUpMisc>();
        popUp._twnAlpha_cg = popUp.GetComponent<TweenAlpha>();
        popUp._cnvGrp = popUp.GetComponent<CanvasGroup>();
        Wiring.Wire(popUp);
        bool? answer = null;

        popUp.ShowPopUp("QUIT", "Leave the game?", yes => answer = yes);
        Host.Run(0.5f);
        Assert.True(popUp.gameObject.activeSelf);
        Assert.Equal(1f, popUp.cnvGrp.alpha);

        popUp.OnClickYes();
        Assert.True(answer);
        // The answer arrives at once, but the pop-up stays active until the fade-out has run.
        Assert.True(popUp.gameObject.activeSelf);
        Host.Run(0.5f);

        Assert.Equal(0f, popUp.cnvGrp.alpha);
        Assert.False(popUp.gameObject.activeSelf);
    }

    [Fact]
    public void GoldCountsUpAndIsReadBackFromItsText()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        Wiring.Boot();
        Text gold = Wiring.Make<Text>("txtGold");
        gold.gameObject.AddComponent<TweenNumber>().enabled = false;
        gold.text = "500";
        gold.gameObject.SetActive(true);
        var gui = Wiring.Make<GUIManager>();
        gui.txtGolds = new[] { gold };
        gui.txtGold = gold;
        GUIManager.instance = gui;
        try
        {
            ConfigManager.AddGold(250);
            Host.Run(0.5f);
            int halfway = int.Parse(gold.text);
            // The reading at 0.5 seconds must lie strictly between the old and new amounts, so the
            // count is gradual; by 1.1 seconds it has reached 750.
            Assert.InRange(halfway, 501, 749);
            Host.Run(0.6f);
            Assert.Equal("750", gold.text);

            ConfigManager.AddGold(-100);
            Host.Run(1.1f);
            Assert.Equal("650", gold.text);
        }
        finally
        {
            // Cleared in finally so later tests do not inherit this GUIManager as the instance.
            GUIManager.instance = null;
        }
    }
}

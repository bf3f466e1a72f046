/*
 * Fills the end-of-match board in one Show call. It sets the title and its colour by result,
 * builds the score rows as JSON for the list to render, and shows the emblem when one dropped. On
 * a story win it also keeps the stage's best score. Gold gets a breakdown by part only on a win,
 * and every row value is stored as a string.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

// The board shown at the end of a match: result, score rows, gold earned step by step, RP and a dropped emblem.
public class ScoreBoard : MonoBehaviour
{
    public Color cWin, cLose;
    public Text txtTitle;
    public GameObject containerScore, containerCredit, btnUpgradeContainer;
    public ListBase listScore;
    public GameObject containerEmblem;
    public Image imgEmblem;

    public void Show(bool isWin, float score, int maxCombo, float rewardGold, string droppedEmblemId, float rewardRep,
        float goldLastHit, float goldTime, float goldWin)
    {
        gameObject.SetActive(true);
        containerScore.SetActive(true);
        containerCredit.SetActive(false);
        btnUpgradeContainer.SetActive(true);

        txtTitle.text = isWin ? "VICTORY" : "DEFEATED";
        txtTitle.color = isWin ? cWin : cLose;

        JsonData rows = new JsonData();
        rows.Add(Row("SCORE", Mathf.RoundToInt(score)));
        rows.Add(Row("MAX COMBO", maxCombo));

        JsonData rowGold = Row("GOLD", Mathf.CeilToInt(rewardGold));
        if (isWin)
        {
            // Counted up one part at a time: win, time left, last hits, then the rest (score, versus bonus).
            JsonData add = new JsonData();
            JsonData addVal = new JsonData();
            float total = 0;
            // Example: goldWin 50, goldTime 12.7, goldLastHit 0 and rewardGold 80 give +50 WIN
            // (50), +12 TIME (62) and no LAST HIT line, then +18 BONUS (80); the floored-off 0.7
            // ends up in the bonus.
            int parts = AddGold(add, addVal, ref total, "WIN", goldWin)
                + AddGold(add, addVal, ref total, "TIME", goldTime)
                + AddGold(add, addVal, ref total, "LAST HIT", goldLastHit);
            parts += AddGold(add, addVal, ref total, "BONUS", rewardGold - total);
            // A single part would only repeat the row's own value, so the breakdown is attached
            // only when there are two or more parts.
            if (parts > 1)
            {
                rowGold["add"] = add;
                rowGold["addVal"] = addVal;
            }
        }
        rows.Add(rowGold);
        rows.Add(Row("RP", Mathf.CeilToInt(rewardRep)));
        listScore.RenderList(rows);

        bool hasEmblem = !string.IsNullOrEmpty(droppedEmblemId);
        containerEmblem.SetActive(hasEmblem);
        if (hasEmblem)
        {
            imgEmblem.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/" + droppedEmblemId);
        }

        if (isWin && GameManager.isStory)
        {
            SaveStoryScore((int)GameManager.stageLevel, Mathf.RoundToInt(score));
        }
    }

    public void StartCor(IEnumerator routine)
    {
        StartCoroutine(routine);
    }

    JsonData Row(string label, int value)
    {
        JsonData row = new JsonData();
        row["label"] = label;
        row["value"] = value.ToString();
        return row;
    }

    /// <summary>
    /// Adds one breakdown line and the running total it reaches, floored to whole gold; a part
    /// under 1 adds nothing and counts 0 toward the parts.
    /// </summary>
    int AddGold(JsonData add, JsonData addVal, ref float total, string label, float gold)
    {
        int amount = Mathf.FloorToInt(gold);
        if (amount <= 0)
        {
            return 0;
        }
        total += amount;
        add.Add("+" + amount + " " + label);
        addVal.Add(Mathf.CeilToInt(total));
        return 1;
    }

    // Keeps the best score of each story stage; their sum is the story leaderboard score.
    void SaveStoryScore(int stage, int score)
    {
        JsonData scores = ConfigManager.DATA_GAMESAVE["story"]["score"];
        // Pads the list with zeros up to the stage index, so a first win on stage 3 with an empty
        // list leaves four entries.
        while (scores.Count <= stage)
        {
            scores.Add(0);
        }
        // Saves and reports to the leaderboard only when the new score beats the one already kept.
        if (scores[stage].ToInt() < score)
        {
            scores[stage] = score;
            ConfigManager.SaveGame();
            SingletonGame<GPSManager>.Instance.PutStoryScore();
        }
    }
}

/*
 * Shows the highest generation's number and its stats, turned into display values: strength 4^s,
 * speed 4^s/4 per second, and luck as a 10+10s percent chance with a 4^s multiplier.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenInfoPanel : MonoBehaviour
{
    GenInfoUI genInfoUI;
    GameStatus gameStatus;
    [SerializeField] Text GenNumber;
    [SerializeField] Text strengthValue;
    [SerializeField] Text speedValue;
    [SerializeField] Text luckValue;
    int index;
    float[] stats = new float[3];
    void Awake()
    {
        CollectPanelInfo();
    }

    public void CollectPanelInfo() {
        genInfoUI = FindObjectOfType<GenInfoUI>();
        gameStatus = FindObjectOfType<GameStatus>();
        // getHighestGen also activates the shop's generation buttons as a side effect.
        index = gameStatus.getHighestGen();
        GenNumber.text = "Gen #" + index;
        stats[0] = gameStatus.generationStat[index,0];
        stats[1] = gameStatus.generationStat[index, 1];
        stats[2] = gameStatus.generationStat[index, 2];
        ApplyStats();
    }

    /// <summary>
    /// Example: a stat of 2 shows strength 16, speed 4/s and luck "30% 16x".
    /// </summary>
    void ApplyStats() {
        float tempStr = Mathf.Pow(4f, stats[0]);
        float tempSpd = Mathf.Pow(4f, stats[1]) / 4f;
        float tempLckChance = 10f + stats[2]*10f;
        float tempLckAmnt = Mathf.Pow(4f, stats[2]);
        strengthValue.text = tempStr.ToString();
        speedValue.text = tempSpd.ToString() + "/s";
        luckValue.text = tempLckChance.ToString() + "% " + tempLckAmnt.ToString() + "x";
    }
}

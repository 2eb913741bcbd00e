/*
 * A serializable snapshot of GameStatus progress built in one constructor call. It first refreshes
 * the per-generation being counts, then copies the scalar values. Per-generation values are copied
 * only for generations 0 through highestGeneration, so higher slots keep their default of 0. The
 * three columns of the generation-stat table are split into separate strength, speed and luck
 * arrays.
 */
using UnityEngine;

[System.Serializable]
public class GameData
{
    public int highestGeneration = 0;
    public float currency = 0.0f;
    public float statUpCost = 0;
    public float spawnTimeUpgradeCost = 0;
    public float spawnTime;


    public int[] generationSpriteIndex = new int[11];

    public float[] genCost = new float[11];
    public int[] beingsInGen = new int[11];
    public int[] generationStrength = new int[11];
    public int[] generationSpeed = new int[11];
    public int[] generationLuck = new int[11];

    public GameData(GameStatus gameStatus)
    {
        // Refreshing first means beingsInGen reflects the beings present when the snapshot is
        // taken.
        gameStatus.UpdateBeingsInAllGens();

        highestGeneration = gameStatus.highestGeneration;
        Debug.Log("Highest Gen set to " + highestGeneration + "/" + gameStatus.highestGeneration);

        currency = gameStatus.currency;

        statUpCost = gameStatus.statUpgradeCost;
        spawnTimeUpgradeCost = gameStatus.spawnTimeUpgradeCost;
        spawnTime = gameStatus.spawnTime;

        // Sizing the arrays at 11 slots assumes highestGeneration stays within 0..10.
        for (int g = 0; g <= highestGeneration; g++)
        {
            genCost[g] = gameStatus.generationCost[g];
            generationSpriteIndex[g] = gameStatus.genSpriteIndex[g];
            generationStrength[g] = gameStatus.generationStat[g, 0];
            generationSpeed[g] = gameStatus.generationStat[g, 1];
            generationLuck[g] = gameStatus.generationStat[g, 2];
            beingsInGen[g] = gameStatus.beingsInGen[g];
        }
    }
}

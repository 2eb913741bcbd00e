/*
 * Holds the game's progress: the highest generation reached, the stats of each generation,
 * currency, upgrade costs and how many beings each generation has. Start finds the GenInfoUI,
 * SpawnShopUI and BeingSpawner, marks every sprite index as uncomputed, then loads the save, which
 * replaces all existing Evolvers with freshly spawned ones. After that a coroutine saves every 30
 * seconds. Upgrades spend currency, raise one stat of the highest generation and refresh the
 * beings and info panel of that generation. Each save first refreshes all texts and then writes
 * this object through SaveSystem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameStatus : MonoBehaviour
{
    private GenInfoUI genInfoUI;
    private SpawnShopUI spawnShopUI;
    private BeingSpawner beingSpawner;

    [Header("Generation")]
    [SerializeField] public int highestGeneration = 0;
    /// <summary>
    /// Per-generation cached sprite choice; -1 means getGenSpriteIndex has not computed it yet.
    /// </summary>
    [SerializeField] public int[] genSpriteIndex = new int[11];
    [SerializeField] public int[] beingsInGen = new int[11];

    //Upgrade Stuff;
    [SerializeField] public float statUpgradeCost = 100f;
    [SerializeField] public float[] generationCost = new float[11];
    [SerializeField] Text[] statValueText = new Text[3];
    [SerializeField] Text[] statCostText = new Text[3];

    /// <summary>
    /// Indexed [generation, stat], where stat 0 is Strength, 1 is Speed and 2 is Luck.
    /// </summary>
    public int[,] generationStat = new int[11, 3];

    [Header("Shop Components")]
    //Economy
    [SerializeField] public float currency = 0;
    [SerializeField] Text currencyText;

    //Spawn Members
    [SerializeField] public float spawnTimeUpgradeCost = 100f;
    [SerializeField] public float spawnTime = 8f;

    void Start()
    {
        Debug.Log("Starting GameStatus");
        genInfoUI = FindObjectOfType<GenInfoUI>();
        spawnShopUI = FindObjectOfType<SpawnShopUI>();
        beingSpawner = FindObjectOfType<BeingSpawner>();

        // The -1 reset has to come before Load, so that sprite indices from the save win over it.
        setGenSpriteIndex();
        Load();
        StartCoroutine(AutoSave());
    }

    /// <summary>
    /// Runs for as long as this component's coroutines are not stopped, saving once every 30
    /// seconds.
    /// </summary>
    IEnumerator AutoSave() {
        while(true) {
            yield return new WaitForSeconds(30);
            Save();
        }
    }

    private void setGenSpriteIndex() {
        for(int i = 0; i < genSpriteIndex.Length; i++) {
            genSpriteIndex[i] = -1;
        }
    }

    /// <summary>
    /// Reaching generation 11 quits the application without saving; any lower value is saved at
    /// once.
    /// </summary>
    public void setHighestGen(int gen) {
        highestGeneration = gen;
        if(highestGeneration == 11) {
            Application.Quit();
            return;
        }
        Save();
    }

    /// <summary>
    /// Also activates the spawn buttons for the unlocked generations, so callers that only read the
    /// value still refresh the shop.
    /// </summary>
    public int getHighestGen() {
        SetCurrentSpawnButtons();
        return highestGeneration;
    }

    /// <summary>
    /// Button slot i-3 belongs to generation i, so with highestGeneration 5 the slots 0 and 1
    /// (generations 3 and 4) are activated.
    /// </summary>
    private void SetCurrentSpawnButtons() {
        if(highestGeneration > 2) {
            for(int i = 3; i < highestGeneration; i++) {
                spawnShopUI.ActivateGenButton(i - 3);
            }
        }
    }

    public void SetGenStat(int gen, int stat, int value) {
        generationStat[gen, stat] = value;
    }

    public int GetGenStat(int gen, int stat) {
        return generationStat[gen, stat];
    }

    /// <summary>
    /// Returns the cached value once it is 0 or above. Otherwise it picks a sprite from the three
    /// stats and caches the result.
    /// </summary>
    public int getGenSpriteIndex(int gen) {
        int SpriteResult = 0;
        if(genSpriteIndex[gen] >= 0) {
            return genSpriteIndex[gen];
        } else {
            float[] tempStats = new float[3];
            string[] tempNames = new string[3] {"Strength", "Speed", "Luck"};
            for (int i = 0; i < 3; i++) {
                tempStats[i] = generationStat[gen, i];
            }
            // Two passes of bubble sort put the stats in ascending order and move the names along
            // with them, so index 2 holds the largest stat.
            for (int i = 0; i < 2; i++) {
                for (int j = 0; j < 2-i; j++) {
                    if(tempStats[j] > tempStats[j+1]) {
                        float tempFloat = tempStats[j];
                        string tempString = tempNames[j];
                        tempStats[j]= tempStats[j+1];
                        tempNames[j] = tempNames[j+1];
                        tempStats[j+1] = tempFloat;
                        tempNames[j+1] = tempString;
                    }
                }
            }
            // One stat more than double the next gives a single-stat sprite (1, 3 or 5). Otherwise
            // the top two give a pair sprite (2, 4 or 6) when the second beats the lowest, or 0
            // when the two lower stats tie. Example: Strength 5, Speed 1, Luck 2 sorts to Speed 1,
            // Luck 2, Strength 5; 5 > 4, so the result is 1. All zeros fall through to 0.
            if(tempStats[2] > tempStats[1]*2) {
                if(tempNames[2] == "Strength") {
                    SpriteResult = 1;
                }
                if(tempNames[2] == "Speed") {
                    SpriteResult = 3;
                }
                if(tempNames[2] == "Luck") {
                    SpriteResult = 5;
                }
            } else if (tempStats[2] <= tempStats[1]*2 && tempStats[1] > tempStats[0]) {
                if((tempNames[2] == "Strength" && tempNames[1] == "Speed") || (tempNames[1] == "Strength" && tempNames[2] == "Speed")) {
                   SpriteResult = 2; 
                }
                if((tempNames[2] == "Speed" && tempNames[1] == "Luck") || (tempNames[1] == "Speed" && tempNames[2] == "Luck")) {
                   SpriteResult = 4; 
                }
                if((tempNames[2] == "Luck" && tempNames[1] == "Strength") || (tempNames[1] == "Luck" && tempNames[2] == "Strength")) {
                   SpriteResult= 6; 
                }
            } else if (tempStats[2] <= tempStats[1]*2 && tempStats[1] == tempStats[0])
            {
                SpriteResult = 0;
            }
            // Caches the result, so later stat changes do not change this generation's sprite.
            genSpriteIndex[gen] = SpriteResult;
            return SpriteResult;
        }
    }

    /// <summary>
    /// Subtracts without a floor, so callers must check the balance before spending.
    /// </summary>
    public void ChangeCurrency(bool add, float value) {
        if(add == true) {
            currency += value;
        } else if(add == false) {
            currency -= value;
        }
        UpdateCurrencyText();
    }

    void UpdateCurrencyText() {
        currencyText.text = currency.ToString();
    }

    public float GetCurrency() {
        return currency;
    }

    //Upgrades
    public void UpgradeGenStrength() {
        // The balance must be strictly greater than the cost. The single statUpgradeCost is shared
        // by all three stats and grows a hundredfold after each purchase, for example 100 becomes
        // 10000.
        if(currency > statUpgradeCost) {
            ChangeCurrency(false, statUpgradeCost);
            SetGenStat(highestGeneration, 0, GetGenStat(highestGeneration, 0) + 1);
            statUpgradeCost *= 100;
            UpdateAllText();
        }
    }
    void UpdateStrengthText() {
        // Shows the current value and the value after the next upgrade, for example "2 > 3".
        statValueText[0].text = GetGenStat(highestGeneration, 0).ToString() + " > " + (GetGenStat(highestGeneration, 0) + 1).ToString();
        statCostText[0].text = statUpgradeCost.ToString();
        UpdateHighestGenBeings();
    }
    public void UpgradeGenSpeed() {
        if(currency > statUpgradeCost) {
            ChangeCurrency(false, statUpgradeCost);
            SetGenStat(highestGeneration, 1, GetGenStat(highestGeneration, 1) + 1);
            statUpgradeCost *= 100;
            UpdateAllText();
        }
    }
    void UpdateSpeedText() {
        statValueText[1].text = GetGenStat(highestGeneration, 1).ToString() + " > " + (GetGenStat(highestGeneration, 1) + 1).ToString();
        statCostText[1].text = statUpgradeCost.ToString();
        UpdateHighestGenBeings();
    }
    public void UpgradeGenLuck() {
        if(currency > statUpgradeCost) {
            ChangeCurrency(false, statUpgradeCost);
            SetGenStat(highestGeneration, 2, GetGenStat(highestGeneration, 2) + 1);
            statUpgradeCost *= 100;
            UpdateAllText();
        }
    }
    void UpdateLuckText() {
        statValueText[2].text = GetGenStat(highestGeneration, 2).ToString() + " > " + (GetGenStat(highestGeneration, 2) + 1).ToString();
        statCostText[2].text = statUpgradeCost.ToString();
        UpdateHighestGenBeings();
    }

    /// <summary>
    /// Re-applies the highest generation to each of its beings. The info panel is refreshed once
    /// for each matching being.
    /// </summary>
    void UpdateHighestGenBeings() {
        var beings = FindObjectsOfType<Evolver>();
        foreach(var being in beings) {
            if(being.GetGen() == highestGeneration) {
                being.SetBeing(highestGeneration);
                genInfoUI.RespawnPanel(highestGeneration);
            }
        }
    }

    /// <summary>
    /// Each stat text also refreshes the highest generation's beings, so this runs that refresh
    /// three times.
    /// </summary>
    public void UpdateAllText() {
        UpdateStrengthText();
        UpdateSpeedText();
        UpdateLuckText();
        UpdateCurrencyText();
    }

    //Save Stuff
    public void Save() {
        // Texts and shop costs are refreshed before the data is written.
        UpdateAll();
        SaveSystem.SaveData(this);
    }
    public void Load() {
        Debug.Log("SaveSystem Count: " + FindObjectsOfType<GameStatus>().Length);
        // A null result (no save file) keeps the current field values, but the beings are still
        // rebuilt.
        GameData data = SaveSystem.LoadData();

        if(data != null) {
            highestGeneration = data.highestGeneration;
            Debug.Log("Highest Gen set to " + data.highestGeneration + "/" + highestGeneration);
            currency = data.currency;
            statUpgradeCost = data.statUpCost;
            spawnTimeUpgradeCost = data.spawnTimeUpgradeCost;
            spawnTime = data.spawnTime;
            // Only generations 0 through highestGeneration are copied from the save; higher slots
            // keep their current values.
            for (int i = 0; i <= highestGeneration; i++) {
                generationCost[i] = data.genCost[i];
                genSpriteIndex[i] = data.generationSpriteIndex[i];
                generationStat[i,0] = data.generationStrength[i];
            }
            for (int i = 0; i <= highestGeneration; i++) {
                generationStat[i,1] = data.generationSpeed[i];
            }
            for (int i = 0; i <= highestGeneration; i++) {
                generationStat[i,2] = data.generationLuck[i];
            }
            for (int i = 0; i <= highestGeneration; i++) {
                beingsInGen[i] = data.beingsInGen[i];
            }
        }
        // Existing Evolvers are destroyed before respawning so that the counts in beingsInGen are
        // not doubled.
        DeleteAllBeings();
        SpawnAllBeings();
        UpdateAll();
    }

    void DeleteAllBeings() {
        var beings = FindObjectsOfType<Evolver>();
        foreach(var being in beings) {
            Destroy(being.gameObject);
        }
    }

    /// <summary>
    /// Spawns beingsInGen[i] beings for each unlocked generation, through the shop's spawner.
    /// </summary>
    void SpawnAllBeings() {
        for (int i = 0; i <= highestGeneration; i++) {
            for(int j = 0; j < beingsInGen[i]; j++) {
                Debug.Log("Spawning");
                spawnShopUI.SpawnBeing(i);
            }
        }
    }

    /// <summary>
    /// Removes the save file but leaves every in-memory value as it is.
    /// </summary>
    public void Delete() {
        SaveSystem.DeleteData();
        UpdateAll();
    }

    private void UpdateAll() {
        UpdateAllText();
        // Cost texts are refreshed only for generations below highestGeneration.
        for(int i = 0; i < highestGeneration; i++) {
            spawnShopUI.UpdateCostText(i);
        }
        beingSpawner.UpdateSpawnText();
    }

    /// <summary>
    /// Zeroes the counts for generations 0 through highestGeneration, then counts the Evolvers by
    /// their generation field. Higher generations are left untouched.
    /// </summary>
    public void UpdateBeingsInAllGens() {
        for(int i = 0; i < highestGeneration + 1; i++) {
            beingsInGen[i] = 0;
        }
        for(int i = 0; i < highestGeneration + 1; i++) {
            var beings = FindObjectsOfType<Evolver>();
            foreach(var being in beings) {
                if(being.generation == i) {
                    beingsInGen[i] += 1;
                }
            }
        }
    }
}

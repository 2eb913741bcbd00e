/*
 * Runs the being shop: it slides the shop panel in and out, sets and displays the generation
 * prices, buys beings and spawns them at random positions. GameStatus calls it to unlock the
 * buttons of higher generations and to respawn saved beings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SpawnShopUI : MonoBehaviour
{
    [SerializeField] Evolver being;
    /// <summary>
    /// Slot i serves generation i; GameStatus passes generation minus 3 to ActivateGenButton.
    /// </summary>
    [SerializeField] GameObject[] spawnGenButton = new GameObject[10];
    [SerializeField] Text[] genCostText = new Text[10];
    [Header("Spawn Parameters")]
    [SerializeField] float xSpawnMin = -2f;
    [SerializeField] float xSpawnMax = 2f;
    [SerializeField] float ySpawnMin = -3f;
    [SerializeField] float ySpawnMax = 3f;
    float[] yPosition = new float[2];
    SpawnShopUI spawnShopUI;
    GameStatus gameStatus;
    int posIndex;
    // Start is called before the first frame update
    void Start()
    {
        gameStatus = FindObjectOfType<GameStatus>();
        spawnShopUI = FindObjectOfType<SpawnShopUI>();
        yPosition[0] = 10f;
        yPosition[1] = 0f;
        transform.position = new Vector2(transform.position.x, yPosition[0]);
        // All generation buttons start hidden until GameStatus activates them.
        for(int i = 0; i < 10; i++) {
            spawnGenButton[i].SetActive(false);
        }
        for (int i = 0; i < 10; i++) {
            // Base prices grow tenfold per generation: 10, 100, 1000 and so on up to generation 9.
            gameStatus.generationCost[i] = Mathf.Pow(10f, i) * 10;
            UpdateCostText(i);
        }
    }

    public void ToggleUI() {
        StopAllCoroutines();
        StartCoroutine(ToggleMenu());
    }

    IEnumerator ToggleMenu() {
        if(posIndex == 0) {
            posIndex = 1;
        } else {
            posIndex = 0;
        }

        Vector3 targetPos = new Vector2(transform.position.x, yPosition[posIndex]);
        // Slide speed is distance squared plus 0.1, fixed when the slide starts.
        float speed = Mathf.Pow(Vector2.Distance(transform.position, targetPos), 2) + 0.1f;

        while(transform.position != targetPos) {
            transform.position = Vector3.MoveTowards(transform.position, targetPos, Time.deltaTime*speed);
            yield return new WaitForSeconds(.01f);
        }
    }

    public void BuyBeing(int gen) {
        // The balance must be strictly greater than the price. After each purchase the price
        // doubles, for example 10, then 20, then 40.
        if(gameStatus.GetCurrency() > gameStatus.generationCost[gen]) {
            gameStatus.ChangeCurrency(false, gameStatus.generationCost[gen]);
            SpawnBeing(gen);
            IncreaseCost(gen);
            UpdateCostText(gen);
        }
    }

    //Spawner Functions
    public void SpawnBeing(int gen) {
        // Uses the prefab of the SpawnShopUI found in Start, placed at a random point inside the
        // spawn rectangle.
        Evolver tempBeing = Instantiate(spawnShopUI.being, new Vector2(Random.Range(xSpawnMin, xSpawnMax), Random.Range(ySpawnMin, ySpawnMax)), Quaternion.identity);
        tempBeing.SpawnBeing(gen);
    }

    void IncreaseCost(int gen) {
        gameStatus.generationCost[gen] *= 2;
    }

    public void UpdateCostText(int gen) {
        genCostText[gen].text = gameStatus.generationCost[gen].ToString();
    }

    public void ActivateGenButton(int gen) {
        spawnGenButton[gen].SetActive(true);
    }
}

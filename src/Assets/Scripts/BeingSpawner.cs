/*
 * Periodically drops clickable deployment markers at random points in a fixed box, as children of
 * this object, never keeping more than maxDeployers (6) at once. existingDeployers is the shared
 * slot count: SpawnBeing raises it, and each marker calls RemoveDeployer when clicked.
 * UpgradeSpawnSpeed spends currency to shorten gameStatus.spawnTime. Because the Spawn loop
 * rereads that value on every wait, an upgrade applies from the next cycle on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BeingSpawner : MonoBehaviour
{
    private GameStatus gameStatus;

    [Header("Spawn Parameters")]
    [SerializeField] private float xSpawnMin = -2.0f;
    [SerializeField] private float xSpawnMax = 2.0f;
    [SerializeField] private float ySpawnMin = -3.0f;
    [SerializeField] private float ySpawnMax = 3.0f;

    private int maxDeployers = 6;
    [SerializeField] private BeingDeployment spawnDeployer;

    [SerializeField] private Text spawnDetailText;
    [SerializeField] private Text spawnUpgradeText;

    private int existingDeployers = 0;

    // Start is called before the first frame update
    void Start()
    {
        gameStatus = FindObjectOfType<GameStatus>();
        UpdateSpawnText();

        StartCoroutine(Spawn());
    }

    private IEnumerator Spawn()
    {
        while (true)
        {
            // spawnTime is read again each pass, so upgrades change the interval without
            // restarting the coroutine.
            yield return new WaitForSeconds(gameStatus.spawnTime);
            SpawnBeing();
        }
    }

    public void SpawnBeing()
    {
        if (existingDeployers < maxDeployers)
        {
            // Float Random.Range includes both bounds, so markers can land on the edge of the box.
            Vector2 spawnEgg = new Vector2(Random.Range(xSpawnMin, xSpawnMax), Random.Range(ySpawnMin, ySpawnMax));

            Instantiate(spawnDeployer, spawnEgg, Quaternion.identity, this.gameObject.transform);
            existingDeployers++;
        }
    }

    public void RemoveDeployer()
    {
        existingDeployers--;
    }

    public void UpgradeSpawnSpeed()
    {
        // The currency check is strict, so having exactly the cost is not enough. For example,
        // with spawnTime 2, cost 100 and currency 150, this gives spawnTime 1.5 and cost 1000.
        if (gameStatus.GetCurrency() > gameStatus.spawnTimeUpgradeCost && gameStatus.spawnTime > 0)
        {
            gameStatus.ChangeCurrency(false, gameStatus.spawnTimeUpgradeCost);
            gameStatus.spawnTime -= 0.5f;
            gameStatus.spawnTimeUpgradeCost *= 10;
            UpdateSpawnText();

        }
    }

    public void UpdateSpawnText()
    {
        // Previews the current and next interval, e.g. "2s > 1.5s".
        spawnDetailText.text = gameStatus.spawnTime.ToString() + "s > " + (gameStatus.spawnTime - 0.5f).ToString() + "s";
        spawnUpgradeText.text = gameStatus.spawnTimeUpgradeCost.ToString();
    }
}

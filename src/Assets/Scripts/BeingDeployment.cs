/*
 * A clickable marker that turns into a generation-0 being where it sits. On click it instantiates
 * the Evolver prefab at its own position and frees a slot in BeingSpawner. It then starts the
 * being, refreshes GameStatus's per-generation counts and destroys itself.
 */
using UnityEngine;

public class BeingDeployment : MonoBehaviour
{
    private GameStatus gameStatus;
    private BeingSpawner beingSpawner;

    [Header("Spawn Parameters")]
    [SerializeField] private float xSpawnMin = -2.0f;
    [SerializeField] private float xSpawnMax = 2.0f;
    [SerializeField] private float ySpawnMin = -3.0f;
    [SerializeField] private float ySpawnMax = 2.0f;

    [Header("Variables")]
    [SerializeField] private float fallSpeed = 0.1f;

    [SerializeField] private Evolver being;

    private Vector2 spawnTarget;

    void Start()
    {
        beingSpawner = FindObjectOfType<BeingSpawner>();
        gameStatus = FindObjectOfType<GameStatus>();
    }

    void Update()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, -1);
    }

    private void OnMouseDown()
    {
        // The serialized prefab field is overwritten with the new instance. This does no harm
        // because the marker is destroyed a few lines later.
        being = Instantiate(being, transform.position, Quaternion.identity);
        beingSpawner.RemoveDeployer();

        being.SpawnBeing(0);
        gameStatus.UpdateBeingsInAllGens();
        Destroy(gameObject);
    }
}

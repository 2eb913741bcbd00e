/*
 * A being that wanders inside the box of its current page, earns currency on a timer, and can be
 * dragged. When dropped next to a being of the same generation, it merges with it into the next
 * generation. Its three stats come from GameStatus per generation; ApplyStats turns them into
 * production values and then calls ChangePage to send the being to the page its generation belongs
 * to. Each generation has its own physics layer (generation + 9), and layer 8 is used briefly
 * during merge raycasts. The Move and Produce coroutines are stopped and restarted by dragging and
 * by page moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using UnityEngine;
using static UnityEngine.EventSystems.EventTrigger;

public class Evolver : MonoBehaviour
{
    Camera camera;
    SpriteRenderer spriteRenderer;
    Upgrade upgrade;
    GameStatus gameStatus;
    Animator animator;
    ChangeArea changeArea;
    GenInfoUI genInfoUI;

    [SerializeField] GameObject CurrencyHome;
    [SerializeField] GameObject currencyDrop;

    [System.Serializable]
    public class array
    {
        public Sprite[] sprites = new Sprite[7];
    }
    public array[] generationSpritesArray = new array[11];

    /// <summary>
    /// These bounds are relative to page 0. Every use adds page*6 to the x range.
    /// </summary>
    [Header("Spawn Parameters")]
    [SerializeField] private float xSpawnMin = -2.25f;
    [SerializeField] private float xSpawnMax = 2.25f;
    [SerializeField] private float ySpawnMin = -4.5f;
    [SerializeField] private float ySpawnMax = 3.0f;

    Evolver otherBeing;
    Collider2D currentCollision;
    Vector2 targetPos;

    /// <summary>
    /// Index 0 drives producePower, 1 the produce interval and 2 the extra-drop chance and
    /// multiplier (see ApplyStats).
    /// </summary>
    int[] stats = new int[3];

    /// <summary>
    /// These defaults are replaced by ApplyStats as soon as SetBeing runs.
    /// </summary>
    private float produceIntervalTime = 2;
    private float producePower = 1.0f;
    private float produceExtraChance = 10;
    private float produceExtraMultiplier = 2.0f;
    private float produceOutput;

    private float xDif;
    private float yDif;

    private float castDistance = 0.5f;

    int page = 0;

    [SerializeField] bool colliding = false;
    [SerializeField] bool dragging = false;
    bool newHighestGen = false;

    [SerializeField] public int generation;

    private void Awake()
    {
        camera = FindObjectOfType<Camera>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        upgrade = FindObjectOfType<Upgrade>();
        gameStatus = FindObjectOfType<GameStatus>();
        animator = GetComponent<Animator>();
        changeArea = FindObjectOfType<ChangeArea>();
        genInfoUI = FindObjectOfType<GenInfoUI>();

    }

    /// <summary>
    /// SetBeing loads the stats and sprite, and its ApplyStats already calls ChangePage. That
    /// second ChangePage call returns early unless the page still differs.
    /// </summary>
    public void SpawnBeing(int generation)
    {

        SetBeing(generation);
        gameObject.layer = GetGenLayer(generation);
        ChangePage();

        StartCoroutine(Move());
        StartCoroutine(Produce());
    }

    public void SetBeing(int gen)
    {

        generation = gen;

        // The local stats are a copy of the generation's shared values in GameStatus.
        for (int i = 0; i < 3; i++)
        {
            stats[i] = gameStatus.GetGenStat(gen, i);
        }
        spriteRenderer.sprite = generationSpritesArray[gen].sprites[gameStatus.getGenSpriteIndex(gen)];
        ApplyStats();
       

    }

    IEnumerator Produce()
    {

        // Produces immediately, then waits. The interval is reread each pass, so stat changes take
        // effect after the current wait.
        while (true)
        {
            ActuallyProduce();
            yield return new WaitForSeconds(produceIntervalTime);
        }
    }

    private void ActuallyProduce()
    {
        // Integer Random.Range excludes its max, giving 0..99, and <= makes the test inclusive. A
        // chance of 10 therefore succeeds on 11 of 100 values.
        if (UnityEngine.Random.Range(0, 100) <= produceExtraChance)
        {
            produceOutput = (producePower * produceExtraMultiplier);
            spriteRenderer.color = Color.yellow;

        }
        else
        {
            produceOutput = producePower;
        }


        animator.Play("BeingMove", 0, .25f);

        Instantiate(currencyDrop, transform.position, Quaternion.identity);
        // true adds income here; BeingSpawner passes false when paying for an upgrade.
        gameStatus.ChangeCurrency(true, produceOutput);
        spriteRenderer.color = Color.white;
    }

    public float GetProduceOutput()
    {
        return produceOutput;
    }


    IEnumerator Move()
    {
        while (true)
        {
            // Picks a random destination inside the box for this being's page, e.g. x in [3.75,
            // 8.25] on page 1.
            targetPos = new Vector2(UnityEngine.Random.Range((xSpawnMin + (page *6)), (xSpawnMax + (page * 6))), UnityEngine.Random.Range(ySpawnMin, ySpawnMax));
            float span = 10.0f;

            // 0..99 <= 50 succeeds on 51 of 100 values, so a being moves a little more than half
            // the time and otherwise idles.
            if (UnityEngine.Random.Range(0, 100) <= 50)
            {
                animator.Play("BeingMove", 0, .25f);

                while (new Vector2(transform.position.x, transform.position.y) != targetPos)
                {
                    // While dragging, the loop keeps waiting without moving the being.
                    if (!dragging) {
                        span = Vector2.Distance(transform.position, targetPos) + 2;
                        transform.position = Vector2.MoveTowards(transform.position, targetPos, Time.deltaTime * span);
                        // z follows y as (y - 5) / 10, e.g. y = -4 gives -0.9 and y = 3 gives
                        // -0.2.
                        transform.position = new Vector3(transform.position.x, transform.position.y, (transform.position.y - 5) / 10);
                        } 
                    yield return new WaitForEndOfFrame();
                }
            }

            yield return new WaitForSeconds(5);
        }

    }

    /// <summary>
    /// Runs after a drag leaves the box. It walks the being back to a random point inside the box,
    /// then restarts the Move and Produce coroutines that OnMouseDrag stopped.
    /// </summary>
    IEnumerator MoveAway()
    {

        targetPos = new Vector2(UnityEngine.Random.Range((xSpawnMin + (page * 6)), (xSpawnMax + (page * 6))), UnityEngine.Random.Range(ySpawnMin, ySpawnMax));

        while (new Vector2(transform.position.x, transform.position.y) != targetPos)
        {
            float span = Vector2.Distance(transform.position, targetPos) + 2;
            transform.position = Vector2.MoveTowards(transform.position, targetPos, span * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(Move());
        StartCoroutine(Produce());

    }




    private void OnMouseDown()
    {
        // Clicking a being also produces once, on top of its timer.
        dragging = true;
        ActuallyProduce();
        // The cursor offset is stored so the being keeps its grip point instead of snapping its
        // centre to the cursor.
        xDif = transform.position.x - camera.ScreenToWorldPoint(Input.mousePosition).x;
        yDif = transform.position.y - camera.ScreenToWorldPoint(Input.mousePosition).y;

    }

    private void OnMouseDrag()
    {
        if (dragging)
        {
            transform.position = new Vector3(camera.ScreenToWorldPoint(Input.mousePosition).x + xDif, camera.ScreenToWorldPoint(Input.mousePosition).y + yDif, (transform.position.y - 5) / 10);

            // Setting targetPos to the current position makes Move's inner loop see itself as
            // arrived, so it does not fight the drag.
            targetPos = transform.position;
            // Edges count as outside. Leaving the box ends the drag and stops every coroutine,
            // including Move and Produce, which MoveAway restarts.
            if (targetPos.x <= xSpawnMin + (page * 6) || targetPos.x >= xSpawnMax + (page * 6) || targetPos.y <= ySpawnMin || targetPos.y >= ySpawnMax)
            {
                dragging = false;
                StopAllCoroutines();
                StartCoroutine(MoveAway());
                
            }
         
        }
    }



    private void OnMouseUp()
    {
        Vector2[] direction = new Vector2[]
            {
            new Vector2(1, 0),
            new Vector2(1, 1),
            new Vector2(0, 1),
            new Vector2(-1, 1),
            new Vector2(-1, 0),
            new Vector2(-1, -1),
            new Vector2(0, -1),
            new Vector2(1, -1)
            };

        dragging = false;

        // The eight directions are tried in order, and only the first hit merges, so at most one
        // partner is consumed per drop.
        for (int i = 0; i < 8; i++)
        {
            RaycastHit2D hit = CheckRaycast(direction[i]);
            // Puts the being back on its generation layer after CheckRaycast moved it to layer 8.
            gameObject.layer = GetGenLayer(generation);
            if (hit.collider)
            {
                otherBeing = hit.collider.GetComponent<Evolver>();
                Evolve();
                return;
            }

            
        }
    }

    private RaycastHit2D CheckRaycast(Vector2 direction)
    {
        // The mask holds only this generation's layer, e.g. generation 2 gives layer 11 and mask
        // 2048. Moving the caster to layer 8 keeps the ray from hitting the caster itself.
        int layerMask = 1 << (GetGenLayer(generation));

        gameObject.layer = 8;
        RaycastHit2D hit = Physics2D.Raycast(transform.position, direction, castDistance, layerMask);


        return hit;
    }


    /// <summary>
    /// Destroys the partner and advances this being by one generation. Reaching 11 deletes the save
    /// through GameStatus and quits the application. A new highest generation passes this object to
    /// upgrade.UpgradeGeneration and sets newHighestGen so ChangePage will advance the view.
    /// Otherwise SetBeing reloads the stats and sprite for the new generation.
    /// </summary>
    void Evolve()
    {

        Destroy(otherBeing.gameObject);

        generation++;
        if (generation >= 11)
        {
            gameStatus.Delete();
            Application.Quit();
            return;
        }
        gameStatus.UpdateBeingsInAllGens();

        gameObject.layer = GetGenLayer(generation);
        if (generation > gameStatus.getHighestGen())
        {

            upgrade.UpgradeGeneration(gameObject);
            newHighestGen = true;
            gameStatus.setHighestGen(generation);

        }
        else
        {
            SetBeing(generation);
        }


    }

    void ChangePage()
    {
        // Generations 0-3 use page 0, 4-6 page 1, 7-9 page 2 and 10 page 3. The early returns mean
        // the being only moves when its page actually changes.
        if (generation <= 3)
        {
            page = 0;
            return;
        }
        else if (generation > 3 && generation <= 6)
        {
            if (page == 1)
            {
                return;
            }
            page = 1;


            changeArea.IncreaseMaxPage(page);
        }
        else if (generation > 6 && generation <= 9)
        {
            if (page == 2)
            {
                return;
            }
            page = 2;

            changeArea.IncreaseMaxPage(page);
        }
        else if (generation > 9)
        {
            if (page == 3)
            {
                return;
            }
            page = 3;

            changeArea.IncreaseMaxPage(page);
        }

        // Move and Produce are stopped for the trip, and GoToPage restarts them on arrival.
        StopAllCoroutines();
        StartCoroutine(GoToPage(page));
        if (newHighestGen)
        {
            changeArea.NextPage();
            newHighestGen = false;
        }

    }

    IEnumerator GoToPage(int p)
    {
        targetPos = new Vector2(p * 6, 0);

        while (new Vector2(transform.position.x, transform.position.y) != targetPos)
        {
            // The 2 is added after the multiply, so each iteration moves at least 2 units. A
            // 6-unit trip takes about three 0.01 s waits.
            transform.position = Vector2.MoveTowards(transform.position, targetPos, Time.deltaTime * Vector2.Distance(transform.position, targetPos) + 2);
            yield return new WaitForSeconds(.01f);
        }

        StartCoroutine(Move());
        StartCoroutine(Produce());
    }

    float getOtherGeneration()
    {
        return generation;
    }

    public void IncreaseStat(bool st, bool sp, bool l)
    {
        // Only the first true flag is applied.
        if (st) { stats[0]++; }
        else if (sp) { stats[1]++; }
        else if (l) { stats[2]++; }

        // All three values are written back, so GameStatus holds this generation's new stats.
        for (int i = 0; i < 3; i++)
        {
            gameStatus.SetGenStat(this.generation, i, stats[i]);
        }

        genInfoUI.SpawnPanel();

        spriteRenderer.sprite = generationSpritesArray[generation].sprites[gameStatus.getGenSpriteIndex(generation)];
        gameStatus.UpdateAllText();
        ApplyStats();
    }

    /// <summary>
    /// For stats (0,0,0) this gives power 1, interval 4 s, chance 10 and multiplier 1. For (1,1,1)
    /// it gives power 4, interval 1 s, chance 20 and multiplier 4.
    /// </summary>
    public void ApplyStats()
    {
        producePower = Mathf.Pow(4.0f, stats[0]);
        produceIntervalTime = 4.0f / Mathf.Pow(4.0f, stats[1]);
        produceExtraChance = (10 + stats[2] * 10);
        produceExtraMultiplier = Mathf.Pow(4.0f, stats[2]);
        
        ChangePage();
    }

    public float GetProducePower()
    {
        return producePower;
    }

    public float GetProduceIntervalTime()
    {
        return produceIntervalTime;
    }

    public float GetProduceExtraChance()
    {
        return produceExtraChance;
    }
    public float GetProduceExtraMultiplier()
    {
        return produceExtraMultiplier;
    }

    public int GetGen()
    {
        return generation;
    }

    private int GetGenLayer(int g)
    {
        // Generations 0..10 map to layers 9..19, leaving layer 8 free for the raycast step.
        return g + 9;
    }
}

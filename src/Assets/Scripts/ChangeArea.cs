/*
 * Slides this object sideways between pages that are 6 world units apart, with page n centred at x
 * = n*6, y = 0. The next and previous buttons are enabled by comparing page with minPage (0) and
 * maxPage. maxPage only grows, through IncreaseMaxPage, which Evolver calls when a being reaches a
 * higher page. Each page change sets targetPos and starts a ChangePage coroutine to glide there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChangeArea : MonoBehaviour
{
    private int page = 0;
    private int maxPage = 0;
    private int minPage = 0;
    [SerializeField] private Button nextButton;
    [SerializeField] private Button prevButton;
    private Vector2 targetPos;

    // Start is called before the first frame update
    void Start()
    {
        // At start targetPos is still (0,0), so the coroutine started below moves the object to
        // the origin.
        if (page >= maxPage)
        {
            nextButton.interactable = false;
        } else
        {
            nextButton.interactable = true;

        }

        if (page <= minPage)
        {
            prevButton.interactable = false;
        } else
        {

            prevButton.interactable = true;
        }

        StartCoroutine(ChangePage());
    }

    private IEnumerator ChangePage()
    {
        // The speed is fixed once per move as the squared distance plus 0.1. A one-page jump of 6
        // units gives 36.1 units per second, so longer jumps go faster.
        float speed = Mathf.Pow(Vector2.Distance(transform.position, targetPos), 2)+ 0.1f;

        // MoveTowards returns the exact target once it is within one step, so this equality test
        // does end the loop.
        while (new Vector2(transform.position.x, transform.position.y) != targetPos)
        {
            transform.position = Vector2.MoveTowards(transform.position, targetPos, Time.deltaTime * speed);
            yield return new WaitForSeconds(0.01f);
        }
    }

    public void NextPage()
    {
        // page itself is not clamped here. Only the buttons' interactable state keeps it inside
        // minPage..maxPage.
        page++;

        if (page >= maxPage)
        {
            Debug.Log("No longer Interactable");
            nextButton.interactable = false;
        }
        else
        {
            Debug.Log("Interactable");

            nextButton.interactable = true;
        }

        if (page <= minPage)
        {
            prevButton.interactable = false;
        }
        else
        {

            prevButton.interactable = true;
        }
        // Page n's centre is x = n*6, the same spacing Evolver uses for its wander box.
        targetPos = new Vector2(page * 6, 0);
        StartCoroutine(ChangePage());
    }

    public void PreviousPage()
    {
        page--;

        if (page >= maxPage)
        {
            Debug.Log("No longer Interactable");
            nextButton.interactable = false;
        }
        else
        {
            Debug.Log("Interactable");

            nextButton.interactable = true;
        }

        if (page <= minPage)
        {
            prevButton.interactable = false;
        }
        else
        {

            prevButton.interactable = true;
        }
        targetPos = new Vector2(page * 6, 0);
        StartCoroutine(ChangePage());

    }

    public void IncreaseMaxPage(int p)
    {
        // Smaller values are ignored, so maxPage never shrinks. The button states are still
        // recomputed, so a newly unlocked page enables the next button.
        if (p > maxPage)
        {
            maxPage = p;
        }

        if (page >= maxPage)
        {
            Debug.Log("No longer Interactable");
            nextButton.interactable = false;
        }
        else
        {
            Debug.Log("Interactable");

            nextButton.interactable = true;
        }

        if (page <= minPage)
        {
            prevButton.interactable = false;
        }
        else
        {

            prevButton.interactable = true;
        }

    }



    public int GetPage()
    {
        return page;
    }
}

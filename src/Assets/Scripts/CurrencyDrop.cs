/*
 * A short-lived currency pickup effect: it plays its animation and slides to a random point up to
 * 0.5 units left or right and up to 1 unit below where it spawned. It then lingers for one second
 * and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CurrencyDrop : MonoBehaviour
{
    Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        StartCoroutine(Die());
    }

    IEnumerator Die()
    {
        Vector2 targetPos = new Vector2((transform.position.x + Random.Range(-0.5f, 0.5f)), transform.position.y + Random.Range(0.0f, -1.0f));

        animator.Play("CurrencyDrop", 0, .25f);

        while (new Vector2(transform.position.x, transform.position.y) != targetPos)
        { 
            // The speed is the remaining distance plus 2 units per second. At 1 unit away it moves
            // at 3 per second, easing out but never dropping below 2.
            float span = Vector2.Distance(transform.position, targetPos) + 2;
            transform.position = Vector2.MoveTowards(transform.position, targetPos, span * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(1.0f);
        Destroy(gameObject);
    }
}

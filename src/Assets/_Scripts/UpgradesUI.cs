/*
 * Slides the upgrades panel between y=-10 (hidden) and y=0 (shown), placing it horizontally at the
 * current page of ChangeArea, six units per page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradesUI : MonoBehaviour
{
    float[] yPosition = new float[2];
    ChangeArea changeArea;
    int posIndex;
    // Start is called before the first frame update
    void Start()
    {
        changeArea = FindObjectOfType<ChangeArea>();
        yPosition[0] = -10f;
        yPosition[1] = 0f;
        transform.position = new Vector2(0f, yPosition[0]);
    }

    public void ToggleUpgrades() {
        StopAllCoroutines();
        StartCoroutine(ToggleMenu());
    }

    IEnumerator ToggleMenu() {
        if(posIndex == 0) {
            posIndex = 1;
        } else {
            posIndex = 0;
        }

        // Example: page 2 gives a target x of 12, so the panel follows the page each time it is
        // toggled.
        Vector2 targetPos = new Vector2(changeArea.GetPage()*6, yPosition[posIndex]);
        float speed = Mathf.Pow(Vector2.Distance(transform.position, targetPos), 2) + 0.1f;

        // Only x and y are compared, so the transform's z value cannot stop the slide from ending.
        while(new Vector2(transform.position.x, transform.position.y) != targetPos) {
            transform.position = Vector2.MoveTowards(transform.position, targetPos, Time.deltaTime*speed);
            yield return new WaitForSeconds(.01f);
        }
    }
}

/*
 * Slides the generation info canvas between y=10 (hidden) and y=0 (shown), and opens or refreshes
 * the panel of each generation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenInfoUI : MonoBehaviour
{
    GameStatus gameStatus;
    [SerializeField] GenInfoPanel[] genInfoPanel = new GenInfoPanel[11];
    float[] yPosition = new float[2];
    [SerializeField] Canvas genInfoCanvas;
    int posIndex;
    int genInfoPanelIndex;
    // Start is called before the first frame update
    void Start()
    {
        gameStatus = FindObjectOfType<GameStatus>();
        yPosition[0] = 10f;
        yPosition[1] = 0f;
        transform.position = new Vector2(transform.position.x, yPosition[0]);
    }

    public void ToggleGenInfo() {
        // Stopping a slide already in progress lets a second click reverse it from its current
        // position.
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
        // Speed is fixed when the slide starts, at distance squared plus 0.1; a 10-unit slide
        // moves at 100.1 units per second.
        float speed = Mathf.Pow(Vector2.Distance(transform.position, targetPos), 2) + 0.1f;

        while(transform.position != targetPos) {
            transform.position = Vector3.MoveTowards(transform.position, targetPos, Time.deltaTime*speed);
            yield return new WaitForSeconds(.01f);
        }
    }

    public void SpawnPanel() {
        // The panel array is indexed by generation number.
        genInfoPanel[gameStatus.getHighestGen()].gameObject.SetActive(true);
    }

    public void RespawnPanel(int g) {
        genInfoPanel[g].CollectPanelInfo();
    }
}

/*
 * Shows a stat choice menu for one clicked Evolver, applies the chosen stat increase to it, and
 * then has GameStatus recount its beings per generation.
 */
using UnityEngine;
using UnityEngine.UI;

public class Upgrade : MonoBehaviour
{
    Evolver evolver;
    GameStatus gameStatus;
    [SerializeField] Canvas canvas;
    // Start is called before the first frame update
    void Start()
    {
        evolver = FindObjectOfType<Evolver>();
        gameStatus = FindObjectOfType<GameStatus>();
        canvas.gameObject.SetActive(false);
    }

    public void UpgradeGeneration(GameObject evolverGameObject) {
        // The clicked object replaces the Evolver found in Start as the one to upgrade.
        evolver = evolverGameObject.GetComponent<Evolver>();
        canvas.gameObject.SetActive(true);
    }

    public void UpgradeStrength() {
        // Exactly one flag is true, selecting strength, speed or luck.
        evolver.IncreaseStat(true, false, false);
        CloseMenu();
    }

    public void UpgradeSpeed() {
        evolver.IncreaseStat(false, true, false);
        CloseMenu();
    }

    public void UpgradeLuck() {
        evolver.IncreaseStat(false, false, true);
        CloseMenu();
    }

    public void CloseMenu() {
        // Recounting before the menu closes keeps beingsInGen in step with the upgraded being.
        gameStatus.UpdateBeingsInAllGens();
        canvas.gameObject.SetActive(false);
    }
}

// The host's part, which Unity plays for the game: it builds the scene that a Unity scene file would hold,
// runs the frames, takes typed commands from standard input, one a line, and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Game
{
    /// <summary>
    /// Each Text that AddText makes, keyed by its object name; a repeated name replaces the earlier
    /// entry.
    /// </summary>
    public static readonly Dictionary<string, Text> texts = new Dictionary<string, Text>();
    /// <summary>
    /// Each Button that AddButton makes, keyed by the name the press command types; Screen reads
    /// pick-strength, so Build must add it.
    /// </summary>
    public static readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();

    public static void Main()
    {
        // LoadScene awakes nothing until Build returns; the Frame after it runs Start and the
        // first Update before the first screen is printed.
        Host.LoadScene(Build);
        Host.Frame();
        Console.Write(Screen());
        for (string line; !Host.quit && (line = Console.ReadLine()) != null;)
        {
            string said;
            try
            {
                // A blank line gives no words and falls to the default case.
                said = Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (FormatException)
            {
                // A number that does not parse, such as abc, is answered as an unknown command.
                said = null;
            }
            Console.Write(said ?? "unknown command: " + line + "\n");
        }
    }

    // Carries out one command and returns the screen after it, or what it refused; null for an unknown command.
    static string Do(string[] words)
    {
        // Invariant culture, so the decimal mark is a dot on any machine.
        float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words.FirstOrDefault())
        {
            // Frames run are the seconds over 0.02, rounded: wait 1 runs 50 frames, and a wait
            // under half a frame runs none.
            case "wait" when words.Length == 2:
                Host.Run(F(1));
                break;
            // Holding and releasing take one frame each, so OnMouseDown and OnMouseUp arrive in
            // separate frames.
            case "click" when words.Length == 3:
                float x = F(1), y = F(2);
                Host.Mouse(x, y, true);
                Host.Frame();
                Host.Mouse(x, y, false);
                Host.Frame();
                break;
            case "drag" when words.Length == 5:
                float x1 = F(1), y1 = F(2), x2 = F(3), y2 = F(4);
                // Five held frames at quarter steps: from 0 0 to 4 0 the mouse sits at x 0, 1, 2,
                // 3 and 4; the first frame sends OnMouseDown, the other four OnMouseDrag, and the
                // release frame OnMouseUp.
                for (int i = 0; i <= 4; i++)
                {
                    Host.Mouse(x1 + (x2 - x1) * i / 4, y1 + (y2 - y1) * i / 4, true);
                    Host.Frame();
                }
                Host.Mouse(x2, y2, false);
                Host.Frame();
                break;
            case "press" when words.Length > 1:
                // Names may hold spaces: press buy 3 looks up buy 3, with runs of spaces collapsed
                // to one.
                string name = string.Join(' ', words.Skip(1));
                if (!Press(name))
                {
                    return name + " is not shown, or is disabled\n";
                }
                Host.Frame();
                break;
            // It reads as down through GetKeyDown only during the frame that follows.
            case "key" when words.Length == 2 && words[1] == "escape":
                Host.PressKey(KeyCode.Escape);
                Host.Frame();
                break;
            default:
                return null;
        }
        return Screen();
    }

    // Clicks a button, as its OnClick would, only while it is shown and enabled.
    public static bool Press(string name)
    {
        // Calls onClick at once, outside any frame; the caller runs the frame after it.
        if (!buttons.TryGetValue(name, out var button) || !button.gameObject.activeInHierarchy || !button.interactable)
        {
            return false;
        }
        button.onClick();
        return true;
    }

    public static string Screen()
    {
        var screen = new StringBuilder();
        screen.AppendLine($"time {Time.time:0.00}s, camera at {At(Object.FindObjectOfType<Camera>())}");
        // Texts are grouped by their parent object's name, so the four texts of panel 3 print on
        // one line headed panel 3.
        foreach (var shown in texts.Values.Where(t => t.gameObject.activeInHierarchy).GroupBy(t => t.transform.parent.gameObject.name))
        {
            screen.AppendLine(shown.Key + ": " + string.Join(" | ", shown.Select(t => t.gameObject.name + " " + t.text)));
        }
        foreach (var being in Object.FindObjectsOfType<Evolver>())
        {
            screen.AppendLine($"being gen {being.generation}, sprite {being.GetComponent<SpriteRenderer>().sprite.name}, at {At(being)}");
        }
        foreach (var egg in Object.FindObjectsOfType<BeingDeployment>())
        {
            screen.AppendLine($"egg at {At(egg)}");
        }
        foreach (var coin in Object.FindObjectsOfType<CurrencyDrop>())
        {
            screen.AppendLine($"coin at {At(coin)}");
        }
        // Shown means the pick-strength button is active in the hierarchy, so its pick canvas and
        // the upgrade object above it are active too.
        screen.AppendLine($"shop at {At(Object.FindObjectOfType<SpawnShopUI>())}, info at {At(Object.FindObjectOfType<GenInfoUI>())}, "
            + $"upgrades at {At(Object.FindObjectOfType<UpgradesUI>())}, pick menu {(buttons["pick-strength"].gameObject.activeInHierarchy ? "shown" : "hidden")}");
        // Buttons are listed only while active in the hierarchy; a non-interactable one is marked
        // (disabled) rather than left out.
        screen.AppendLine("buttons: " + string.Join(", ", buttons.Values.Where(b => b.gameObject.activeInHierarchy).Select(b => b.gameObject.name + (b.interactable ? "" : " (disabled)"))));
        return screen.ToString();
    }

    /// <summary>
    /// World x and y to two decimals: a position of (1.5, -2, 0) prints as (1.50, -2.00), and z is
    /// left out.
    /// </summary>
    static string At(Component component)
    {
        return $"({component.transform.position.x:0.00}, {component.transform.position.y:0.00})";
    }

    // Fills a serialized field by name, as the scene file does.
    static void Set(object target, string field, object value)
    {
        // Finds public or private fields declared on the target's own type, and public inherited
        // ones; any other name gives null, and SetValue then throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static GameObject Child(string name, Component parent, bool active = true)
    {
        // Under LoadScene, SetActive(true) awakes nothing yet, so Awake waits until Build has
        // finished.
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.SetActive(active);
        return child;
    }

    static Text AddText(string name, Component parent)
    {
        return texts[name] = Child(name, parent).AddComponent<Text>();
    }

    static Button AddButton(string name, Component parent, Action onClick)
    {
        var button = buttons[name] = Child(name, parent).AddComponent<Button>();
        button.onClick = onClick;
        return button;
    }

    // The scene, in the order its objects start: GameStatus loads the save through the others, so it comes last.
    public static void Build()
    {
        // Emptied first, so a second build does not keep entries for the objects of an unloaded
        // scene.
        texts.Clear();
        buttons.Clear();

        var coin = Host.Prefab("coin");
        coin.AddComponent<Animator>();
        coin.AddComponent<CurrencyDrop>();
        var beingPrefab = Host.Prefab("being");
        beingPrefab.AddComponent<SpriteRenderer>();
        beingPrefab.AddComponent<Animator>();
        beingPrefab.AddComponent<Collider2D>();
        var being = beingPrefab.AddComponent<Evolver>();
        // Generations 0 to 10, seven sprites each: sprite gen3-5 is entry 5 of generation 3.
        being.generationSpritesArray = Enumerable.Range(0, 11).Select(g => new Evolver.array
        {
            sprites = Enumerable.Range(0, 7).Select(v => new Sprite { name = $"gen{g}-{v}" }).ToArray()
        }).ToArray();
        Set(being, "currencyDrop", coin);
        var eggPrefab = Host.Prefab("egg");
        eggPrefab.AddComponent<Collider2D>();
        var egg = eggPrefab.AddComponent<BeingDeployment>();
        Set(egg, "being", being);

        var camera = new GameObject("camera");
        // Host.Mouse subtracts the camera's x and y and ScreenToWorldPoint adds them back, so
        // typed coordinates are world coordinates.
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        var changeArea = camera.AddComponent<ChangeArea>();
        Set(changeArea, "nextButton", AddButton("next", changeArea, changeArea.NextPage));
        Set(changeArea, "prevButton", AddButton("prev", changeArea, changeArea.PreviousPage));

        var spawner = new GameObject("spawner").AddComponent<BeingSpawner>();
        Set(spawner, "spawnDeployer", egg);
        Set(spawner, "spawnDetailText", AddText("spawn time", spawner));
        Set(spawner, "spawnUpgradeText", AddText("spawn cost", spawner));

        var shop = new GameObject("shop").AddComponent<SpawnShopUI>();
        Set(shop, "being", being);
        AddButton("shop", shop, shop.ToggleUI);
        // Each lambda captures its own n, so press buy 3 calls BuyBeing(3); the field takes the
        // buttons' game objects, not the buttons.
        Set(shop, "spawnGenButton", Enumerable.Range(0, 10).Select(n => AddButton("buy " + n, shop, () => shop.BuyBeing(n)).gameObject).ToArray());
        Set(shop, "genCostText", Enumerable.Range(0, 10).Select(n => AddText("shop cost " + n, shop)).ToArray());

        var info = new GameObject("info").AddComponent<GenInfoUI>();
        Set(info, "genInfoCanvas", info.gameObject.AddComponent<Canvas>());
        AddButton("info", info, info.ToggleGenInfo);
        // Eleven panels, 0 to 10, each with four texts; only panel 0 starts active.
        Set(info, "genInfoPanel", Enumerable.Range(0, 11).Select(g =>
        {
            var panel = Child("panel " + g, info, g == 0).AddComponent<GenInfoPanel>();
            Set(panel, "GenNumber", AddText($"panel {g} gen", panel));
            Set(panel, "strengthValue", AddText($"panel {g} strength", panel));
            Set(panel, "speedValue", AddText($"panel {g} speed", panel));
            Set(panel, "luckValue", AddText($"panel {g} luck", panel));
            return panel;
        }).ToArray());

        var upgrade = new GameObject("upgrade").AddComponent<Upgrade>();
        var pickCanvas = Child("pick canvas", upgrade).AddComponent<Canvas>();
        Set(upgrade, "canvas", pickCanvas);
        // Under the pick canvas, so hiding that canvas hides these buttons and Screen reports the
        // pick menu hidden.
        AddButton("pick-strength", pickCanvas, upgrade.UpgradeStrength);
        AddButton("pick-speed", pickCanvas, upgrade.UpgradeSpeed);
        AddButton("pick-luck", pickCanvas, upgrade.UpgradeLuck);

        var upgrades = new GameObject("upgrades").AddComponent<UpgradesUI>();
        AddButton("upgrades", upgrades, upgrades.ToggleUpgrades);
        AddButton("spawn-speed", upgrades, spawner.UpgradeSpawnSpeed);

        new GameObject("scene loader").AddComponent<SceneLoader>();

        var status = new GameObject("game status").AddComponent<GameStatus>();
        Set(status, "currencyText", AddText("currency", status));
        // Parented to upgrades, so they print on its line, in the order strength, speed, luck.
        Set(status, "statValueText", new[] { "strength", "speed", "luck" }.Select(s => AddText(s, upgrades)).ToArray());
        Set(status, "statCostText", new[] { "strength", "speed", "luck" }.Select(s => AddText(s + " cost", upgrades)).ToArray());
        AddButton("strength", upgrades, status.UpgradeGenStrength);
        AddButton("speed", upgrades, status.UpgradeGenSpeed);
        AddButton("luck", upgrades, status.UpgradeGenLuck);
    }
}

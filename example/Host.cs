// Does the engine's part: builds the scenes, runs the loop, takes typed input and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Seconds per frame, so a "wait 1" line runs 1 / 0.05 = 20 frames.
    /// </summary>
    const float Step = 0.05f;
    /// <summary>
    /// Click actions keyed by button name, filled by Button as each scene is built. A later button
    /// with the same name replaces the earlier action, and the map is kept across scene loads.
    /// </summary>
    static Dictionary<string, Action> presses = [];
    /// <summary>
    /// The change callback of the toggle turned on last, so that the next toggle can turn it off.
    /// </summary>
    static Action<bool> deselect;
    /// <summary>
    /// Inactive holder made by BuildGame. Turret hangs its templates under it, so BuildGame must
    /// create it before calling Attr.
    /// </summary>
    static GameObject prefabs;

    /// <summary>
    /// The order of registration sets the indexes: MapCube becomes layer 1 after Default, the menu
    /// becomes scene 0 and the game scene 1.
    /// </summary>
    static Host()
    {
        LayerMask.layerNames.Add("MapCube");
        SceneManager.scenes.Add(BuildMenu);
        SceneManager.scenes.Add(BuildGame);
    }

    /// <summary>
    /// Reads commands from standard input until the input ends or a script asks to quit, and prints
    /// the result of each.
    /// </summary>
    public static void Main()
    {
        Console.WriteLine(Start());
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Run(line));
        }
    }

    /// <summary>
    /// Clears the quit flag so that a new session can follow an Exit, then loads the menu. "wait 0"
    /// rounds to zero frames, so the screen shows the scene just after Awake.
    /// </summary>
    public static string Start()
    {
        Application.quitRequested = false;
        SceneManager.LoadScene(0);
        return Run("wait 0");
    }

    public static string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Holds one number per word, NaN where the word is not a number, so numbers[i] lines up
        // with words[i].
        var numbers = words.Select(word => float.TryParse(word, CultureInfo.InvariantCulture, out var n) ? n : float.NaN).ToArray();
        var frames = 1;
        // A one-word line leaves the command empty and falls through to "unknown line".
        var command = words.Length > 1 ? words[0] : "";
        if (command == "press" && words.Length == 2)
        {
            if (!Press(words[1]))
            {
                return words[1] + " can't be pressed";
            }
        }
        else if ((command == "click" || command == "hover") && words.Length == 3 + (words[^1] == "ui" ? 1 : 0) && !float.IsNaN(numbers[1] + numbers[2]))
        {
            // Accepts "click x y" or "click x y ui". A NaN in either coordinate makes their sum
            // NaN and rejects the line. Screen x and y become the ray's X and Z offsets from the
            // camera.
            Input.mousePosition = new(numbers[1], numbers[2], 0);
            // A hover clears the click. A click lasts only for the first frame, because RunFrame
            // clears it at the end of that frame.
            Input.mouseDown = command == "click";
            // The over-UI flag stays as set until the next click or hover.
            EventSystem.current.pointerOverGameObject = words[^1] == "ui";
        }
        else if (command == "key" && words.Length > 2 && !float.IsNaN(numbers[^1]))
        {
            // The axis name is every word between the command and the last word, so "key Mouse
            // ScrollWheel -1" sets "Mouse ScrollWheel" to -1. The value stays until another key
            // line changes it.
            Input.axes[string.Join(" ", words[1..^1])] = numbers[^1];
        }
        else if (command == "wait" && words.Length == 2 && numbers[1] >= 0)
        {
            // Rounds to whole frames: "wait 0.07" gives round(1.4) = 1 frame. A NaN or negative
            // number fails the check above and is reported as an unknown line.
            frames = (int)MathF.Round(numbers[1] / Step);
        }
        else
        {
            return "unknown line: " + line;
        }
        // A flash plays once.
        UnityEngine.Object.FindObjectsOfType<Animator>().ToList().ForEach(animator => animator.ResetTrigger("Flash"));
        // Stops as soon as a script asks to quit, and the line then prints "quit" instead of a
        // screen.
        for (var i = 0; i < frames && !Application.quitRequested; i++)
        {
            PlayerLoop.RunFrame(Step);
        }
        return Application.quitRequested ? "quit" : Screen();
    }

    // A hidden or greyed-out control can't be pressed, as on screen.
    static bool Press(string name)
    {
        // Searches only objects active in the hierarchy, and the first button with the name wins.
        var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(button => button.gameObject.name == name);
        if (button == null || !button.interactable || Hidden(button.transform))
        {
            return false;
        }
        // Every button is made through Button, which stores its action, so the lookup finds an
        // entry.
        presses[name]();
        return true;
    }

    /// <summary>
    /// Walks up the parents: a control counts as hidden when it or any ancestor has an Animator
    /// whose IsHide is set. The buttons under TurretMenu are an example.
    /// </summary>
    static bool Hidden(Transform transform) => transform != null && (transform.GetComponent<Animator>()?.GetBool("IsHide") == true || Hidden(transform.parent));

    /// <summary>
    /// Prints one line per active object, in scene order: the name, the world position, then a tag
    /// for each part the object has, such as "Tile0 (-8, 0, 0) red". A mesh of any colour other
    /// than exactly red prints as white.
    /// </summary>
    static string Screen() => string.Concat(UnityEngine.Object.FindObjectsOfType<GameObject>().Select(obj => obj.name + " " + obj.transform.position
        + (obj.GetComponent<Text>() is Text text ? $" \"{text.text}\"" : "")
        + (obj.GetComponent<Slider>() is Slider slider ? FormattableString.Invariant($" hp {slider.value:0.##}") : "")
        + (obj.GetComponent<MeshRenderer>() is MeshRenderer mesh ? mesh.material.color == Color.red ? " red" : " white" : "")
        + (obj.GetComponent<LineRenderer>() is LineRenderer beam && beam.enabled ? $" beam {beam.GetPosition(0)} -> {beam.GetPosition(1)}" : "")
        + (obj.GetComponent<ParticleSystem>()?.isPlaying == true ? " playing" : "")
        + (obj.GetComponent<Button>()?.interactable == false ? " greyed" : "")
        + (obj.GetComponent<Animator>() is Animator animator ? (animator.GetBool("IsHide") ? " hidden" : "") + (animator.GetBool("Flash") ? " flash" : "") : "") + "\n"));

    /// <summary>
    /// The x, y and z given are world coordinates. The position is set before parenting and
    /// SetParent keeps it, so HP made at (0, 2, 0) under Enemy sits 2 above it.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var obj = new GameObject(name);
        obj.transform.position = new(x, y, z);
        if (parent != null)
        {
            obj.transform.SetParent(parent.transform);
        }
        return obj;
    }

    static Button Button(string name, GameObject parent, Action onClick)
    {
        // The action is registered before the object is made. Press calls this action, not
        // anything on the Button component.
        presses[name] = onClick;
        return Make(name, parent).AddComponent<Button>();
    }

    // The three toggles are one group: turning one on turns the one before it off.
    static void Toggle(string name, Action<bool> onValueChanged)
    {
        // Toggles have no parent, so a hidden menu never blocks them.
        Button(name, null, () =>
        {
            // Tells the previously chosen toggle it is off before this one turns on. The first
            // press finds no previous toggle.
            deselect?.Invoke(false);
            deselect = onValueChanged;
            onValueChanged(true);
        });
    }

    static void BuildMenu()
    {
        var menu = Make("MainScene").AddComponent<MainScene>();
        Button("Start", null, menu.StartGame);
        Button("Exit", null, menu.ExitGame);
    }

    static void BuildGame()
    {
        // Sits straight above the origin at height 30, so the ray for "click x y" starts at (x,
        // 30, y) and points down.
        var camera = Make("Camera", null, 0, 30, 0);
        camera.AddComponent<Camera>();
        var view = camera.AddComponent<ViewController>();
        view.vspeed = 4;
        view.hspeed = 10;

        var path = Make("Path");
        path.AddComponent<WayController>();
        // Corners under Path. Counted from StartPos (-24, 0, 6), they are 12, 24 and 12 units
        // apart in turn.
        Make("Waypoint0", path, -12, 0, 6);
        Make("Waypoint1", path, 12, 0, 6);
        Make("Waypoint2", path, 12, 0, 18);

        // Prefabs, blank as every model and effect, wait under an inactive object for no messages.
        prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        var explosion = Make("Explosion", prefabs);
        var enemy = Make("Enemy", prefabs);
        enemy.tag = "Enemy";
        // The pair counts as touching when centres are closer than this radius of 1 plus the
        // radius of the trigger.
        enemy.AddComponent<Collider>().radius = 1;
        var enemyController = enemy.AddComponent<EnemyController>();
        enemyController.moveSpeed = 4;
        enemyController.hp = 40;
        // A value of 1 is full, and the screen prints it as "hp 1".
        enemyController.hpslider = Make("HP", enemy, 0, 2, 0).AddComponent<Slider>();
        enemyController.hpslider.value = 1;
        enemyController.damageEffect = Make("Damage", enemy);
        enemyController.damageEffect.AddComponent<ParticleSystem>();
        enemyController.explodeEffect = explosion;

        var manager = Make("EnemyManager").AddComponent<EnemyManager>();
        manager.StartPos = Make("StartPos", null, -24, 0, 6).transform;
        // Two entries for the same prefab: two enemies, then three.
        manager.enemy = [new() { enemyPrefab = enemy, count = 2, rate = 1 }, new() { enemyPrefab = enemy, count = 3, rate = 1 }];
        manager.produceRate = 2;

        var buildEffect = Make("BuildEffect", prefabs);
        for (var i = 0; i < 5; i++)
        {
            // Tiles sit at x = -8, -4, 0, 4 and 8. With radius 2 the neighbours meet, so "click x
            // 0" hits the tile whose centre is within 2 of x.
            var tile = Make("Tile" + i, null, -8 + 4 * i, 0, 0);
            // This is layer 1, registered in the static constructor.
            tile.layer = LayerMask.NameToLayer("MapCube");
            tile.AddComponent<MeshRenderer>();
            tile.AddComponent<Collider>().radius = 2;
            tile.AddComponent<MapCube>().buildEffect = buildEffect;
        }

        var bullet = Make("Bullet", prefabs);
        // Making the bullet a trigger lets it report touching the enemy's non-trigger collider.
        bullet.AddComponent<Collider>().isTrigger = true;
        bullet.AddComponent<Bullet>().exploreEffect = explosion;
        var build = Make("TurretBuild").AddComponent<TurretBuild>();
        // Costs are laser 400 (upgrade 300), missile 300 (250) and standard 250 (200). Only the
        // laser turret gets a beam template in place of a bullet.
        build.laserBeamer = Attr(TurretType.LaserBeamer, null, Make("LaserBeam", prefabs).AddComponent<LineRenderer>(), 400, 300);
        build.missleLauncher = Attr(TurretType.MissleLauncher, bullet, null, 300, 250);
        build.standardTurret = Attr(TurretType.StandardTurret, bullet, null, 250, 200);
        build.currentTurret = new();
        var money = Make("Money");
        build.money_text = money.AddComponent<Text>();
        // Text and Animator share the Money object, so its screen line shows the amount and any
        // flash together.
        build.money_flash = money.AddComponent<Animator>();
        // Its Animator's IsHide hides the three buttons below it from Press and marks the menu
        // hidden on screen.
        build.UIinterface = Make("TurretMenu");
        build.UIAni = build.UIinterface.AddComponent<Animator>();
        build.updateButton = Button("Upgrade", build.UIinterface, build.OnClickUpdate);
        Button("Destroy", build.UIinterface, build.OnClickDestroy);
        Button("Cancel", build.UIinterface, build.OnClickCancel);
        Toggle("Laser", build.OnSelectLaser);
        Toggle("Missle", build.OnSelectMissle);
        Toggle("Standard", build.OnSelectStandard);

        var result = Make("ResultUI").AddComponent<ResultUI>();
        // Retry and Menu hang under ResultPanel, so deactivating the panel takes them out of
        // Press's search.
        result.resultUI = Make("ResultPanel", result.gameObject);
        result.result = Make("Result", result.resultUI).AddComponent<Text>();
        Button("Retry", result.resultUI, result.Retry);
        Button("Menu", result.resultUI, result.Menu);
    }

    // The upgraded turret attacks twice as often.
    static TurretAttr Attr(TurretType type, GameObject bulletPrefab, LineRenderer laserPrefab, int cost, int upgradeCost) => new()
    {
        turretPrefab = Turret(type.ToString(), bulletPrefab, laserPrefab, 1f),
        cost = cost,
        turretUpPrefab = Turret(type + "Up", bulletPrefab, laserPrefab, 0.5f),
        upgradeCost = upgradeCost,
        turrettype = type
    };

    static GameObject Turret(string name, GameObject bulletPrefab, LineRenderer laserPrefab, float attackTime)
    {
        // Each turret template is an inactive child of prefabs, with a trigger of radius 10 as its
        // reach.
        var obj = Make(name, prefabs);
        var range = obj.AddComponent<Collider>();
        range.radius = 10;
        range.isTrigger = true;
        var turret = obj.AddComponent<Turret>();
        // Each template gets its own list, and Instantiate gives each clone a fresh copy of it.
        turret.enemyList = [];
        turret.attackTime = attackTime;
        turret.bulletPrefab = bulletPrefab;
        turret.laserPrefab = laserPrefab;
        // Having a beam template is what makes a turret a laser turret.
        turret.isLaserTurret = laserPrefab != null;
        // Head sits 1 up and BulletPos 1 ahead of it, at (0, 1, 1) from the turret. A turret built
        // at (8, 0, 0) therefore fires from (8, 1, 1).
        Make("BulletPos", Make("Head", obj, 0, 1, 0), 0, 1, 1);
        return obj;
    }
}

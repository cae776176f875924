using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level scene, built in code with every object, tag, name and inspector value the scripts look
/// up, and the commands that relay frames, input and contacts to it. The tests load it too.
/// </summary>
public static class Level
{
    /// <summary>
    /// x and z are local to the parent, and y is always 0. A root object uses them as world
    /// coordinates.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, string tag = "Untagged", float x = 0, float z = 0)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, 0, z);
        return go;
    }

    /// <summary>
    /// Every Thing gets a Collider, which Command needs on the OTHER object of a contact line.
    /// Objects built with Make alone cannot be touched that way.
    /// </summary>
    static GameObject Thing(string name, string tag, float x, float z)
    {
        var go = Make(name, null, tag, x, z);
        go.AddComponent<Collider>();
        return go;
    }

    /// <summary>
    /// The Bot tag puts the animal in the FindGameObjectsWithTag("Bot") search that sizes the
    /// radar.
    /// </summary>
    static void Animal(string name, NPCType type, int health, float x, float z, bool agressive = false)
    {
        var bot = Thing(name, "Bot", x, z).AddComponent<Bot>();
        bot.type = type;
        bot.Health = health;
        bot.Agressive = agressive;
    }

    /// <summary>
    /// Without a parent the UI object is a root object, so GameObject.Find reaches it by its bare
    /// name.
    /// </summary>
    static T Ui<T>(string name, Transform parent = null) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// The colour starts with alpha 0, so the overlay stays invisible until FadeRed.StartFade sets
    /// alpha to 1.
    /// </summary>
    static GameObject Fade(string name, Color color)
    {
        var image = Ui<Image>(name);
        image.color = color;
        image.gameObject.AddComponent<FadeRed>();
        return image.gameObject;
    }

    /// <summary>Stores the level and mode as the game's menu does, builds the scene and runs its first frame.</summary>
    public static void Load(int level, int mode)
    {
        // Objects, coroutines, axes and time are reset, so a second Load in the same process
        // starts fresh. The PlayerPrefs file is not touched, so saved progress carries over into
        // the next scene.
        Engine.Clear();
        // The keys match the PlayerInfo field names. GameManager.LoadPlayerData therefore picks
        // these two values up once the first frame runs the scripts' Awake.
        PlayerPrefs.SetInt("LevelCurrent", level);
        PlayerPrefs.SetInt("GameMode", mode);

        var player = Make("Player");
        player.AddComponent<Rigidbody>();
        var task = player.AddComponent<TaskAuxScript>();
        // There is one zone per level index, 0 to 15, and all of them sit at (0, 0, 20) near the
        // Ball and the sticks. TaskAuxScript.SetMission leaves only the current level's zone
        // active, and GameObject.Find skips inactive objects.
        task.zones = Enumerable.Range(0, 16).Select(i => Thing("Zone" + i, "Untagged", 0, 20)).ToArray();
        task.special_names = new string[16];
        // Each entry starts as an empty string rather than null. Only levels 7 and 9 get a quest
        // object name.
        Array.Fill(task.special_names, "");
        task.special_names[7] = "Ball";
        task.special_names[9] = "Stick";

        var pc = Make("GameManager").AddComponent<PlayerController>();
        pc.gameObject.AddComponent<GameManager>();
        pc.player = player;
        pc.runSpeed = 6;
        pc.turnSpeed = 2;
        pc.attackSpeed = 5;
        pc.jumpSpeed = 3;
        pc.Damage = 20;
        // The chained assignment gives all four stats a maximum of 100, so a bar's fillAmount is
        // the current value divided by 100.
        pc.healthMax = pc.energyMax = pc.foodMax = pc.waterMax = 100;
        // A single transform at (2, 0, -2) serves as both start points. The tests expect the
        // player to sit there after loading and after a respawn.
        pc.stPos = pc.level13StartPos = Make("StartPos", x: 2, z: -2).transform;
        pc.trForward = Make("Forward", player.transform, z: 1).transform;
        pc.trCenter = Make("Center", player.transform).transform;
        pc.trJump = Make("Jump", player.transform, z: 1).transform;
        // Jump ends up one unit up and one forward of the player, at local (0, 1, 1).
        pc.trJump.localPosition += new Vector3(0, 1, 0);
        // The names Front and Back are what contact lines address, for example "Front
        // OnTriggerStay Deer".
        pc.PTC = Make("Front", player.transform, z: 1).AddComponent<PlayerTriggerCollider>();
        pc.PTCBack = Make("Back", player.transform, z: -1).AddComponent<PlayerTriggerCollider>();
        pc.move = player.AddComponent<AudioSource>();
        pc.animator = player.AddComponent<Animator>();
        pc.task_aux = task;
        pc.missions = Make("Missions").AddComponent<MissionBox>();
        foreach (var (field, sound) in new[] { ("strAttackSound", "attack"), ("strEatSound", "eat"), ("strDeathSound", "death") })
        {
            // The private field names are looked up by string. If a name no longer exists,
            // GetField returns null and SetValue throws. The values match clip names in Sounder,
            // which finds a source by its clip name.
            typeof(PlayerController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pc, sound);
        }

        // GameMenu has no components and is only looked up by name.
        Make("GameMenu");
        pc.barHealth = Ui<Image>("barHealth");
        pc.barEnergy = Ui<Image>("barEnergy");
        pc.barFood = Ui<Image>("barFood");
        pc.barWater = Ui<Image>("barWater");
        pc.inHp = Ui<Animator>("inHp");
        pc.ibEn = Ui<Animator>("ibEn");
        pc.inFd = Ui<Animator>("inFd");
        pc.inWt = Ui<Animator>("inWt");
        pc.counterLEVEL = Ui<Text>("counterLEVEL");
        pc.TEXTMISS = Ui<Text>("TEXTMISS");
        pc.TEXTMISS2 = Ui<Text>("TEXTMISS2");
        pc.TEXTINFO = Ui<Text>("TEXTINFO");
        // btnFood is a plain GameObject whose child Label holds the text. Show reads that text
        // through GetComponentInChildren, and Command checks activeSelf before allowing
        // PlayerFood.
        pc.btnFood = Make("btnFood");
        Ui<Text>("Label", pc.btnFood.transform);
        pc.btnHeal = Ui<Button>("btnHeal");
        pc.btnSwipe = Ui<Button>("btnSwipe");
        pc.btnBeckAttack = Ui<Button>("btnBeckAttack");
        Fade("FadeRed", new Color(1, 0, 0, 0));
        pc.FadeDeath = Fade("FadeDeath", new Color(0, 0, 0, 0));
        // The death overlay stays switched off until the controller enables it.
        pc.FadeDeath.GetComponent<Image>().enabled = false;

        var gmhz = Make("GMHZ").AddComponent<GMHZ_Show>();
        gmhz.panel = Make("GMHZPanel", gmhz.transform);
        // The panel starts hidden. GMHZ_Show.ShowNow is what makes it active.
        gmhz.panel.SetActive(false);
        var sounder = Make("Sounder").AddComponent<Sounder>();
        // There are six sources on one object, each with a 0.5 s clip. At 0.02 s a frame, a sound
        // counts as playing for 25 frames after Play.
        sounder.sources = new[] { "attack", "eat", "death", "event", "drink", "horse_jump" }.Select(name =>
        {
            var source = sounder.gameObject.AddComponent<AudioSource>();
            source.clip = new AudioClip { name = name, length = 0.5f };
            return source;
        }).ToArray();

        Animal("Deer", NPCType.Deer, 40, 10, 10);
        Animal("Fox", NPCType.Fox, 30, -10, 10);
        // At x 100 the bear stands far from everything else, while the other animals stay within
        // about 30 units of the start.
        Animal("Bear", NPCType.Bear, 100, 100, 0);
        Animal("Horse", NPCType.Horse, 60, 20, -5);
        // Only the wolf starts aggressive. The others become aggressive in Bot.GetHit.
        Animal("Wolf", NPCType.Wolf, 50, -20, -5, true);
        Animal("Cow", NPCType.Cow, 60, 30, 30);
        Animal("Rabbit", NPCType.Rabbit, 20, 0, 5);
        Animal("Rabbit2", NPCType.Rabbit, 20, 3, 5);
        Animal("Pig", NPCType.Pig, 20, 5, 0);
        Animal("Pig2", NPCType.Pig, 20, 6, 0);
        Animal("Pig3", NPCType.Pig, 20, 7, 0);
        // The tourist is tagged Bot but has no Bot component and no Collider. The radar still
        // counts it, Show prints its name without a health value, and it cannot be the OTHER of a
        // contact line.
        Make("Tourist", null, "Bot", -5, 5);
        Thing("AppleFOOD", "food", 1, 1);
        Thing("WheatFieldFOOD", "food", 2, 2);
        Thing("RIVERFOOD", "water", -3, 0);
        // The barrel carries water_barrel, whose Use destroys it. The river has no such component.
        Thing("BarrelFOOD", "water", -4, 0).AddComponent<water_barrel>();
        Thing("Ball", "collectQuest", 0, 20);
        for (int i = 1; i <= 4; i++)
        {
            Thing("Stick" + i, "collectQuest", i, 20);
        }
        Thing("Egg", "interactionQuest", 8, 8);
        Thing("Trap", "interactionQuest", -8, 8);
        Thing("Ally", "ally", 4, -4).AddComponent<allyScript>();
        Thing("Neutral", "neutral", 1, -1);
        Thing("Rock", "Untagged", 2, -1);
        // Ground is tagged food but sits on layer 12. The tests expect the player's trigger to
        // ignore that layer.
        Thing("Ground", "food", 0, 0).layer = 12;

        var radar = Make("Radar").AddComponent<Radar>();
        // One dot is made per active Bot-tagged object, in creation order: eleven animals plus the
        // tourist gives 12. Show pairs dots[i] with entry i of pc.animals, so that list must not
        // be longer than this one.
        radar.gr = GameObject.FindGameObjectsWithTag("Bot").Select((bot, i) => Ui<Image>("Dot" + i, radar.transform).gameObject).ToArray();
        // This first frame runs Awake and then Start on every script, and one FixedUpdate and
        // Update pass at time 0.02.
        Engine.Frame();
    }

    /// <summary>
    /// frames N, axis X Y, a tap of a PlayerController method without parameters, OBJECT MESSAGE
    /// OTHER for a physics contact, or show.
    /// </summary>
    public static void Command(string line)
    {
        // Empty entries are dropped, so repeated spaces between words still parse.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var pc = PlayerController.Instance;
        // A tap is only looked up for a single word. DeclaredOnly and Type.EmptyTypes limit it to
        // public methods that PlayerController itself declares and that take no parameters, so a
        // method needing an argument is not matched.
        var tap = w.Length == 1 ? typeof(PlayerController).GetMethod(w[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes) : null;
        // A count that is not a number falls through to "not a command". A negative count runs no
        // frames.
        if (w.Length == 2 && w[0] == "frames" && int.TryParse(w[1], out int n))
        {
            for (int i = 0; i < n; i++)
            {
                Engine.Frame();
            }
        }
        else if (w.Length == 3 && w[0] == "axis" && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
            && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
        {
            Input.SetAxis("Horizontal", x);
            Input.SetAxis("Vertical", y);
        }
        else if (line == "show")
        {
            Console.WriteLine(Show(pc));
        }
        else if (tap != null && tap.Name == "PlayerFood" && !pc.btnFood.activeSelf)
        {
            // This mirrors a hidden button that cannot be pressed. The tests look for this reply
            // to tell that eating was refused.
            Console.WriteLine("the action button is hidden");
        }
        else if (tap != null)
        {
            // Void methods return null and print nothing. Any other result is printed.
            var result = tap.Invoke(pc, null);
            if (result != null)
            {
                Console.WriteLine(result);
            }
        }
        else if (w.Length == 3 && GameObject.Find(w[0]) is GameObject target && GameObject.Find(w[2])?.GetComponent<Collider>() is Collider other)
        {
            // SendMessage calls the method on every script of the target. "Player OnTriggerEnter
            // Zone9", for example, reaches TaskAuxScript on the player.
            target.SendMessage(w[1], other);
        }
        else
        {
            Console.WriteLine("not a command: " + line);
        }
    }

    /// <summary>
    /// Each line of the snapshot is built from objects Load created, several of them found again by
    /// name. Radar entries print "gone" for an animal whose object was destroyed, since a destroyed
    /// object compares equal to null.
    /// </summary>
    static string Show(PlayerController pc)
    {
        var info = GameManager.Instance.playerInfo;
        var player = pc.player.transform;
        var fadeDeath = pc.FadeDeath.GetComponent<Image>();
        var dots = GameObject.Find("Radar").GetComponent<Radar>().gr;
        return string.Join("\n",
            $"state {GameManager.Instance.gameState}, level {info.LevelCurrent}, mode {info.GameMode}, PLEVEL {info.PLEVEL}, XP {info.XP}, counter {pc.counterLEVEL.text}",
            $"health {pc.healthCurrent} ({pc.barHealth.fillAmount:0.##}), energy {pc.energyCurrent} ({pc.barEnergy.fillAmount:0.##}), "
                + $"food {pc.foodCurrent} ({pc.barFood.fillAmount:0.##}), water {pc.waterCurrent} ({pc.barWater.fillAmount:0.##})",
            "TEXTMISS: " + pc.TEXTMISS.text,
            "TEXTMISS2: " + pc.TEXTMISS2.text,
            "TEXTINFO: " + (pc.TEXTINFO.enabled ? pc.TEXTINFO.text : "hidden"),
            "button: " + (pc.btnFood.activeSelf ? pc.btnFood.GetComponentInChildren<Text>().text : "hidden"),
            $"GMHZ {(GMHZ_Show.Instance.panel.activeSelf ? "shown" : "hidden")}, FadeRed alpha {GameObject.Find("FadeRed").GetComponent<Image>().color.a:0.##}, "
                + $"FadeDeath {(fadeDeath.enabled ? "on" : "off")} alpha {fadeDeath.color.a:0.##}",
            "radar: " + string.Join(", ", pc.animals.Select((a, i) => (a == null ? "gone" : (a.name + " " + a.GetComponent<Bot>()?.Health).Trim()) + " " + Colour(dots[i].GetComponent<Image>().color))),
            $"player {player.position} yaw {player.rotation.eulerAngles.y:0.#} velocity {player.GetComponent<Rigidbody>().velocity}, animator {pc.animator.lastTrigger}");
    }

    static string Colour(Color c)
    {
        // Order matters here. Alpha 0 gives hidden; otherwise a zero green channel gives red, and
        // a zero red channel gives green. So Color.red (1, 0, 0) gives red, Color.green (0, 1, 0)
        // gives green, Color.yellow (1, 0.92, 0.016) gives yellow, and an opaque black gives red.
        return c.a == 0 ? "hidden" : c.g == 0 ? "red" : c.r == 0 ? "green" : "yellow";
    }
}

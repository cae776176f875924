/*
 * Runs each scene feature end to end through Level.Load and Level.Command, in the same way the
 * console host does. Every test instance points PlayerPrefs at a new empty temp file, so saved
 * progress never leaks between tests. A second Load inside one test does keep that test's
 * progress. Each command batch goes through Run, which captures everything printed, including the
 * "sound NAME" lines from AudioSource.Play, so tests can assert on sounds and replies. Expected
 * numbers follow from the values Load sets, such as Damage 20, maxima of 100 and the animals'
 * health, and from frames of 0.02 s.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the scene of example/ with its own PlayerPrefs file and drives it through the
/// host's commands.
/// </summary>
public class LevelTests
{
    /// <summary>
    /// These properties read the static instances on every access, so after each Load they reach
    /// the new scene's scripts.
    /// </summary>
    PlayerController pc => PlayerController.Instance;
    PlayerInfo info => GameManager.Instance.playerInfo;

    public LevelTests()
    {
        // xUnit builds a new instance for every test, and GetTempFileName creates an empty file.
        // PlayerPrefs.Read therefore starts from no saved keys.
        PlayerPrefs.path = Path.GetTempFileName();
    }

    static string Run(params string[] commands)
    {
        // Console output is redirected for the whole batch, so the returned text holds command
        // replies and sound lines in order.
        var output = new StringWriter();
        Console.SetOut(output);
        foreach (var command in commands)
        {
            Level.Command(command);
        }
        return output.ToString();
    }

    [Fact]
    public void StartLevel()
    {
        // The XP is saved before Load so the test checks that the loaded progress keeps the value
        // 120.
        PlayerPrefs.SetInt("XP", 120);
        Level.Load(1, 0);
        Assert.Equal("(2, 0, -2)", pc.player.transform.position.ToString());
        Assert.Equal((100, 100, 100, 100, 1, 120), (pc.healthCurrent, pc.energyCurrent, pc.foodCurrent, pc.waterCurrent, info.PLEVEL, info.XP));
        Assert.Equal("Find and eat a rabbit", pc.TEXTMISS2.text);
        Assert.True(pc.TEXTINFO.enabled);
        // Zone1 is found and Zone2 is not, because Find skips inactive objects. Only the current
        // level's zone is left active.
        Assert.True(GameObject.Find("Zone1") != null && GameObject.Find("Zone2") == null);
        Assert.False(GMHZ_Show.Instance.show_on_timer);

        Level.Load(0, 1);
        Assert.Equal(("SURVIVE", "SURVIVE", false), (pc.TEXTMISS.text, pc.TEXTMISS2.text, pc.TEXTINFO.enabled));
        Assert.True(GMHZ_Show.Instance.show_on_timer);
    }

    [Fact]
    public void MoveAndTurn()
    {
        Level.Load(1, 1);
        // 51 frames amount to 1.02 s of game time.
        Run("axis 0 1", "frames 51");
        Assert.True(pc.player.transform.position.z > 10);
        Assert.Equal((99, "Run", true, 3f), (pc.energyCurrent, pc.animator.lastTrigger, pc.move.enabled, pc.move.pitch));

        Run("axis 1 -1", "frames 11");
        // The third argument compares the yaw to one decimal place, so it must round to 40.0.
        Assert.Equal(40, pc.player.transform.rotation.eulerAngles.y, 1);
        Assert.Equal(("WalkBack", false), (pc.animator.lastTrigger, pc.move.enabled));
    }

    [Fact]
    public void NoMovingWhileAttacking_StandingRegainsEnergy()
    {
        Level.Load(1, 1);
        // The attack comes before the axis, and 20 frames later the player is expected to still be
        // at its start (2, 0, -2).
        Run("PlayerAttack", "axis 0 1", "frames 20");
        Assert.Equal("(2, 0, -2)", pc.player.transform.position.ToString());
        Run("axis 0 0", "frames 40");
        Assert.Equal(100, pc.energyCurrent);
    }

    [Fact]
    public void Sprint()
    {
        Level.Load(1, 1);
        Run("PlayerRun", "axis 0 1", "frames 2");
        // Two frames of sprinting are expected to cost 10 energy and 5 water. These are the
        // amounts the theory below treats as the thresholds.
        Assert.Equal((90, 95, 2f, "Galloping"), (pc.energyCurrent, pc.waterCurrent, pc.speedFocus, pc.animator.lastTrigger));
        // 250 frames are 5 s, after which the speed factor is expected back at 1.
        Run("frames 250");
        Assert.Equal(1f, pc.speedFocus);
    }

    [Fact]
    public void Heal()
    {
        Level.Load(1, 1);
        pc.healthCurrent = 20;
        Run("SpellHeal");
        // Healing from 20 to 70 health is expected to cost 80 energy (100 to 20) and 30 water (100
        // to 70).
        Assert.Equal((70, 20, 70), (pc.healthCurrent, pc.energyCurrent, pc.waterCurrent));
    }

    // Sprint, heal and swipe are refused when energy or water is one short.
    [Theory]
    [InlineData("PlayerRun", 10, 5)]
    [InlineData("SpellHeal", 80, 30)]
    [InlineData("SpellSwipe", 45, 40)]
    public void Spells_RefusedWhenShort(string spell, int energy, int water)
    {
        Level.Load(1, 1);
        Run("Front OnTriggerStay Deer");
        pc.healthCurrent = 50;
        foreach (var (e, w) in new[] { (energy - 1, 100), (100, water - 1) })
        {
            pc.energyCurrent = e;
            pc.waterCurrent = w;
            Run(spell);
            Assert.Equal((50, e, w, 1f, 40), (pc.healthCurrent, pc.energyCurrent, pc.waterCurrent, pc.speedFocus, GameObject.Find("Deer").GetComponent<Bot>().Health));
        }
    }

    [Fact]
    public void Attack()
    {
        Level.Load(1, 1);
        var output = Run("Front OnTriggerStay Deer", "PlayerAttack");
        var deer = GameObject.Find("Deer").GetComponent<Bot>();
        // Damage 20 takes the Deer from 40 to 20. The attack costs 5 energy and pushes the player
        // forward at attackSpeed 5.
        Assert.Equal((20, true, 95, "(0, 0, 5)"), (deer.Health, deer.Agressive, pc.energyCurrent, pc.player.GetComponent<Rigidbody>().velocity.ToString()));
        Assert.Contains("sound attack", output);
    }

    [Fact]
    public void AttackOnNothingCostsEnergy()
    {
        Level.Load(1, 1);
        // With no contact there is no attack sound, yet the 5 energy is still spent.
        Assert.DoesNotContain("sound", Run("PlayerAttack"));
        Assert.Equal(95, pc.energyCurrent);
    }

    [Fact]
    public void Swipe()
    {
        Level.Load(1, 1);
        Run("Front OnTriggerStay Deer", "SpellSwipe");
        // The swipe is expected to take the Deer's full 40 health and cost 45 energy and 40 water.
        Assert.Equal((0, 55, 60), (GameObject.Find("Deer").GetComponent<Bot>().Health, pc.energyCurrent, pc.waterCurrent));
    }

    [Fact]
    public void BotKilledBySwipeCountedOnce()
    {
        Level.Load(2, 0);
        // The ten frames give Bot.Update many chances to count the death. Its dead flag keeps the
        // count at one of the level's two.
        Run("Front OnTriggerStay Rabbit", "SpellSwipe", "frames 10");
        Assert.Equal("Completed 1/2", pc.TEXTINFO.text);
        Assert.NotNull(GameObject.Find("RabbitFOOD"));
    }

    [Fact]
    public void BackAttack()
    {
        Level.Load(1, 1);
        Run("Back OnTriggerStay Deer", "SpellBeckAttack");
        // The back attack uses the Back trigger and knocks the player backward, with a z velocity
        // of minus attackSpeed.
        Assert.Equal((0, 75, 85, -5f), (GameObject.Find("Deer").GetComponent<Bot>().Health, pc.energyCurrent, pc.waterCurrent, pc.player.GetComponent<Rigidbody>().velocity.z));
    }

    [Fact]
    public void Jump()
    {
        Level.Load(1, 1);
        Assert.Contains("sound horse_jump", Run("PlayerJump"));
        // The jump velocity is jumpSpeed 3 both upward and forward.
        Assert.Equal("(0, 3, 3)", pc.player.GetComponent<Rigidbody>().velocity.ToString());
        // A second jump is refused 70 frames (1.4 s) after the first and allowed after 80 frames
        // (1.6 s).
        Assert.DoesNotContain("horse_jump", Run("frames 70", "PlayerJump"));
        Assert.Contains("horse_jump", Run("frames 10", "PlayerJump"));
    }

    [Fact]
    public void ActionButton()
    {
        Level.Load(11, 0);
        // Each call touches the thing, lets one frame refresh the button and reads its line from
        // show. A later touch replaces the earlier contact.
        string Label(string thing) => Run("Front OnTriggerStay " + thing, "frames 1", "show").Split('\n').First(l => l.StartsWith("button"));
        Assert.Equal("button: Eat", Label("AppleFOOD"));
        Assert.Equal("button: Drink", Label("RIVERFOOD"));
        Assert.Equal("button: Collect", Label("Ball"));
        Assert.Equal("button: hidden", Label("Rabbit"));
        Assert.Equal("button: hidden", Label("Trap"));
        // Calling PlayerFood directly skips Command's hidden-button check. With the Trap still
        // refused, no XP and no win may follow.
        pc.PlayerFood();
        Run("frames 1");
        Assert.Equal((0, GameManager.GameState.GAME), (info.XP, GameManager.Instance.gameState));
        // Raising currentWofs to 4 is what turns the Trap's button into Save.
        pc.currentWofs = 4;
        Assert.Equal("button: Save", Label("Trap"));
        Run("PlayerFood", "frames 1");
        Assert.Equal(GameManager.GameState.WIN, GameManager.Instance.gameState);
    }

    [Fact]
    public void TriggerIgnoresAllyNeutralUntaggedLayer12_ClearsOnExit()
    {
        Level.Load(1, 1);
        // Of these five contacts only AppleFOOD is expected to stick. The ally, neutral, untagged
        // and layer-12 objects are ignored even though Ground is tagged food.
        Run("Front OnTriggerStay AppleFOOD", "Front OnTriggerStay Ally", "Front OnTriggerStay Neutral", "Front OnTriggerStay Rock", "Front OnTriggerStay Ground");
        Assert.Equal("AppleFOOD", pc.PTC.colobj.name);
        Run("Front OnTriggerExit Rock");
        Assert.Null(pc.PTC.coltag);
    }

    [Fact]
    public void EatFood()
    {
        Level.Load(1, 1);
        pc.foodCurrent = 50;
        pc.healthCurrent = 50;
        var output = Run("Front OnTriggerStay AppleFOOD", "frames 1", "PlayerFood");
        // From 50, food is expected to gain 10 and health 8, with 20 XP.
        Assert.Equal((60, 58, 20), (pc.foodCurrent, pc.healthCurrent, info.XP));
        Assert.Contains("sound eat", output);
        Assert.True(GameObject.Find("AppleFOOD") == null);
    }

    [Fact]
    public void KilledBotAndWheatField()
    {
        Level.Load(1, 1);
        // A living rabbit cannot be eaten, so the hidden-button reply is printed.
        Assert.Contains("hidden", Run("Front OnTriggerStay Rabbit", "frames 1", "PlayerFood"));
        // The attack takes the rabbit's 20 health to 0. Two frames let Bot.Update rename it
        // RabbitFOOD and the button appear before eating destroys it.
        Run("PlayerAttack", "frames 2", "PlayerFood");
        Assert.True(GameObject.Find("RabbitFOOD") == null);
        // The wheat field is eaten twice and is not used up.
        Run("Front OnTriggerStay WheatFieldFOOD", "frames 1", "PlayerFood", "frames 1", "PlayerFood");
        Assert.NotNull(GameObject.Find("WheatFieldFOOD"));
        Assert.Equal(20, info.XP);
    }

    [Fact]
    public void Drink()
    {
        Level.Load(1, 1);
        Run("Front OnTriggerStay RIVERFOOD", "frames 1", "PlayerFood");
        // Drinking at full water changes nothing but clears the contact.
        Assert.Equal((100, null), (pc.waterCurrent, pc.PTC.coltag));

        pc.waterCurrent = 50;
        Assert.Contains("sound drink", Run("Front OnTriggerStay RIVERFOOD", "frames 1", "PlayerFood"));
        Assert.Equal(70, pc.waterCurrent);
        Run("Front OnTriggerStay BarrelFOOD", "frames 1", "PlayerFood");
        // Each drink adds 20 water. The barrel is used up while the river remains.
        Assert.Equal(90, pc.waterCurrent);
        Assert.True(GameObject.Find("BarrelFOOD") == null && GameObject.Find("RIVERFOOD") != null);
    }

    [Fact]
    public void QuestItemsOnlyInMissionZone()
    {
        Level.Load(9, 0);
        // Outside the mission zone the stick is not collected.
        Run("Front OnTriggerStay Stick1", "frames 1", "PlayerFood");
        Assert.NotNull(GameObject.Find("Stick1"));
        // This contact reaches TaskAuxScript on the player and marks the correct zone, since Zone9
        // is the active zone on level 9.
        Run("Player OnTriggerEnter Zone9");
        for (int i = 1; i <= 4; i++)
        {
            Run("Front OnTriggerStay Stick" + i, "frames 1", "PlayerFood", "frames 1");
        }
        Assert.Equal(GameManager.GameState.WIN, GameManager.Instance.gameState);
        Assert.Equal(80, info.XP);
    }

    [Fact]
    public void SurvivalStats()
    {
        Level.Load(1, 1);
        pc.waterCurrent = 1;
        // 205 frames are 4.1 s. Food is expected to drop 2 and water to reach 0, and each bar
        // shows its current value divided by the maximum of 100.
        Run("frames 205");
        Assert.Equal((98, 0, 99, 0.98f, 0f), (pc.foodCurrent, pc.waterCurrent, pc.healthCurrent, pc.barFood.fillAmount, pc.barWater.fillAmount));
        Assert.Equal((false, true, false), (pc.inFd.GetBool("LOW"), pc.inWt.GetBool("LOW"), pc.inHp.GetBool("LOW")));
        pc.healthCurrent = 20;
        Run("frames 1");
        Assert.True(pc.inHp.GetBool("LOW"));
        // FadeRed fades at 1 alpha per second, so above 0.8 means the flash started within the
        // last 0.2 s.
        Assert.True(GameObject.Find("FadeRed").GetComponent<UnityEngine.UI.Image>().color.a > 0.8f);

        pc.healthCurrent = 150;
        Run("frames 1");
        // Health above the maximum is expected to be clamped back to 100 on the next frame.
        Assert.Equal(100, pc.healthCurrent);
    }

    [Fact]
    public void LevelUp()
    {
        Level.Load(0, 1);
        pc.SetXP(401);
        var output = Run("frames 1");
        // The level-up is expected to reset XP to 0, show the GMHZ panel and play the event sound.
        Assert.Equal((2, 0, "2", true), (info.PLEVEL, info.XP, pc.counterLEVEL.text, GMHZ_Show.Instance.panel.activeSelf));
        Assert.Contains("sound event", output);

        pc.SetPLEVEL(4);
        pc.SetXP(1001);
        Run("frames 1");
        pc.SetPLEVEL(9);
        pc.SetXP(2001);
        Run("frames 1");
        // Two more level-ups from levels 4 and 9 are expected to reach level 10 and grant one ally
        // and one child.
        Assert.Equal((10, 1, 1), (info.PLEVEL, info.allyAmount, info.childAmount));
    }

    [Fact]
    public void DeathAndRespawn()
    {
        Level.Load(1, 1);
        Run("axis 0 1", "frames 20", "axis 0 0");
        pc.healthCurrent = 0;
        Assert.Contains("sound death", Run("frames 1"));
        Assert.Equal((true, "Death"), (pc.FadeDeath.GetComponent<UnityEngine.UI.Image>().enabled, pc.animator.lastTrigger));
        // 70 frames (1.4 s) later the respawn plays the event sound and restores the start
        // position and full stats. In mode 1 the game goes on.
        Assert.Contains("sound event", Run("frames 70"));
        Assert.Equal(("(2, 0, -2)", 100, 100), (pc.player.transform.position.ToString(), pc.healthCurrent, pc.waterCurrent));
        Assert.Equal(GameManager.GameState.GAME, GameManager.Instance.gameState);
    }

    [Fact]
    public void DeathInMissionModeIsALoss()
    {
        Level.Load(1, 0);
        pc.SetXP(50);
        pc.healthCurrent = 0;
        Run("frames 1");
        // In mode 0 a death is a loss. The 50 XP read back from PlayerPrefs shows that
        // GameManager.EndGame saved progress.
        Assert.Equal((GameManager.GameState.LOSE, 25, 50), (GameManager.Instance.gameState, pc.healthCurrent, PlayerPrefs.GetInt("XP", 0)));
    }

    [Fact]
    public void Missions()
    {
        Level.Load(4, 0);
        // Each PlayerAttack of Damage 20 kills a 20-health pig. The 41 frames (0.82 s) in between
        // let the next attack through.
        Run("Front OnTriggerStay Pig", "PlayerAttack", "frames 41", "Front OnTriggerStay Pig2", "PlayerAttack", "frames 41");
        Assert.Equal(("Completed 2/3", GameManager.GameState.GAME), (pc.TEXTINFO.text, GameManager.Instance.gameState));
        Assert.Contains("sound event", Run("Front OnTriggerStay Pig3", "PlayerAttack", "frames 2"));
        Assert.Equal(GameManager.GameState.WIN, GameManager.Instance.gameState);
        // The menu object no longer answers to Find after the win.
        Assert.True(GameObject.Find("GameMenu") == null);
    }

    [Fact]
    public void Radar()
    {
        Level.Load(1, 1);
        var radar = Run("show");
        // These entries follow Level.Colour. The aggressive wolf is red and the deer yellow, the
        // tourist is green with no health printed, and the far bear is hidden.
        Assert.Contains("Wolf 50 red", radar);
        Assert.Contains("Deer 40 yellow", radar);
        Assert.Contains("Tourist green", radar);
        Assert.Contains("Bear 100 hidden", radar);
        // Once the rabbit is eaten, its entry is expected to read as gone with a hidden dot.
        Assert.Contains("gone hidden", Run("Front OnTriggerStay Rabbit", "PlayerAttack", "frames 2", "PlayerFood", "frames 1", "show"));
    }

    [Fact]
    public void Animations()
    {
        Level.Load(1, 1);
        Assert.Equal("Idle", pc.animator.lastTrigger);
        Assert.Contains("sound attack", Run("PlayerAttack", "frames 1"));
        Assert.Equal("Attack", pc.animator.lastTrigger);
        Run("frames 40", "Front OnTriggerStay AppleFOOD", "frames 1", "PlayerFood", "frames 1");
        Assert.Equal("Eat", pc.animator.lastTrigger);
        // Five frames are 0.1 s, after which the animator is expected back on Idle.
        Run("frames 5");
        Assert.Equal("Idle", pc.animator.lastTrigger);
    }

    [Fact]
    public void ProgressKeptBetweenRuns()
    {
        Level.Load(1, 0);
        pc.SetXP(300);
        pc.SetPLEVEL(3);
        Run("Front OnTriggerStay Rabbit", "PlayerAttack", "frames 2");
        // The second Load clears the engine but not the PlayerPrefs file. XP 300 and level 3 come
        // back, and the level number is the newly stored 2.
        Level.Load(2, 0);
        Assert.Equal((300, 3, 2), (pc.GetXP(), pc.GetPLEVEL(), info.LevelCurrent));
    }

    [Fact]
    public void TestBreed()
    {
        Level.Load(1, 1);
        Run("TestBreed");
        // The TestBreed tap is expected to move the player to (7, 0, -4) and set level 35 with ten
        // allies and ten children.
        Assert.Equal(("(7, 0, -4)", 35, 10, 10), (pc.player.transform.position.ToString(), info.PLEVEL, info.allyAmount, info.childAmount));
    }
}

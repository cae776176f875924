/*
 * Drives the player animal. FixedUpdate turns and moves it from the joystick value in gm.JoyPos.
 * Update refreshes the stat bars and handles death and respawn; while the game state is GAME it
 * also drains food and water, levels the player from XP, fires animator triggers and checks
 * mission goals. UI buttons call the action methods (attack, eat, jump, run, heal and the two
 * spells), which spend energy and water, start countdowns such as attackf and eatf, and write
 * animstate. The actions act on whatever the PlayerTriggerCollider fields hold: PTC in front of
 * the player, PTCBack behind it. Awake has to run first, because it caches gm, the GameManager on
 * the same object, and loads the saved player data.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it is still null for anything that reads it during Awake.
    /// </summary>
    public static PlayerController Instance;
    /// <summary>
    /// Makes Update start the death sequence only once per death; the death coroutine clears it
    /// after respawn.
    /// </summary>
    bool oneDeath = false;
    public GameObject player;
    /// <summary>
    /// speedFocus multiplies movement speed; PlayerRun sets it to 2 and Update puts it back to 1
    /// once speedTimer runs out.
    /// </summary>
    public float runSpeed, speedFocus;
    public float turnSpeed;
    public float attackSpeed;
    public Transform trForward;
    public Transform trCenter;
    public int Damage;
    public bool isJump;
    public float jumptimer;
    public bool inair;
    public Transform trJump;
    public float jumpSpeed;
    public float speedTimer;
    /// <summary>
    /// base_runSpeed is the reference speed MovePlayer uses to set the footstep pitch.
    /// </summary>
    [Header("Motion")]
    public float base_runSpeed = 6;

    [Header("Stats")]
    public int healthMax;
    public int healthCurrent, energyMax, energyCurrent, foodMax, foodCurrent, waterMax, waterCurrent;

    [Header("UI")]
    public Image barHealth;
    public Image barEnergy;
    public Image barFood;
    public Image barWater;
    public Animator inHp;
    public Animator ibEn;
    public Animator inFd;
    public Animator inWt;
    public GameObject FadeDeath;
    public Text counterLEVEL;
    public GameObject btnFood;
    public Button btnHeal;
    public Button btnSwipe;
    public Button btnBeckAttack;

    [Header("General")]
    public GameObject[] animals;
    public Transform stPos, level13StartPos;
    /// <summary>
    /// PTC watches the area in front of the player and PTCBack the area behind; each holds the last
    /// eligible object it overlaps.
    /// </summary>
    public PlayerTriggerCollider PTC;
    public PlayerTriggerCollider PTCBack;
    public AudioSource move;
    [SerializeField]
    [Header("Sound")]
    private string strAttackSound;
    [SerializeField]
    private string strEatSound;
    [SerializeField]
    private string strDeathSound;

    [Header("Quest")]
    public int currentWofs;
    private int currentQuestItem;
    /// <summary>
    /// Kill counters are filled by IncrementKilledBots; rabbits, pigs, cows, wolves, bears and
    /// foxes feed the win checks in UpdateMissionCheck, and PlayerFood fills currentQuestItem.
    /// </summary>
    public int currentEat, currentLevel, currentHair, currentBear, currentColor, currentHorse, currentChild, currentFox, currentDeer;
    private int currentPig, currentRabbit, currentCow;
    public TaskAuxScript task_aux;
    public MissionBox missions;
    public Text TEXTMISS, TEXTMISS2, TEXTINFO;
    public GameObject poopTile;
    public GameObject playerBottom;

    [Header("Anim")]
    public Animator animator;
    /// <summary>
    /// Selects the trigger that AnimUpdate fires: 0 idle, 1 gallop or run, 2, 7 and 9 run, 3 eat, 4
    /// and 6 attack, 5 walk back, 12 death; 8 has no case, so no trigger fires for it.
    /// </summary>
    public int animstate;

    public void SoundPlay(string s)
    {
        Sounder.Instance.Play(s);
    }

    /// <summary>
    /// These four accessors read and write the XP and level kept in gm.playerInfo, so they need gm
    /// to be set in Awake first.
    /// </summary>
    public int GetXP()
    {
        return gm.playerInfo.XP;
    }

    public void SetXP(int x)
    {
        gm.playerInfo.XP = x;
    }

    public int GetPLEVEL()
    {
        return gm.playerInfo.PLEVEL;
    }

    public void SetPLEVEL(int x)
    {
        gm.playerInfo.PLEVEL = x;
    }

    #region
    /// <summary>
    /// Spends 10 energy and 5 water to double movement speed for 5 seconds; if either stat is too
    /// low, it only sets animstate. Example: energy 12 and water 5 become 2 and 0, with speedFocus
    /// 2.
    /// </summary>
    public void PlayerRun()
    {
        animstate = 8;
        if (energyCurrent >= 10 && waterCurrent >= 5)
        {
            energyCurrent -= 10;
            waterCurrent -= 5;


            speedFocus = 2f;
            speedTimer = 5f;
        }
    }
    #endregion
    #region
    /// <summary>
    /// Heals half of healthMax using integer division, so a max of 75 heals 37, at a cost of 80
    /// energy and 30 water; health is capped at healthMax right away.
    /// </summary>
    public void SpellHeal()
    {
        if (energyCurrent >= 80 && waterCurrent >= 30)
        {
            healthCurrent += (healthMax / 2);
            energyCurrent -= 80;
            waterCurrent -= 30;
            if (energyCurrent < 0)
                energyCurrent = 0;

            if (healthCurrent > healthMax)
            {
                healthCurrent = healthMax;
            }
        }
    }
    #endregion
    #region
    /// <summary>
    /// Back attack, allowed only when no eat or attack countdown is running: deals double Damage to
    /// a Bot held by PTCBack and pushes the player backwards at attackSpeed. It sets attackfBack,
    /// not attackf, so it does not start the countdown that holds movement.
    /// </summary>
    public void SpellBeckAttack()
    {
        if (eatf == 0 && attackf == 0 && energyCurrent >= 25 && waterCurrent >= 15)
        {
            energyCurrent -= 25;
            waterCurrent -= 15;
            if (energyCurrent < 0)
                energyCurrent = 0;

            attackfBack = attacktimer;

            // attackfBack was just set to attacktimer, which Awake sets to 0.8, so whether it hits
            // depends on PTCBack holding a Bot.
            if (attackfBack > 0.2 && PTCBack.coltag == "Bot" && PTCBack.colobj != null)
            {
                PTCBack.colobj.GetComponent<Bot>().Health -= (Damage * 2);
                PTCBack.colobj.GetComponent<Bot>().GetHit();
            }

            animstate = 6;
            player.GetComponent<Rigidbody>().velocity = player.transform.forward * -attackSpeed;
        }
    }
    #endregion

    #region
    /// <summary>
    /// Front swipe for 40 water and 45 energy: deals double Damage to a Bot held by PTC and lunges
    /// forward. Like PlayerAttack, it starts the attackf countdown, which holds movement and other
    /// attacks for 0.8 seconds.
    /// </summary>
    public void SpellSwipe()
    {
        if (energyCurrent >= 45 && waterCurrent >= 40 && eatf == 0 && attackf == 0)
        {
            waterCurrent -= 40;
            energyCurrent -= 45;
            if (energyCurrent < 0)
                energyCurrent = 0;

            attackf = attacktimer;
            if (attackf > 0.2 && PTC.coltag == "Bot" && PTC.colobj != null)
            {
                PTC.colobj.GetComponent<Bot>().Health -= (Damage * 2);
            }
            animstate = 4;
            player.GetComponent<Rigidbody>().velocity = player.transform.forward * attackSpeed;
        }
    }
    #endregion
    #region
    /// <summary>
    /// Runs after Awake, so gm is ready. Sets the mission for the current level and, in game mode
    /// 0, writes the long and short mission texts. Levels outside 1 to 15 keep the text the UI
    /// already had; other modes show SURVIVE and hide the progress text.
    /// </summary>
    void Start()
    {
        Instance = this;

        task_aux.SetMission(gm.playerInfo.LevelCurrent);

        // The GMHZ_Show timer is switched on only for level 0.
        GMHZ_Show.Instance.show_on_timer = gm.playerInfo.LevelCurrent == 0;

        if (gm.playerInfo.GameMode == 0)
        {

            switch (gm.playerInfo.LevelCurrent)
            {
                case 1:
                    TEXTMISS.text = "Find and eat a rabbit.\nTime for snack! Eat one tasty rabbit. But firstly - find it.";
                    TEXTMISS2.text = "Find and eat a rabbit";
                    break;
                case 2:
                    TEXTMISS.text = "Eat all rabbits in the cage.\nLucky you are! One farmer forgot to close the rabbit cage, eat all of them.";
                    TEXTMISS2.text = "Eat all rabbits in the cage";
                    break;
                case 3:
                    TEXTMISS.text = "Find a horse.\nWhat is it? One stupid horse got lost in the forest. Find it!";
                    TEXTMISS2.text = "Find a horse";
                    break;
                case 4:
                    TEXTMISS.text = "Catch and eat 3 blocky pigs";
                    TEXTMISS2.text = "Bacon lunch! Catch and eat 3 blocky pigs";
                    break;
                case 5:
                    TEXTMISS.text = "Save a fox.\nHurry! The boar is threatening another fox. Why not to help?";
                    TEXTMISS2.text = "Save a fox";
                    break;
                case 6:
                    TEXTMISS.text = "Kill annoying tourist";
                    TEXTMISS2.text = "Kill tourist";
                    break;
                case 7:
                    TEXTMISS.text = "Find a ball.\nFoxes are very playful animals, do you know it? Find a ball.";
                    TEXTMISS2.text = "Find a ball";
                    break;
                case 8:
                    TEXTMISS.text = "Eat a cow.\nCows are big and tasty. They have just two minuses: horns...";
                    TEXTMISS2.text = "Eat a cow";
                    break;
                case 9:
                    TEXTMISS.text = "Defend your house.\nGod! An angry bear is going to destroy your hole. Defend it!";
                    TEXTMISS2.text = "Defend your house";
                    break;
                case 10:
                    TEXTMISS.text = "Find an egg somewhere in the village. And eat it.";
                    TEXTMISS2.text = "Find and eat an egg";
                    break;
                case 11:
                    TEXTMISS.text = "Help another fox.\nFind a fox in the forest and save it from the trap.";
                    TEXTMISS2.text = "Help another fox";
                    break;
                case 12:
                    TEXTMISS.text = "Kill a Giant Wolf.\nWolves can’t forget you. This time they summoned a Giant Wolf. But it is not a problem for you. We hope...";
                    TEXTMISS2.text = "Kill a Giant Wolf";
                    break;
                case 13:
                    TEXTMISS.text = "Deliver the food.\nBring a rabbit to another fox family. Be afraid of… Whatever. Check it yourself.";
                    TEXTMISS2.text = "Bring the rabbit";
                    break;
                case 14:
                    TEXTMISS.text = "Find a treasure.\nYou have just found a treasure map. Interesting, very interesting...";
                    TEXTMISS2.text = "Find a treasure";
                    break;
                case 15:
                    TEXTMISS.text = "Kill a Giant Bear.\nWolves and bears are ready for the revenge. Prepare for the battle.";
                    TEXTMISS2.text = "Kill a Giant Bear";
                    break;
                default:
                    break;
            }
        }
        else
        {
            TEXTMISS2.text = TEXTMISS.text = "SURVIVE";
            TEXTINFO.enabled = false;
        }
    }
    #endregion
    #region
    /// <summary>
    /// Runs each frame in the GAME state and shows or hides the eat button, with a fitting label,
    /// based on what PTC currently holds. Bot, food and water objects count only when their name
    /// contains FOOD.
    /// </summary>
    public void AnimalEvents()
    {
        if ((PTC.coltag == "Bot" || PTC.coltag == "food" || PTC.coltag == "water") && PTC.colobj != null && PTC.colobj.name.Contains("FOOD"))
        {
            btnFood.SetActive(true);

            if (PTC.coltag == "water")
            {
                btnFood.GetComponentInChildren<Text>().text = "Drink";
            }
            else
            {
                btnFood.GetComponentInChildren<Text>().text = "Eat";
            }
        }
        else
        if (PTC.coltag == "collectQuest")
        {
            btnFood.SetActive(true);
            btnFood.GetComponentInChildren<Text>().text = "Collect";
        }
        else
        if (PTC.coltag == "interactionQuest")
        {
            // On level 11 the button stays hidden until four wolves have been killed; on any other
            // level it is shown.
            btnFood.SetActive(GameManager.Instance.playerInfo.LevelCurrent != 11 || currentWofs >= 4);

            // On levels other than 10 and 11 the label keeps the text it was last given.
            if (GameManager.Instance.playerInfo.LevelCurrent == 10)
            {
                btnFood.GetComponentInChildren<Text>().text = "Eat";
            }
            else
                if (GameManager.Instance.playerInfo.LevelCurrent == 11 && currentWofs >= 4)
            {
                btnFood.GetComponentInChildren<Text>().text = "Save";
            }
        }
        else
        {
            btnFood.SetActive(false);
        }
    }
    #endregion
    #region
    /// <summary>
    /// Called from UpdateMovement whenever the stick has any x input. With no forward input and no
    /// eat or attack countdown, a small x (under 0.6) sets idle and a larger x sets walk-back. The
    /// rotation itself is applied on every call, even during attacks: with x at 1 and turnSpeed 3,
    /// the player turns 6 degrees per physics step.
    /// </summary>
    public void RotatePlayer()
    {
        if (eatf == 0 && attackf == 0 && Mathf.Abs(gm.JoyPos.y) < 0.1f)
        {
            if (Mathf.Abs(gm.JoyPos.x) < 0.6f)
            {
                animstate = 0;
            }
            else
            {
                animstate = 5;
            }

        }
        player.transform.Rotate(new Vector3(0, gm.JoyPos.x * turnSpeed * 2f, 0));

    }
    #endregion
    #region
    /// <summary>
    /// Builds the displacement for one physics step from JoyPos.y. Above 0.8 it runs at 1.5 times
    /// runSpeed; between 0 and 0.8 it moves at runSpeed/1.5; below 0 it backs up at a third of
    /// runSpeed. Each is scaled by the stick value and speedFocus. Example: runSpeed 6, step 0.02,
    /// stick 1 and speedFocus 1 give 0.18 units per step. A stick value of exactly 0.8 matches no
    /// branch and leaves vel at zero.
    /// </summary>
    public void MovePlayer()
    {
        if (eatf == 0 && attackf == 0)
        {
            vel = Vector3.zero;


            player.GetComponent<Rigidbody>().useGravity = true;
            if (gm.JoyPos.y > 0.8f)
            {
                animstate = 1;
                vel += transform.forward * runSpeed * 3f /2f * Time.fixedDeltaTime * gm.JoyPos.y * speedFocus;
            }
            else if (gm.JoyPos.y < 0.8f && gm.JoyPos.y > 0)
            {
                animstate = 2;
                vel += transform.forward * runSpeed * Time.fixedDeltaTime * gm.JoyPos.y * speedFocus / 1.5f;
            }
            else if (gm.JoyPos.y < 0f)
            {
                animstate = 5;
                vel += transform.forward * runSpeed * Time.fixedDeltaTime * gm.JoyPos.y / 3f * speedFocus;
            }

            player.transform.Translate(vel);

            // Footstep pitch follows speed: 6 * 1 / 6 * 2 gives 2; with speedFocus 2 it would be
            // 4, which is clamped to 3.
            move.pitch = Mathf.Clamp(runSpeed * speedFocus / base_runSpeed * 2, 0.5f, 3);
        }
    }
    #endregion
    #region
    /// <summary>
    /// Basic attack for 5 energy and no water, allowed only when no eat or attack countdown is
    /// running: hits a Bot held by PTC for Damage and lunges forward. The attack sound plays here
    /// only when the target's tag is Bot.
    /// </summary>
    public void PlayerAttack()
    {
        if (eatf == 0 && attackf == 0)
        {
            energyCurrent -= 5;
            if (energyCurrent < 0)
                energyCurrent = 0;

            attackf = attacktimer;
            if (attackf > 0.2 && PTC.coltag == "Bot")
            {
                if (PTC.colobj != null)
                {
                    PTC.colobj.GetComponent<Bot>().Health -= Damage;
                    PTC.colobj.GetComponent<Bot>().GetHit();
                }

                SoundPlay(strAttackSound);
            }

            animstate = 4;
            player.GetComponent<Rigidbody>().velocity = player.transform.forward * attackSpeed;
        }
    }
    #endregion
    #region
    /// <summary>
    /// Acts on whatever PTC holds: eats food or Bots, drinks from a river or barrel, or collects
    /// and interacts with quest objects. It always sets the eat animation and starts the eatf
    /// countdown. Gains are not capped here; Update clamps health, energy, food and water to their
    /// maxima.
    /// </summary>
    public void PlayerFood()
    {
        animstate = 3;
        eatf = eattimer;

        if (PTC.coltag == "Bot" || PTC.coltag == "food")
        {

            // Adds to currentEat only inside the mission zone and only when the name contains this
            // level's special name from task_aux.
            if (task_aux.correct_zone && PTC.colobj.name.Contains(task_aux.special_names[gm.playerInfo.LevelCurrent]))
            {
                currentEat++;
            }

            foodCurrent += 10;

            healthCurrent += 8;
            energyCurrent += 3;
            // Objects named WheatField are not destroyed and give no XP, so they can be eaten
            // again.
            if (!PTC.colobj.name.Contains("WheatField"))
            {
                gm.playerInfo.XP += 20;
                Destroy(PTC.colobj);
            }

            SoundPlay(strEatSound);
        }
        else if (PTC.coltag == "water")
        {
            // Drinking needs waterCurrent below 100.
            if (waterCurrent < 100)
            {
                // A river stays usable and PTC keeps it. A barrel is used once per press, then
                // eatf and the PTC fields are cleared, so the button hides until OnTriggerStay
                // fills them again.
                if (PTC.colobj.name.Contains("RIVER"))
                {
                    waterCurrent = Mathf.Clamp(waterCurrent + 20, 0, waterMax);

                    healthCurrent += 3;
                    energyCurrent += 5;
                    SoundPlay("drink");
                }
                else
                {
                    PTC.colobj.GetComponent<water_barrel>().Use();
                    waterCurrent = Mathf.Clamp(waterCurrent + 20, 0, waterMax);

                    healthCurrent += 3;
                    energyCurrent += 5;
                    SoundPlay("drink");
                    eatf = 0;
                    PTC.colobj = null;
                    PTC.coltag = null;
                }
            }
            else
            {
                // With full water nothing is drunk; clearing PTC hides the button until the next
                // OnTriggerStay.
                eatf = 0;
                PTC.colobj = null;
                PTC.coltag = null;
            }
        }
        else if (PTC.coltag == "collectQuest")
        {
            // Quest items outside the zone, or with another name, are left untouched.
            if (task_aux.correct_zone && PTC.colobj.name.Contains(task_aux.special_names[gm.playerInfo.LevelCurrent]))
            {
                currentQuestItem++;
                gm.playerInfo.XP += 20;
                SoundPlay(strEatSound);
                Destroy(PTC.colobj);
                PTC.colobj = null;
                PTC.coltag = null;
            }
        }
        else if (PTC.coltag == "interactionQuest")
        {
            // Levels 10 and 11 count the interaction without the zone and name check; level 11
            // only once four wolves are dead.
            if (GameManager.Instance.playerInfo.LevelCurrent == 10)
            {
                gm.playerInfo.XP += 20;
                SoundPlay(strEatSound);
                currentQuestItem++;
            }
            else
            if (GameManager.Instance.playerInfo.LevelCurrent == 11)
            {
                // With fewer than four wolves killed, level 11 returns here without counting the
                // item or playing a sound.
                if (currentWofs < 4)
                    return;
                gm.playerInfo.XP += 20;

                currentQuestItem++;
            }
            else
            if (task_aux.correct_zone && PTC.colobj.name.Contains(task_aux.special_names[gm.playerInfo.LevelCurrent]))
            {
                currentQuestItem++;
                gm.playerInfo.XP += 20;
                SoundPlay(strEatSound);
                PTC.colobj = null;
                PTC.coltag = null;
            }
        }
    }
    #endregion
    #region
    /// <summary>
    /// Works only when no jump is in progress. It launches the player toward trJump with velocity
    /// equal to the offset times jumpSpeed, so trJump 2 units away with jumpSpeed 5 gives a speed
    /// of 10. jumpf lasts 1.5 seconds, and AnimUpdate counts it down.
    /// </summary>
    public void PlayerJump()
    {
        if (jumpf <= 0)
        {
            isJump = true;
            jumpf = 1.5f;

            Sounder.Instance.Play("horse_jump", 0.6f);

            player.GetComponent<Rigidbody>().velocity = (trJump.position - player.transform.position) * jumpSpeed;

            animator.SetTrigger("Run");
            animstate = 7;
        }
    }
    #endregion

    #region
    /// <summary>
    /// Runs each frame in the GAME state: switches the footstep source on or off, counts down the
    /// jump, eat and attack timers, then fires the animator trigger for animstate.
    /// </summary>
    public void AnimUpdate()
    {

        // Footsteps play only when not jumping, in a walk or run state, and with forward stick
        // input.
        move.enabled = !isJump && (animstate == 9 || animstate == 1 || animstate == 2 || animstate == 5) && gm.JoyPos.y > 0;

        if (isJump)
        {
            jumpf -= Time.deltaTime;
            if (jumpf < 0)
            {
                jumpf = 0;
                isJump = false;
            }
            // While jumping, this early return freezes the eat and attack countdowns and skips the
            // animator triggers.
            return;
        }

        if (!inair)
        {
            // eatf falls 16 times faster than real time, so an eattimer of 1 ends after about 0.06
            // seconds. attackf runs in real time from 0.8 and holds animstate at 4 until it ends.
            // Both countdowns stop while inair is true.
            eatf -= Time.deltaTime * 16;
            if (eatf < 0)
            { eatf = 0; }

            attackf -= Time.deltaTime;
            if (attackf < 0)
            { attackf = 0; }
            else
            { animstate = 4; }
        }

        if (healthCurrent > 0)
        {
            switch (animstate)
            {
                case 0:
                    animator.SetTrigger("Idle");
                    break;
                case 1:
                    if (speedTimer > 0)
                        animator.SetTrigger("Galloping");
                    else
                        animator.SetTrigger("Run");
                    break;
                case 2:
                    animator.SetTrigger("Run");
                    break;
                case 3:
                    animator.SetTrigger("Eat");
                    break;
                case 4:
                    if (!Sounder.Instance.IsPlaying(strAttackSound) && attackf > 0)
                        Sounder.Instance.Play(strAttackSound);
                    animator.SetTrigger("Attack");
                    break;
                case 5:
                    animator.SetTrigger("WalkBack");
                    break;
                case 6:
                    animator.SetTrigger("Attack");
                    Sounder.Instance.Play(strAttackSound);
                    break;
                case 7:
                    animator.SetTrigger("Run");
                    break;
                case 9:
                    animator.SetTrigger("Run");
                    break;
                default:
                    break;
            }
        }
        else if (animstate == 12)
        {
            // At zero health, only the death state fires a trigger.
            animator.SetTrigger("Death");
        }
    }
    #endregion
    #region
    /// <summary>
    /// Per-frame bookkeeping in the GAME state: pulses trForward, levels the player up from XP,
    /// drains food and water every 4 seconds and shows the level number.
    /// </summary>
    void UpdateStats()
    {
        // Because the cached scale is restored every frame, the flattened z of 0.01 lasts one
        // frame in each second.
        trForward.localScale = trforlocalscale;
        trForwardTimer += Time.deltaTime;
        if (trForwardTimer > 1)
        {
            trForwardTimer = 0;
            trForward.localScale = new Vector3(trforlocalscale.x, trforlocalscale.y, 0.01f);
        }
        // The threshold grows by 200 per level: at PLEVEL 1, XP must pass 400; at PLEVEL 3, it
        // must pass 800. XP resets to 0, so surplus XP is lost and at most one level is gained per
        // frame.
        if (gm.playerInfo.XP > (200 + gm.playerInfo.PLEVEL * 200))
        {
            SoundPlay("event");
            gm.playerInfo.PLEVEL++;
            // Reaching level 5, 15, 25, 30, 35 or 50 adds an ally; reaching 10 or 20 adds a child.
            if (gm.playerInfo.PLEVEL == 5)
                gm.playerInfo.allyAmount += 1;

            if (gm.playerInfo.PLEVEL == 15)
                gm.playerInfo.allyAmount += 1;

            if (gm.playerInfo.PLEVEL == 25)
                gm.playerInfo.allyAmount += 1;

            if (gm.playerInfo.PLEVEL == 30)
                gm.playerInfo.allyAmount += 1;

            if (gm.playerInfo.PLEVEL == 35)
                gm.playerInfo.allyAmount += 1;
            if (gm.playerInfo.PLEVEL == 50)
                gm.playerInfo.allyAmount += 1;
            if (gm.playerInfo.PLEVEL == 10)
                gm.playerInfo.childAmount += 1;
            if (gm.playerInfo.PLEVEL == 20)
                gm.playerInfo.childAmount += 1;

            currentLevel++;
            gm.playerInfo.XP = 0;

            if (gm.playerInfo.LevelCurrent == 0)
            {
                GMHZ_Show.Instance.ShowNow();
            }

        }

        // Every 4 seconds food drops by 2 and water by 1. Each one that reaches zero costs 1
        // health, flashes FadeRed and is held at 0. Example: food 3 drops to 1, and on the next
        // cycle to -1, which costs health and sets food to 0.
        statsTimer += Time.deltaTime;
        if (statsTimer > 4)
        {
            statsTimer = 0;
            foodCurrent -= 2;
            if (foodCurrent <= 0)
            {
                healthCurrent--;
                GameObject.Find("FadeRed").GetComponent<FadeRed>().StartFade();
                foodCurrent = 0;
            }
            // The food icon shows LOW when food is 0 or 1.
            inFd.SetBool("LOW", foodCurrent < 2);


            waterCurrent--;
            if (waterCurrent <= 0)
            {
                healthCurrent--;
                GameObject.Find("FadeRed").GetComponent<FadeRed>().StartFade();
                waterCurrent = 0;
            }
            inWt.SetBool("LOW", waterCurrent < 2);
        }

        counterLEVEL.text = gm.playerInfo.PLEVEL.ToString();
    }
    #endregion
    /// <summary>
    /// Runs each physics step: derives runSpeed from energy, turns and moves the player, sets idle
    /// when the stick is centred, and regains or drains energy.
    /// </summary>
    private void UpdateMovement()
    {
        // The energy percentage uses integer division before the float divide. Energy 73 of 100
        // gives 73 / 20 = 3.65 added to maxspeed; full energy adds 5.
        runSpeed = (energyCurrent * 100 / energyMax) / 20f + maxspeed;
        if (gm.JoyPos.x != 0)
        {
            RotatePlayer();
        }

        MovePlayer();


        if (gm.JoyPos.y == 0 && gm.JoyPos.x == 0 && eatf == 0)
        {
            animstate = 0;
        }

        // energyTimer grows whatever the input. Resting adds 2 energy every 0.15 s, and pushing
        // forward past 0.5 costs 1 energy per second. Other inputs change nothing, so the next
        // step that qualifies acts at once.
        energyTimer += Time.deltaTime;

        if (gm.JoyPos.y == 0 && gm.JoyPos.x == 0)
        {
            if (energyTimer > 0.15f)
            {
                energyTimer = 0;
                energyCurrent += 2;
                if (energyCurrent >= energyMax)
                {
                    energyCurrent = energyMax;
                }
            }
        }
        else if (gm.JoyPos.y > 0.5f)
        {
            if (energyTimer > 1f)
            {
                energyTimer = 0;
                energyCurrent -= 1;
                if (energyCurrent <= 0)
                {
                    energyCurrent = 0;
                }
            }
        }
    }

    private void UpdateDebug()
    {
    }

    #region
    /// <summary>
    /// Runs before the other methods here. It places the player at stPos and caches the forward
    /// trigger's scale, the Bot objects, gm and the rigidbody. It then sets the timers, loads saved
    /// data, fills each stat to its maximum and raises PLEVEL to at least 1.
    /// </summary>
    void Awake()
    {
        player.transform.position = stPos.position;
        player.transform.rotation = stPos.rotation;
        jumptimer = 0.8f;
        // maxspeed keeps the inspector value of runSpeed as the base that UpdateMovement adds the
        // energy bonus to.
        maxspeed = runSpeed;
        trforlocalscale = trForward.localScale;
        // Only Bots present at load are cached; Radar indexes its blips by this array.
        animals = GameObject.FindGameObjectsWithTag("Bot");
        player.GetComponent<Rigidbody>().useGravity = true;
        gm = this.GetComponent<GameManager>();
        rbpl = player.GetComponent<Rigidbody>();
        animstate = 0;
        eattimer = 1;
        attacktimer = 0.8f;
        gm.LoadPlayerData();
        healthCurrent = healthMax;
        energyCurrent = energyMax;
        foodCurrent = foodMax;
        waterCurrent = waterMax;
        if (gm.playerInfo.PLEVEL <= 1)
            gm.playerInfo.PLEVEL = 1;


        if (healthCurrent <= 0)
        {
            healthCurrent = healthMax;
            energyCurrent = gm.playerInfo.PENERGY;
            foodCurrent = foodMax;

            if (gm.playerInfo.PLEVEL <= 1)
                gm.playerInfo.PLEVEL = 1;
        }
    }
    #endregion

    /// <summary>
    /// Death sequence, started once from Update. After 1.2 s it starts the fade; then it respawns
    /// the player at stPos with full stats. After 3.5 s more it hides the fade and clears oneDeath,
    /// so a later death can start it again.
    /// </summary>
    IEnumerator death()
    {
        yield return new WaitForSeconds(1.2f);
        SoundPlay("event");

        FadeDeath.GetComponent<FadeRed>().StartFade();

        yield return new WaitForSeconds(0.1f);

        player.transform.position = stPos.position;
        player.transform.rotation = stPos.rotation;

        healthCurrent = healthMax;
        energyCurrent = energyMax;
        foodCurrent = foodMax;
        waterCurrent = waterMax;
        yield return new WaitForSeconds(3.5f);
        FadeDeath.GetComponent<Image>().enabled = false;
        oneDeath = false;
    }

    #region
    /// <summary>
    /// Hides the object named GameMenu and passes the win to GameManager.
    /// </summary>
    public void WINWIN()
    {
        SoundPlay("event");
        GameObject.Find("GameMenu").SetActive(false);
        gm.Win();
    }
    #endregion

    #region
    /// <summary>
    /// Acts only in game mode 0. A dead player gets 25 health, food and energy, loses its Animator,
    /// and gm.Lose is called. The level goals are then checked in order, and the progress text is
    /// written for levels 1, 2 and 4. Levels with no listed goal are not won here.
    /// </summary>
    void UpdateMissionCheck()
    {
        if (gm.playerInfo.GameMode == 0)
        {
            if (healthCurrent <= 0)
            {
                healthCurrent = 25;
                foodCurrent = 25;
                energyCurrent = 25;
                Destroy(animator);
                gm.Lose();
            }
        }

        if (gm.playerInfo.GameMode == 0)
        {
            if (gm.playerInfo.LevelCurrent == 1 && currentRabbit >= 1)
            {
                WINWIN();
            }
            else
            if (gm.playerInfo.LevelCurrent == 2 && currentRabbit >= 2)
            {
                WINWIN();
            }
            else
               if (gm.playerInfo.LevelCurrent == 4 && currentPig >= 3)
            {
                WINWIN();
            }
            else
            if (gm.playerInfo.LevelCurrent == 8 && currentCow >= 1)
            {
                WINWIN();
            }
            else
            if (gm.playerInfo.LevelCurrent == 9 && currentQuestItem >= 4)
            {
                WINWIN();
            }
            else
            if (gm.playerInfo.LevelCurrent == 10 && currentQuestItem >= 1)
            {
                WINWIN();
            }
            else
            if (gm.playerInfo.LevelCurrent == 11 && currentQuestItem >= 1)
            {
                WINWIN();
            }
            else
                if (gm.playerInfo.LevelCurrent == 15 && currentWofs >= 5 && currentBear >= 10 && currentFox >= 5)
            {
                // Level 15 needs 5 wolves, 10 bears and 5 foxes killed.
                WINWIN();
            }


            TEXTINFO.text = string.Empty;
            if (gm.playerInfo.LevelCurrent == 1)
            {
                TEXTINFO.text = ("Completed " + currentRabbit.ToString() + "/1");
            }
            else if (gm.playerInfo.LevelCurrent == 2)
            {
                TEXTINFO.text = ("Completed " + currentRabbit.ToString() + "/2");
            }
            else
            if (gm.playerInfo.LevelCurrent == 4)
            {
                TEXTINFO.text = ("Completed " + currentPig.ToString() + "/3");
            }

        }
        else
        {
            TEXTINFO.text = null;
        }

    }

    #endregion
    /// <summary>
    /// statsTimer paces the 4-second food and water drain; trForwardTimer paces the once-a-second
    /// trForward pulse.
    /// </summary>
    private float statsTimer, trForwardTimer, oot;
    int hpCheck;

    /// <summary>
    /// Each frame runs, in order: the health warning, the death start, the speed boost timer, the
    /// bars and the stat clamps. The GAME-state methods run only while gm.gameState is GAME;
    /// movement runs in FixedUpdate.
    /// </summary>
    private void Update()
    {

        // At or below 25% health (integer percent), LOW is true only on frames where health has
        // fallen below hpCheck, which then follows it down. Example: max 100, health drops from 22
        // to 20; LOW is set for that frame and cleared on the next if there is no more damage.
        if (healthCurrent * 100 / healthMax <= 25)
        {
            inHp.SetBool("LOW", hpCheck > healthCurrent);

            if (hpCheck > healthCurrent)
                hpCheck = healthCurrent;
        }
        else
        {
            hpCheck = healthCurrent;
        }

        // Starts once per death. In game mode 0, UpdateMissionCheck also sets health to 25 and
        // calls Lose in the same frame.
        if (healthCurrent <= 0 && !oneDeath)
        {
            oneDeath = true;
            SoundPlay(strDeathSound);
            FadeDeath.GetComponent<Image>().enabled = true;
            animstate = 12;
            StartCoroutine(death());
        }

        if (speedTimer > 0)
        {
            speedTimer -= Time.deltaTime;
        }
        else
        {
            speedFocus = 1;
            speedTimer = 0;
        }
        // The bars read the stats before the clamps below, which bring gains from PlayerFood and
        // SpellHeal back to their maxima.
        barHealth.fillAmount = healthCurrent / (float)healthMax;

        barEnergy.fillAmount = energyCurrent / (float)energyMax;
        barFood.fillAmount = foodCurrent / (float)foodMax;
        barWater.fillAmount = waterCurrent / (float)waterMax;

        if (healthCurrent > healthMax)
            healthCurrent = healthMax;

        if (energyCurrent > energyMax)
            energyCurrent = energyMax;

        if (foodCurrent > foodMax)
            foodCurrent = foodMax;

        if (waterCurrent > waterMax)
            waterCurrent = waterMax;

        if (gm.gameState == GameManager.GameState.GAME)
        {
            UpdateStats();
            AnimUpdate();
            AnimalEvents();
            UpdateMissionCheck();
            UpdateDebug();

        }
    }
    Vector3 vel;
    private float jumpf;
    Vector3 trforlocalscale;
    /// <summary>
    /// Movement runs at the physics rate, so the Time.fixedDeltaTime that MovePlayer uses matches
    /// the step.
    /// </summary>
    public void FixedUpdate()
    {
        if (gm.gameState == GameManager.GameState.GAME)
            UpdateMovement();
    }
    GameManager gm;
    float maxspeed;
    /// <summary>
    /// eatf and attackf are countdowns; while either is above zero, movement and new attacks wait.
    /// </summary>
    float eattimer, eatf;
    float attacktimer, attackf, attackfBack;
    Rigidbody rbpl;
    float energyTimer;
    bool swimbool;


    /// <summary>
    /// Editor context-menu helper: moves the player 3 units to the right of the first allyScript
    /// found and sets level 35 with 10 allies and 10 children.
    /// </summary>
    [ContextMenu("TestBreed")]
    public void TestBreed()
    {
        var ally = FindObjectOfType<allyScript>();
        player.transform.position = ally.transform.position + Vector3.right * 3f;
        gm.playerInfo.PLEVEL = 35;
        gm.playerInfo.allyAmount = 10;
        gm.playerInfo.childAmount = 10;
    }

    /// <summary>
    /// Called with the type of a killed NPC. The rabbit, pig, cow, wolf, bear and fox counts drive
    /// UpdateMissionCheck, and wolves also gate level 11's interaction; other types are ignored.
    /// </summary>
    public void IncrementKilledBots(NPCType npc)
    {
        switch (npc)
        {
            case NPCType.Deer:
                currentDeer++;
                break;
            case NPCType.Fox:
                currentFox++;
                break;
            case NPCType.Bear:
                currentBear++;
                break;
            case NPCType.Horse:
                currentHorse++;
                break;
            case NPCType.Wolf:
                currentWofs++;
                break;
            case NPCType.Rabbit:
                currentRabbit++;
                break;
            case NPCType.Pig:
                currentPig++;
                break;
            case NPCType.Cow:
                currentCow++;
                break;
            default:
                break;
        }
    }


}

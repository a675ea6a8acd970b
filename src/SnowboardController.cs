/*
 * Drives a physics-based snowboarder. Each frame it reads steering and acceleration from keyboard,
 * on-screen or tilt axes, and FixedUpdate turns them into forces and torques on the rigidbody.
 * Start reads the current level's entry in gsf_gm.Levels (index CurrentLevel - 1) to pick score,
 * race or time-trial mode. Two coroutines then show a mode banner and a 3-2-1 countdown that holds
 * the board in place until GO. Collision callbacks track ground contact, which decides whether
 * trick buttons work, whether tricks score and when trick points become coins. Tagged colliders
 * start glider flight, coin sprees, a wobble penalty, and the win or loss calls on GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SWS;
using DG.Tweening;
using UnityEngine.Advertisements;

[RequireComponent(typeof(Rigidbody))]
public class SnowboardController : MonoBehaviour
{
    /// <summary>
    /// rank is what CheckDistance computes from distances to the finish point (1 to 3). In race
    /// levels Update calls CheckDistance after ObjectiveUpdates, so the "Rank: x/y" text it writes
    /// is what stays on Score each frame.
    /// </summary>
    public int rank, currentrank;
    public int totalscore, totalracers;
    /// <summary>
    /// In levels 3, 7, 9, 12 and 15, Start, CountdownTimer and CheckDistance all index elements 0
    /// and 1, so the array needs at least two entries there.
    /// </summary>
    public GameObject[] competitors;
    public bool temp;

    [Header("UI Elements")]
    public Text txt_Style;
    /// <summary>
    /// Multiplies trick_points in the trick score shown on txt_Style; it does not change the points
    /// that are stored.
    /// </summary>
    public int textspeed;
    public GameObject go_style;
    public Text Coins;
    public Font[] fonts;
    public Text Score, Countdown;
    public GameObject LevelModeText;

    [Header("UI Popups")]
    public GameObject pity;
    public GameObject perfect;

    /// <summary>
    /// Set by a Glider trigger and cleared only by WaitForGliderPowerup. While true and airborne,
    /// FixedUpdate uses the glider forces.
    /// </summary>
    private bool isGliding;
    /// <summary>
    /// Counts glider timers still running, so overlapping pickups extend gliding until the last
    /// timer ends.
    /// </summary>
    private int gliderPickups;
    private bool isPowerUp;

    public enum Controls
    {
        Mobile,
        Keyboard,
        Tilt
    }

    [Header("Controls")]
    public Controls controls;

    public Rigidbody rigidbdy;
    public Animator anim;

    public bool isGrounded;

    /// <summary>
    /// Overwritten every Update by Inputs(). With the Horizontal and Vertical axes the value lies
    /// in -1 to 1.
    /// </summary>
    public float steerInput;
    public float accelInput;
    internal float _steerInput;
    internal float _accelInput;

    /// <summary>
    /// Forward force applied in FixedUpdate. BoostPowerup doubles it for 2 seconds, and reaching a
    /// GameComplete object sets it to 0.
    /// </summary>
    public float speed = 20.0f;
    public float turnspeed = 20.0f;
    public float steerslide = 10.0f;
    public float jumpDistance = 300.0f;

    /// <summary>
    /// Lets OnCollisionEnter run the landing block once. WaitForLanding sets it back to true 0.8
    /// seconds later.
    /// </summary>
    public bool lol = true;

    /// <summary>
    /// Grows by one for every frame or step in which a trick is scoring. PointerUpStyle pays it out
    /// with integer division by 100, so 250 points give 2 coins and the other 50 are dropped when
    /// it resets to 0.
    /// </summary>
    public int trick_points;
    /// <summary>
    /// Becomes true 2 seconds after leaving the ground and is set false on every ground contact
    /// step. Air tricks only score while it is true.
    /// </summary>
    public bool isStyle;

    [Header("Powerups")]
    public GameObject Boost;
    public GameObject GliderUI;

    [Header("Snowboarder GameObjects")]
    public GameObject Snowboarder;
    public GameObject Glider_Snowboarder;

    GSF_GameController gsf_gm;
    public int currentscore;

    /// <summary>
    /// While true, FixedUpdate applies no movement; WaitForWobble holds it for the wobble duration.
    /// </summary>
    public bool isWobble;

    GameObject child;
    /// <summary>
    /// True during the countdown, which keeps FixedUpdate from applying any force before GO.
    /// </summary>
    bool isCooldown;

    /// <summary>
    /// Becomes true only once the countdown ends. Before that, a landing does not snap the board's
    /// rotation to the camera.
    /// </summary>
    bool isLevelStartCheck;
    public bool isRace, isScore, isTime;

    public Transform direction;

    public GameObject clappingSound;
    public GameObject slidingSound;

    void Start()
    {
        rigidbdy = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();
        // GameObject.Find returns null when no object has that name, and GetComponent on null then
        // throws, so the scene must contain an object named GSF_GameController.
        gsf_gm = GameObject.Find("GSF_GameController").GetComponent<GSF_GameController>();

        // The first child is the visual model that FixedUpdate leans with steering while grounded.
        child = transform.GetChild(0).gameObject;
        StartCoroutine(GameModeCheck(2.5f));
        
        // These level numbers are the two-racer races. CountdownTimer checks the same list to
        // start the racers' splineMove.
        if(GameManager.Instance.CurrentLevel == 3 || GameManager.Instance.CurrentLevel == 7 || GameManager.Instance.CurrentLevel == 9 || GameManager.Instance.CurrentLevel == 12 || GameManager.Instance.CurrentLevel == 15)
        {
            competitors[1] = GameObject.Find("Racer_2").gameObject;
            competitors[0] = GameObject.Find("Racer_1").gameObject;
        }

        // Four one-second waits, so the controls unlock about 4 seconds after Start.
        StartCoroutine(CountdownTimer(1f));

        // Level numbers are 1-based, so level 1 reads Levels[0]. The flags are checked score
        // first, then race, then time, and only the first true one sets a mode here.
        if (gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].isScoreBased)
        {
            totalscore = gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].TotalScore;
            isScore = true;
        }
        else if (gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].isRace)
        {
            totalracers = gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].TotalRacers;
            isRace = true;
            // Activates every entry in competitors, not only the two that are named.
            for(int i = 0; i < competitors.Length; i++)
            {
                competitors[i].SetActive(true);
            }
        }
        else if (gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].isTimeBased)
        {
            // Time trials hide the whole score panel by deactivating Score's parent.
            Score.transform.parent.gameObject.SetActive(false);
            Score.text = "Time Trial";
        }
    }

    /// <summary>
    /// Checks the flags in the order time, race, score. It writes the banner text right away, waits
    /// time seconds, then hides LevelModeText.
    /// </summary>
    IEnumerator GameModeCheck(float time)
    {
        if (gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].isTimeBased)
        {
            Debug.Log("My Time Trial  : " + (GameManager.Instance.CurrentLevel - 1));
            LevelModeText.transform.GetChild(0).GetComponent<Text>().text = "TIME TRIAL";
        }
        else if (gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].isRace)
        {
            Debug.Log("My Race To Win  : " + (GameManager.Instance.CurrentLevel - 1));
            LevelModeText.transform.GetChild(0).GetComponent<Text>().text = "RACE TO WIN";
        }
        else if (gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].isScoreBased)
        {
            Debug.Log("My Score To Win  : " + (GameManager.Instance.CurrentLevel - 1));
            LevelModeText.transform.GetChild(0).GetComponent<Text>().text = "SCORE TO WIN";
        }
        yield return new WaitForSeconds(time);
        LevelModeText.SetActive(false);
    }

    /// <summary>
    /// The first wait shows whatever text Countdown already holds, and it then changes to 2, 1 and
    /// GO! at each interval. Only after the last wait are the racers started and the board
    /// released.
    /// </summary>
    IEnumerator CountdownTimer(float time)
    {
        isCooldown = true;
        // FreezePosition blocks translation but leaves rotation free until the constraints are
        // reset to None.
        rigidbdy.constraints = RigidbodyConstraints.FreezePosition;
        Countdown.gameObject.SetActive(true);
        yield return new WaitForSeconds(time);
        Countdown.text = "2";
        yield return new WaitForSeconds(time);
        Countdown.text = "1";
        yield return new WaitForSeconds(time);
        Countdown.text = "GO!";
        yield return new WaitForSeconds(time);
        Countdown.gameObject.SetActive(false);

        if(GameManager.Instance.CurrentLevel == 3 || GameManager.Instance.CurrentLevel == 7 || GameManager.Instance.CurrentLevel == 9 || GameManager.Instance.CurrentLevel == 12 || GameManager.Instance.CurrentLevel == 15)
        {
            competitors[0].GetComponent<splineMove>().onStart = true;
            competitors[1].GetComponent<splineMove>().onStart = true;
            // The two racers get different speeds, 18 and 20, so the second one pulls ahead of the
            // first.
            competitors[0].GetComponent<splineMove>().ChangeSpeed(18f);
            competitors[1].GetComponent<splineMove>().ChangeSpeed(20f);
        }
        rigidbdy.constraints = RigidbodyConstraints.None;
        isCooldown = false;
        isLevelStartCheck = true;
    }

    /// <summary>
    /// Input runs before scoring, and both run before the race-rank update, so each frame's Score
    /// text reflects this frame's input.
    /// </summary>
    void Update()
    {
        Inputs();
        TricksPoints();
        ObjectiveUpdates();

        if (gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].isRace)
        {
            CheckDistance();
        }

        // Drains 0.1 per second, so a full meter (1.0) empties in 10 seconds, the same length as
        // the glider timer.
        if (isGliding)
        {
            GliderUI.transform.GetChild(0).GetComponent<Image>().fillAmount -= 0.1f * Time.deltaTime;
        }

        // Trick buttons are rebuilt every frame so they can only be pressed while the board is
        // airborne.
        if (isGrounded)
        {
            for (int i = 0; i < go_style.transform.childCount; i++)
            {
                go_style.transform.GetChild(i).GetComponent<Button>().interactable = false;
            }
        }
        else if (!isGrounded)
        {
            for (int i = 0; i < go_style.transform.childCount; i++)
            {
                go_style.transform.GetChild(i).GetComponent<Button>().interactable = true;
            }
        }
    }

    void ObjectiveUpdates()
    {
        if (isScore)
        {
            Score.text = "Score: " + currentscore + "/" + gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].TotalScore;
        }
        else if (isRace)
        {
            Score.text = "Rank: " + currentrank;
        }
    }

    /// <summary>
    /// Compares squared distances to the finish point; SqrMagnitude skips the square root but keeps
    /// the order. The rank is one plus the number of racers closer to the finish. For example,
    /// player 100 with racers at 150 and 80 gives rank 2. An exact tie matches no branch, so rank
    /// keeps its previous value.
    /// </summary>
    void CheckDistance()
    {
        // The denominator adds 1 for the player.
        Score.text = "Rank: " + rank + "/" + (gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].TotalRacers + 1);
        // Only indices 0 and 1 are filled, so TotalRacers must be at least 2 or the writes below
        // go out of range.
        Vector3[] direction = new Vector3[gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].TotalRacers];
        float[] distance = new float[gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].TotalRacers];

        Vector3 directionFinishLine = transform.position - gsf_gm.Levels[GameManager.Instance.CurrentLevel -1].FinishPoint.transform.position;
        float distanceFinishLine = Vector3.SqrMagnitude(directionFinishLine);

        direction[0] = competitors[0].transform.position - gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].FinishPoint.transform.position;
        distance[0] = Vector3.SqrMagnitude(direction[0]);

        direction[1] = competitors[1].transform.position - gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].FinishPoint.transform.position;
        distance[1] = Vector3.SqrMagnitude(direction[1]);


        if(distance[0] > distanceFinishLine && distance[1] > distanceFinishLine)
        {
            rank = 1;
        }
        else if((distance[0] > distanceFinishLine && distance[1] < distanceFinishLine) || (distance[0] < distanceFinishLine && distance[1] > distanceFinishLine))
        {
            rank = 2;
        }
        else if(distance[0] < distanceFinishLine && distance[1] < distanceFinishLine)
        {
            rank = 3;
        }
    }

    /// <summary>
    /// Each frame the board is airborne with isStyle set, the Animator's trickCount (1 to 3) picks
    /// a font and a label. Post-increment shows the old value: with trick_points 5, timeScale 1 and
    /// textspeed 10 it shows 50, then stores 6. A trickCount of 0 scores nothing. Scoring is per
    /// frame, so a higher frame rate earns more points.
    /// </summary>
    void TricksPoints()
    {
        if (!isGrounded && isStyle)
        {
            if (anim.GetInteger("trickCount") == 0)
            {
            }
            else if (anim.GetInteger("trickCount") == 1)
            {
                txt_Style.font = fonts[0];
                txt_Style.text = "BIGAIR " + ((trick_points++ * Time.timeScale) * textspeed);

                currentscore++;
                IncreaseBoost();
            }
            else if (anim.GetInteger("trickCount") == 2)
            {
                txt_Style.font = fonts[1];
                txt_Style.text = "YOLO " + ((trick_points++ * Time.timeScale) * textspeed);

                currentscore++;
                IncreaseBoost();
            }
            else if (anim.GetInteger("trickCount") == 3)
            {
                txt_Style.font = fonts[2];
                txt_Style.text = "SPIDEY! " + ((trick_points++ * Time.timeScale) * textspeed);

                currentscore++;
                IncreaseBoost();
            }
        }
    }

    public void BoostPowerupUsed()
    {
        StartCoroutine(BoostPowerup());
    }

    /// <summary>
    /// Empties the meter and disables the boost button, then doubles speed for 2 seconds. Halving
    /// afterward restores the earlier value only if nothing else changed speed in between; a speed
    /// set to 0 stays 0.
    /// </summary>
    public IEnumerator BoostPowerup()
    {
        Boost.transform.GetChild(0).GetComponent<Button>().interactable = false;
        Boost.GetComponent<Image>().fillAmount = 0f;
        speed = speed * 2f;
        yield return new WaitForSeconds(2f);
        speed = speed / 2f;
    }

    /// <summary>
    /// The button becomes active once the fill is above 0.4 before this call's increment. At 0.001
    /// per call, an empty meter needs roughly 400 scoring frames. Image.fillAmount stays within 0
    /// to 1.
    /// </summary>
    public void IncreaseBoost()
    {
        if (Boost.GetComponent<Image>().fillAmount > 0.4f)
        {
            Boost.transform.GetChild(0).GetComponent<Button>().interactable = true;
        }
        Boost.GetComponent<Image>().fillAmount += 0.001f;
    }

    /// <summary>
    /// value is the trick index that TricksPoints reads from trickCount. On the ground the press
    /// instead clears any trick and resets trick_points without paying coins.
    /// </summary>
    public void PointerDownStyle(int value)
    {
        if (!isGrounded)
        {
            txt_Style.gameObject.SetActive(true);
            anim.SetInteger("trickCount", value);
            anim.SetBool("isStyle", true);
        }
        else
        {
            anim.SetInteger("trickCount", 0);
            anim.SetBool("isStyle", false);
            txt_Style.gameObject.SetActive(false);
            trick_points = 0;
        }
    }

    /// <summary>
    /// Also called on every ground contact step from OnCollisionStay, so landing pays out any trick
    /// points and then zeroes them.
    /// </summary>
    public void PointerUpStyle()
    {
        anim.SetInteger("trickCount", 0);
        anim.SetBool("isStyle", false);
        txt_Style.gameObject.SetActive(false);
        SaveData.Instance.Coins += trick_points / 100;
        Coins.text = "" + SaveData.Instance.Coins;
        trick_points = 0;
    }

    /// <summary>
    /// All three modes allow a jump only while grounded. The chosen axes are then passed to the
    /// Animator as Horizontal and Vertical floats.
    /// </summary>
    void Inputs()
    {
        if(controls == Controls.Keyboard)
        {
            steerInput = Input.GetAxis("Horizontal");
            accelInput = Input.GetAxis("Vertical");
            // GetButtonDown is true only on the frame Jump is pressed, so holding it gives one
            // impulse.
            if(isGrounded && Input.GetButtonDown("Jump"))
            {
                print("Chaal!");
                rigidbdy.AddForce(new Vector3(0, jumpDistance, 0), ForceMode.Impulse);
            }
        }
        else if(controls == Controls.Mobile)
        {
            steerInput = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Horizontal");
            accelInput = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical");
            if (isGrounded && UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButtonDown("Jump"))
            {
                rigidbdy.AddForce(new Vector3(0, jumpDistance, 0), ForceMode.Impulse);
            }
        }
        else if (controls == Controls.Tilt)
        {
            steerInput = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse X");
            accelInput = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse Y");
            if (isGrounded && UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButtonDown("Jump"))
            {
                rigidbdy.AddForce(new Vector3(0, jumpDistance, 0), ForceMode.Impulse);
            }
        }
        anim.SetFloat("Horizontal", steerInput);
        anim.SetFloat("Vertical", accelInput);
    }

    /// <summary>
    /// Picks one of three movement states: gliding while airborne, carving on the ground, or free
    /// rotation in the air. All are skipped during the countdown and while wobbling.
    /// </summary>
    void FixedUpdate()
    {
        if (!isCooldown && !isWobble)
        {
            if (isGliding && !isGrounded)
            {
                Snowboarder.SetActive(false);
                Glider_Snowboarder.SetActive(true);
                // Freezing X and Z rotation keeps the glider level, so steering only yaws it.
                rigidbdy.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

                // The constant 500 upward relative force holds the glider up while speed pushes it
                // forward.
                rigidbdy.AddRelativeForce(steerInput * steerslide * 10f, 500f, speed, ForceMode.Force);
                rigidbdy.AddRelativeTorque(0, steerInput * turnspeed / 2.0f, 0);
            }
            else
            {
                Snowboarder.SetActive(true);
                Glider_Snowboarder.SetActive(false);
                rigidbdy.constraints = RigidbodyConstraints.None;
                if (isGrounded)
                {
                    // Ground drag of 0.8 against air drag of 0.2 (set below) makes the board slow
                    // faster when it is on snow.
                    rigidbdy.drag = 0.8f;

                    // Each step closes a deltaTime fraction of the gap to zero spin, which damps
                    // leftover rotation after landing.
                    rigidbdy.angularVelocity = Vector3.Lerp(rigidbdy.angularVelocity, Vector3.zero, Time.deltaTime);

                    // The lean target's z component is -30 scaled by steerInput, so steering 0.5
                    // aims for -15 degrees. Slerp closes 10 × deltaTime of the gap each step.
                    Vector3 euler = new Vector3(child.transform.localRotation.x, child.transform.localRotation.y, -30f);

                    euler *= steerInput;
                    child.transform.localRotation = Quaternion.Slerp(child.transform.localRotation, Quaternion.Euler(euler), 10f * Time.deltaTime);

                    rigidbdy.AddRelativeForce(steerInput * steerslide * 2.0f, 0, speed, ForceMode.Force);
                    rigidbdy.AddRelativeTorque(0, steerInput * turnspeed, 0);
                }
                else if (!isGrounded)
                {
                    // In the air, acceleration input pitches the board and steering yaws it, both
                    // at twice turnspeed.
                    rigidbdy.AddRelativeTorque(accelInput * (turnspeed * 2.0f), steerInput * (turnspeed * 2.0f), 0);
                    // Any nonzero axis while airborne with isStyle set scores a LOWKICK. It adds
                    // to the same trick_points, currentscore and boost as the button tricks.
                    if (anim.GetFloat("Vertical") != 0 || anim.GetFloat("Horizontal") != 0)
                    {
                        if (isStyle)
                        {
                            txt_Style.gameObject.SetActive(true);
                            txt_Style.text = "LOWKICK " + ((trick_points++ * Time.timeScale) * textspeed);

                            currentscore++;
                            IncreaseBoost();

                        }
                    }
                    rigidbdy.drag = 0.2f;
                }
            }
        }
    }

    /// <summary>
    /// Adds one coin after each wait, ten coins in total over ten intervals of time.
    /// </summary>
    IEnumerator CoinPowerup(float time)
    {
        for(int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(time);
            SaveData.Instance.Coins += 1;
            Coins.text = "" + SaveData.Instance.Coins;
        }
    }

    void SetStyleButtonsOff()
    {
        for (int i = 0; i < go_style.transform.childCount; i++)
        {
            go_style.transform.GetChild(i).GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Zeroes the angular velocity as soon as it starts, so a landing stops any spin carried from
    /// the air.
    /// </summary>
    IEnumerator WaitForDragReset(float time)
    {
        rigidbdy.angularVelocity = Vector3.zero;
        yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// One instance runs per glider pickup, each with 10 seconds.
    /// </summary>
    IEnumerator WaitForGliderPowerup(float time)
    {
        yield return new WaitForSeconds(time);
        // Only the last pickup's timer ends gliding, so a second glider gets its full time.
        if (--gliderPickups == 0)
        {
            isGliding = false;
            GliderUI.SetActive(false);
        }
    }

    /// <summary>
    /// A Ground hit plays the sliding sound and pays out tricks. The board snap and the two timers
    /// run only when lol allows it.
    /// </summary>
    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "Ground")
        {
            slidingSound.SetActive(true);
            Debug.Log("KASDHASD");
            PointerUpStyle();
            if (lol)
            {
                if (isLevelStartCheck) 
                {
                    // After the countdown, a landing aligns the board with the main camera's local
                    // rotation.
                    transform.rotation = Camera.main.transform.localRotation;
                }
                 
                lol = false;
                StartCoroutine(WaitForDragReset(0.2f));
                StartCoroutine(WaitForLanding(0.8f));
            }
                
        }

        if(col.gameObject.tag == "GameOver")
        {
            GameManager.Instance.GameLoose(0);
        }
        
        if(col.gameObject.tag == "GameComplete")
        {
            clappingSound.SetActive(true);
            // In a race, winning needs the RaceScript rank on the finish object to be 1 or less.
            // In score mode currentscore must reach totalscore, so 300 against 300 wins. A time
            // trial always completes.
            if (gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].isRace)
            {
                if(col.gameObject.GetComponent<RaceScript>().rank > 1)
                {
                    GameManager.Instance.GameLoose(0);
                }
                else
                {
                    GameManager.Instance.TaskComplete();
                }
            }
            else if (gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].isScoreBased)
            {
                if (currentscore < totalscore)
                {
                    GameManager.Instance.GameLoose(0);
                }
                else
                {
                    GameManager.Instance.TaskComplete();
                }
            }
            else if (gsf_gm.Levels[GameManager.Instance.CurrentLevel - 1].isTimeBased)
            {
                GameManager.Instance.TaskComplete();
            }

            // Whatever the result, the Victory animation plays, and drag 5 with zero speed brings
            // the board to a stop.
            anim.Play("Victory");
            rigidbdy.drag = 5f;
            speed = 0f;
        }

        if(col.gameObject.tag == "Gold")
        {
            // A solid Gold collision gives 2 coins at once, unlike the ten-coin spree from a Gold
            // trigger.
            SaveData.Instance.Coins += 2;
            Coins.text = "" + SaveData.Instance.Coins;
        }
    }

    IEnumerator WaitForLanding(float time)
    {
        yield return new WaitForSeconds(time);
        lol = true;
    }

    /// <summary>
    /// A Glider pickup refills the meter and adds a timer, so picking up a second glider while
    /// gliding extends the flight.
    /// </summary>
    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Glider")
        {
            isGliding = true;
            GliderUI.SetActive(true);
            GliderUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 1f;
            // Deactivating the pickup stops it from triggering again.
            col.gameObject.SetActive(false);
            gliderPickups++;
            StartCoroutine(WaitForGliderPowerup(10f));
        }

        if (col.gameObject.tag == "Gold")
        {
            col.gameObject.SetActive(false);
            StartCoroutine(InitiateGoldSpree());
        }

        if (col.gameObject.tag == "Ground")
        {
            // Entering a Ground trigger, rather than landing on a Ground collider, starts a
            // 2-second wobble.
            StartCoroutine(WaitForWobble(2f));
        }
    }

    void OnTriggerStay(Collider col)
    {

        // On every physics step inside a Ground trigger, the board's rotation is set to the
        // camera's local rotation.
        if (col.gameObject.tag == "Ground")
        {
            slidingSound.SetActive(true);
            transform.rotation = Camera.main.transform.localRotation;
        }
    }

    /// <summary>
    /// Plays the wobble animation, shows the pity popup and raises drag to 3 for time seconds. It
    /// then sets drag back to the grounded value 0.8 and resumes the Movement animation.
    /// </summary>
    IEnumerator WaitForWobble(float time)
    {
        anim.Play("Wobble");
        pity.SetActive(true);
        isWobble = true;
        rigidbdy.drag = 3f;
        yield return new WaitForSeconds(time);
        rigidbdy.drag = 0.8f;
        anim.Play("Movement");
        isWobble = false;
        pity.SetActive(false);
    }

    /// <summary>
    /// Adds a coin before each 0.2-second wait, so ten coins arrive over about 2 seconds.
    /// </summary>
    IEnumerator InitiateGoldSpree()
    {
        for(int i = 0; i < 10; i++)
        {
            SaveData.Instance.Coins += 1;
            Coins.text = "" + SaveData.Instance.Coins;
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Refreshes the grounded state on every contact step and clears isStyle, so air tricks stop as
    /// soon as the board touches down. GameManager.isAirborne mirrors the same state.
    /// </summary>
    void OnCollisionStay(Collision col)
    {
        if (col.gameObject.tag == "Ground")
        {
            PointerUpStyle();
            anim.SetBool("isGrounded", true);
            isGrounded = true;
            GameManager.Instance.isAirborne = false;
            temp = GameManager.Instance.isAirborne;
            print(temp);
            isStyle = false;
        }
        if (col.gameObject.tag == "GameComplete")
        {
            
        }
    }

    /// <summary>
    /// Leaving the ground starts the 2-second delay before tricks can score. If the board lands
    /// again first, the next OnCollisionStay step sets isStyle back to false.
    /// </summary>
    void OnCollisionExit(Collision col)
    {
        if (col.gameObject.tag == "Ground")
        {
            slidingSound.SetActive(false);
            anim.SetBool("isGrounded", false);
            isGrounded = false;
            GameManager.Instance.isAirborne = true;
            temp = GameManager.Instance.isAirborne;
            StartCoroutine(WaitForStyleInput(2f));
        }
    }
    IEnumerator WaitForStyleInput(float time)
    {
        yield return new WaitForSeconds(time);
        isStyle = true;
    }

    /// <summary>
    /// Turns both the board and the main camera to face the direction transform.
    /// </summary>
    public void ChangeDirection()
    {
        transform.LookAt(direction);
        Camera.main.transform.LookAt(direction);
    }
}

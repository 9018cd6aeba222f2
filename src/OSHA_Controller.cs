/*
 * Tracks a penalty meter and the elapsed play time, and ends the game once the meter reaches its
 * maximum. The meter, its floor, the timer and the game-over flag are static and reached through a
 * single Instance, so other scripts change them through the static methods. Each change clamps the
 * value, refreshes the fill image and death count text and plays the increase animation. Update
 * then either triggers game over or advances the timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class OSHA_Controller : MonoBehaviour
{
    static float currViolationLevel;
    [SerializeField] float maxViolationLevel = 100f; //Maximum Penalty Amount
    [SerializeField] float decayRate = 1f;

    /// <summary>
    /// This is the floor under the meter. RaiseThresholdLevel raises it and Start resets it to 0.
    /// </summary>
    static float minViolationThresholdLevel;

    [SerializeField] Image meterImage;
    [SerializeField] Text deathCounter;
    private Text deathCounterShadow;
    [SerializeField] Animator oshaLevelAnimator;

    [SerializeField] Animator nonstaticGameOverAnimator;
    static Animator gameOverAnimator;

    static float gameTimer = 0;
    static bool isGameOver = false;


    private static OSHA_Controller instance;

    public static OSHA_Controller Instance
    {
        get
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // Only the duplicate component is destroyed, not its GameObject.
            Destroy(this);
            return;
        }

        gameTimer = 0;
    }
    private void Start()
    {
        // The shadow text sits on the counter's parent, and it must be found before the meter is
        // set below, because the setter writes to it.
        deathCounterShadow = deathCounter.transform.parent.GetComponent<Text>();
        CurrViolationLevel = 0;
        gameOverAnimator = nonstaticGameOverAnimator;
        minViolationThresholdLevel = 0;
        isGameOver = false;
    }

    public float CurrViolationLevel
    {
        get
        {
            return currViolationLevel;
        }
        set
        {
            currViolationLevel = value;
            // The upper clamp is 100, not maxViolationLevel. For example, with the floor at 5,
            // setting -3 stores 5.
            currViolationLevel = Mathf.Clamp(CurrViolationLevel, minViolationThresholdLevel, 100);

            if (meterImage)
            {
                meterImage.fillAmount = currViolationLevel / maxViolationLevel;
            }

            deathCounter.text = deathCounterShadow.text = AgentMastermind.AgentDeathCount.ToString("00");

            if (oshaLevelAnimator != null)
            {
                oshaLevelAnimator.Play("TopLayer.OSHAIncrease");
            }
        }

    }

    void Update()
    {
        if (currViolationLevel >= maxViolationLevel)
        {
            // This runs every frame at the maximum, and the isGameOver check in TriggerGameOver
            // makes repeated calls return early.
            TriggerGameOver();
        }
        else if (!isGameOver)
        {
            gameTimer += Time.deltaTime;
        }
    }

    public static void ChangeCurrentViolationLevel(float amnt)
    {
        Instance.CurrViolationLevel += amnt;
    }
    public static void RaiseThresholdLevel(float amnt)
    {
        minViolationThresholdLevel += amnt;
    }
    public static void TriggerGameOver()
    {
        if (isGameOver)
        {
            return;
        }
        isGameOver = true;

        gameOverAnimator.Play("FadeInGameOver");

        // Splits the timer into minutes, seconds and hundredths. For example, 125.5 s gives 2, 5.5
        // and 0.5, shown as 02m 05.50s.
        float mins = Mathf.Floor(gameTimer / 60);
        float secs = gameTimer % 60;
        float fraction = secs % 1;

        // The score label is found by the fixed child path BG/Core/Score under the game-over
        // animator.
        gameOverAnimator.transform.Find("BG").Find("Core").Find("Score").GetComponent<Text>().text = "Your company lasted\n" + mins.ToString("00") + "m " + Mathf.Floor(secs).ToString("00") + "." + Mathf.Floor(fraction * 100).ToString("00") + "s";
        AudioManager.Instance.PlayOneShot(SoundEffect.LoseGame);
    }

}

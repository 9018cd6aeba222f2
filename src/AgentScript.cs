/*
 * Drives one agent that moves along graph paths by setting its Rigidbody velocity. A Wander
 * coroutine chooses a fresh random destination every few seconds, and Update walks the path
 * waypoint by waypoint. AgentMastermind calls IgniteNearby or IdentifyBreakValve. The latter gives
 * the agent a path to a valve and pauses wandering until Update finds it within 3 units, when the
 * valve is broken. As a FlammableScript the agent burns through its fire levels, spawns two
 * replacement agents and then dies. Death stops steering, ragdolls the body and raises the OSHA
 * levels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AgentScript : FlammableScript
{

    private static readonly int Speed = Animator.StringToHash("Speed");
    private static readonly int Dead = Animator.StringToHash("Dead");

    private Animator anim;

    private Vector3 target;
    private Vector3 focusTarget;
    private Rigidbody rBody;
    private List<Vector3> path;

    private bool dead = false;
    private bool wandering = true;
    private GasValveInteraction targetValve;

    [SerializeField]
    private float rotationSpeed;

    [SerializeField]
    private float maxSpeed;

    [SerializeField] private float minWanderTime;
    [SerializeField] private float maxWanderTime;

    [SerializeField, Range(0, 1)]
    private float speedPct;
    public bool IsDead { get => dead; }
    /// <summary>
    /// Also feeds the Animator's Speed parameter, so walk animation and movement speed stay in
    /// step. It needs anim, which Start sets.
    /// </summary>
    private float SpeedPct
    {
        get => speedPct;
        set
        {
            speedPct = value;
            anim.SetFloat(Speed, value);
        }
    }

    /// <summary>
    /// Swaps between the animated root and loose physics limbs. When true, the root collider turns
    /// off and the root body goes kinematic. Every collider and body under the children is then
    /// enabled and made dynamic.
    /// </summary>
    public bool Ragdoll
    {
        get => !anim.enabled;
        set
        {
            anim.enabled = !value;
            GetComponent<Collider>().enabled = !value;
            rBody.isKinematic = value;

            foreach (Transform child in transform)
            {
                foreach (Collider col in child.GetComponentsInChildren<Collider>())
                {
                    col.enabled = value;
                }

                foreach (Rigidbody rb in child.GetComponentsInChildren<Rigidbody>())
                {
                    rb.isKinematic = !value;
                }
            }
        }
    }

    public void Kill()
    {
        StartCoroutine(Killroutine());
    }

    /// <summary>
    /// dead is set at once so Update and Wander stop steering. After one second the body ragdolls
    /// and any fire is unparented so it stays where it is. Each death then bumps the death counter
    /// and raises the OSHA threshold and the violation level by 10, which shows the new count.
    /// </summary>
    private IEnumerator Killroutine()
    {
        anim.SetBool(Dead, true);
        SpeedPct = 0;
        dead = true;
        AudioManager.Instance.PlayOneShot(SoundEffect.Death, 1f);
        rBody.velocity = Vector3.zero;
        path = new List<Vector3>();

        yield return new WaitForSeconds(1);
        Ragdoll = true;
        if (fireObject)
        {
            fireObject.transform.SetParent(null);
        }
        AgentMastermind.AgentDeathCount++;
        OSHA_Controller.RaiseThresholdLevel(10);
        OSHA_Controller.ChangeCurrentViolationLevel(10);
    }

    private void Start()
    {
        anim = GetComponent<Animator>();
        rBody = GetComponent<Rigidbody>();
        path = new List<Vector3>();
        Ragdoll = false;

        StartCoroutine(Wander());
    }

    private void Update()
    {
        if (dead)
        {
            return;
        }

        if (path.Count == 0)
        {
            rBody.velocity = Vector3.zero;
            return;
        }

        Vector3 dir = target - transform.position;

        // Within 0.05 units the waypoint counts as reached. On the last waypoint the agent snaps
        // onto it, and its speed stays 0 until Wander sets it again.
        if (dir.magnitude < 0.05f)
        {
            path.RemoveAt(0);

            if (path.Count == 0)
            {
                transform.position = target;
                rBody.velocity = Vector3.zero;
                SpeedPct = 0;
                return;
            }
            target = path[0];
        }



        dir = dir.normalized;
        rBody.velocity = dir * (SpeedPct * maxSpeed);


        // Turns at most rotationSpeed radians per second toward the movement direction. The y
        // component is zeroed so the agent stays upright.
        Vector3 newDir = Vector3.RotateTowards(transform.forward, dir, rotationSpeed * Time.deltaTime, 0.0f);
        newDir.y = 0;
        transform.forward = newDir;

        if (!wandering && Vector3.Distance(transform.position, focusTarget) < 3)
        {
            // wandering goes true first so that the next Wander step picks random paths again.
            wandering = true;
            BreakValve();
        }
    }

    private Vector3 ChooseTargetLocation()
    {
        // Picks a uniform point on the y=0 plane within the graph's size, centred on the world
        // origin. For example, a Size.x of 40 gives an x between −20 and 20.
        return new Vector3(
            Random.Range(-FloorScript.Instance.Graph.Size.x * .5f, FloorScript.Instance.Graph.Size.x * .5f),
            0,
            Random.Range(-FloorScript.Instance.Graph.Size.z * .5f, FloorScript.Instance.Graph.Size.z * .5f)
            );
    }

    private IEnumerator Wander()
    {


        while (!dead)
        {
            float wanderTime = Random.Range(minWanderTime, maxWanderTime);
            // An agent sent to a valve keeps its path there until it breaks the valve.
            if (wandering)
            {
                path = FloorScript.Instance.Graph.GetPath(transform.position, ChooseTargetLocation());
            }
            target = path[0];
            SpeedPct = OnFire ? 1f : 0.5f;
            yield return new WaitForSeconds(wanderTime);
        }
    }

    private void NavigateToTarget(GasValveInteraction target)
    {
        path = FloorScript.Instance.Graph.GetPath(transform.position, target.transform.position);
        focusTarget = target.transform.position;
        targetValve = target;
        // An idle agent sets off at once instead of waiting for the next wander step.
        SpeedPct = OnFire ? 1f : 0.5f;
    }

    protected override IEnumerator BurnUp()
    {
        // A standing agent stays put while burning; a moving one runs at full speed.
        if(SpeedPct != 0)
        {
            SpeedPct = 1;
        }
        yield return base.BurnUp();

        // The anchors are indexed at 0 and 1, so a scene with any SpawnAnchor needs at least two.
        // Killroutine then runs inside this coroutine.
        GameObject[] spawnAnchors = GameObject.FindGameObjectsWithTag("SpawnAnchor");

        if (spawnAnchors.Length != 0)
        {
            AgentMastermind.SpawnNewAgent(spawnAnchors[0].transform.position);
            AgentMastermind.SpawnNewAgent(spawnAnchors[1].transform.position);
        }

        yield return Killroutine();
    }

    public void IgniteNearby()
    {
        if (IsDead)
        {
            return;
        }

        // Each offset is 3 to 5 units with a random sign, so the fire lands away from the agent,
        // for example at (−4.2, 0, 3.1) from it. fireLevels[1] needs at least two levels set.
        float firePositionScalarX = Random.Range(3f, 5f) * Mathf.Sign(Random.Range(-1f, 1f));
        float firePositionScalarZ = Random.Range(3f, 5f) * Mathf.Sign(Random.Range(-1f, 1f));

        Instantiate(fireLevels[1], transform.position + new Vector3(firePositionScalarX, 0, firePositionScalarZ), Quaternion.identity);

        Debug.Log("LIGHT THE FUSES BITCHES");
    }

    private void BreakValve()
    {
        targetValve.BreakAction();
        targetValve = null;
    }

    public void IdentifyBreakValve()
    {
        // The valve is drawn from all valves, broken ones included. With 3 valves and 1 intact,
        // there is a 1 in 3 chance of heading for a valve; otherwise the agent ignites a fire
        // instead.
        bool anyValveIntact = false;

        foreach(GasValveInteraction valve in GasValveInteraction.ActiveGasValves)
        {
            if (!valve.IsBroken)
            {
                anyValveIntact = true;
                break;
            }
        }

        GasValveInteraction chosenValve = null;
        if (anyValveIntact)
        {
            chosenValve = GasValveInteraction.ActiveGasValves[Random.Range(0, GasValveInteraction.ActiveGasValves.Count)];
        }

        if (chosenValve == null || chosenValve.IsBroken)
        {
            IgniteNearby();
        }
        else
        {
            wandering = false;
            NavigateToTarget(chosenValve);
            Debug.Log("I'M READY TO BLOW");
            // Scene-view markers that last 15 seconds: green above the agent and red above its
            // valve.
            Debug.DrawRay(transform.position, Vector3.up * 8f, Color.green, 15f);
            Debug.DrawRay(chosenValve.transform.position, Vector3.up * 8f, Color.red, 15f);
        }
    }
}

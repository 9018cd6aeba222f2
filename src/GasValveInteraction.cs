/*
 * A breakable gas valve. An agent calls BreakAction, which spawns a growing gas cloud, smoke and a
 * repair display and sets a random repair count. RepairAction counts repairs down and, on the last
 * one, restores the valve and dissipates the cloud. ValveFullRepair restores the valve at once
 * when its cloud explodes. Every change of IsBroken toggles the valve's looping sound and is
 * raised on the static OnGasChange event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GasValveInteraction : MonoBehaviour
{
    [SerializeField] private GameObject gasCloudPrefab;
    GasScript gasCloudInstance;

    private bool isBroken;

    int repairCount;
    int maxRepairCount;

    [SerializeField] private GameObject smokeAnchor;
    [SerializeField] private GameObject smokeFX;
    GameObject smokeFXInstance;

    [SerializeField] private GameObject valveRepairDisplayPrefab;
    GameObject valveRepairDisplayInstance;
    public static readonly GasEvent OnGasChange = new GasEvent();

    /// <summary>
    /// Shared by all valves; agents pick their targets from it.
    /// </summary>
    public static List<GasValveInteraction> ActiveGasValves = new List<GasValveInteraction>();

    private void Awake()
    {
        // In a loaded scene, all Awake calls come before any Start. So the first valve to wake
        // clears entries left from a previous scene, and each valve then adds itself in Start.
        if(ActiveGasValves.Count > 0)
        {
            ActiveGasValves.Clear();
        }
    }

    private void Start()
    {
        ActiveGasValves.Add(this);
    }

    public bool IsBroken
    {
        get => isBroken;
        set
        {
            if (isBroken == value)
            {
                return;
            }

            if (value)
            {
                GetComponent<AudioSource>().Play();
            }
            else
            {
                GetComponent<AudioSource>().Stop();
            }

            isBroken = value;
            OnGasChange.Invoke(transform, value);
        }

    }

    public void BreakAction()
    {
        gasCloudInstance = Instantiate(gasCloudPrefab,
                                       transform.position + (Vector3.up * 1.5f),
                                       gasCloudPrefab.transform.rotation).GetComponent<GasScript>();
        gasCloudInstance.myInteractionSource = this;

        smokeFXInstance = Instantiate(smokeFX,
                                      smokeAnchor.transform.position,
                                      smokeAnchor.transform.rotation);

        IsBroken = true;
        Debug.Log("Broken Valve!");
        AudioManager.Instance.PlayOneShot(SoundEffect.BreakingSound, 1f);

        // Random.Range with ints excludes the upper bound, so 3 to 7 repairs are needed.
        repairCount = Random.Range(3, 8);
        maxRepairCount = repairCount;

        valveRepairDisplayInstance = Instantiate(valveRepairDisplayPrefab, transform.position, Quaternion.identity);
        valveRepairDisplayInstance.GetComponent<ValveRepairDisplay>().UpdateRepairReticle(repairCount, maxRepairCount);
    }

    public void RepairAction()
    {
        // With a repairCount of 3, the first two calls bring it to 2 and then 1, and the third
        // call repairs the valve, so the count equals the number of calls needed. Once the valve
        // is repaired and the count is at 1, further calls do nothing.
        if (repairCount > 1)
        {
            repairCount--;
            ValveRepairDisplay valveRepairDisplay = valveRepairDisplayInstance.GetComponent<ValveRepairDisplay>();
            Debug.Log($"Repairing! {repairCount} Left...");

            if (valveRepairDisplay != null)
            {
                valveRepairDisplay.UpdateRepairReticle(repairCount, maxRepairCount);
            }
        }
        else if (IsBroken)
        {
            Debug.Log("Repaired valve!");
            IsBroken = false;
            gasCloudInstance.DisappateCloud();

            Destroy(smokeFXInstance);
            Destroy(valveRepairDisplayInstance);
        }
    }

    public void ValveFullRepair()
    {
        Debug.Log("Repaired valve!");
        IsBroken = false;

        // The cloud is not touched here because GasScript destroys itself after calling this.
        Destroy(smokeFXInstance);
        Destroy(valveRepairDisplayInstance);
    }

    public class GasEvent : UnityEvent<Transform, bool> { }
}

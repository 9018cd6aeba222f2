/*
 * Runs the player's mouse tools each frame and keeps on-screen pointers toward burning and leaking
 * targets. The selected ToolType, set through the Switch methods, chooses which handler Update
 * runs, and setting it also swaps the cursor texture. Each handler raycasts from the mouse on a
 * left click and acts on what it hits: it drags or smacks agents, puts out fires, clears smoke or
 * repairs valves. Pointers are created and destroyed from fire and gas change events and are kept
 * per target transform in alertPointers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// SelectedType uses each value as an index into cursors, so cursors needs five textures in this
/// order.
/// </summary>
public enum ToolType { Hand, Water, Repair, Wrench, Heal }

public class InteractionScript : MonoBehaviour
{

    /// <summary>
    /// These scale mouse axis deltas: dragSpeed moves a held agent and smackSpeed, 40 times larger,
    /// shapes the smack impulse.
    /// </summary>
    private readonly Vector2 dragSpeed = new Vector2(0.25f, 0.25f);
    private readonly Vector2 smackSpeed = new Vector2(10, 10);
    /// <summary>
    /// This is the running drag target for the pelvis. It starts at the pelvis on a grab, adds each
    /// frame's mouse delta and is reset to zero on release.
    /// </summary>
    private Vector3 agentPosition = Vector3.zero;
    private GameObject smackAgent;
    private GameObject dragAgent;
    private Transform agentPelvis;

    /// <summary>
    /// This is the threshold on shakeProgress beyond which a held agent's fire is put out.
    /// </summary>
    [SerializeField]
    private float fireExtinguishedDist = 10;
    /// <summary>
    /// This is the sum of squared per-frame drag deltas since the grab, reset to 0 on release.
    /// </summary>
    private float shakeProgress;

    /// <summary>
    /// This is the radius around the clicked fire within which the water tool reaches other fire
    /// colliders.
    /// </summary>
    [SerializeField]
    float extinguishRadius = 15;

    /// <summary>
    /// Bit 10 alone, meaning agents live on layer 10.
    /// </summary>
    private const int AgentLayerMask = 1024; // 2^10

    [SerializeField] Transform alertParent;
    [SerializeField] GameObject fireAlertPointer;
    [SerializeField] GameObject gasAlertPointer;
    /// <summary>
    /// Maps each alerted target to its pointer. Add throws if a target is activated twice without
    /// being cleared, and the indexer throws when an unknown target is deactivated.
    /// </summary>
    private readonly Dictionary<Transform, Transform> alertPointers = new Dictionary<Transform, Transform>();

    public ToolType SelectedType
    {
        get
        {
            return selectedType;
        }
        set
        {
            selectedType = value;
            // The enum's int value indexes cursors, and the zero hotspot puts the click point at
            // the texture's top-left corner.
            Cursor.SetCursor(cursors[(int)value], Vector2.zero, CursorMode.Auto);
        }
    }

    [SerializeField] private Texture2D[] cursors;

    /// <summary>
    /// This is true from the moment an agent is grabbed until the button is released.
    /// </summary>
    private bool hasAgent;

    /// <summary>
    /// isDownForSmack is set by a press on non-agent geometry, and hasStartedSmack limits each hold
    /// to one smack. Both clear on release.
    /// </summary>
    private bool isDownForSmack;
    private bool hasStartedSmack;
    private ToolType selectedType;

    public void SwitchToHand()
    {
        SelectedType = ToolType.Hand;
    }
    public void SwitchToWater()
    {
        SelectedType = ToolType.Water;
    }
    public void SwitchToRepair()
    {
        SelectedType = ToolType.Repair;
    }

    public void SwitchToWrench()
    {
        SelectedType = ToolType.Wrench;
    }

    public void SwitchToHeal()
    {
        SelectedType = ToolType.Heal;
    }

    private void Start()
    {
        // Assigning through the property rather than the field also sets the hand cursor.
        SelectedType = ToolType.Hand;

        // Both events carry the target and whether its alert turned on. They share one handler and
        // differ only in the pointer prefab.
        FlammableScript.OnFireChange.AddListener((t, a) => { HandleAlertChange(t, a, fireAlertPointer); });
        GasValveInteraction.OnGasChange.AddListener((t, a) => { HandleAlertChange(t, a, gasAlertPointer); });
    }

    private void HandleAlertChange(Transform target, bool activated, GameObject prefab)
    {
        if (activated)
        {
            // With worldPositionStays false, the pointer keeps its prefab transform relative to
            // alertParent.
            alertPointers.Add(target, Instantiate(prefab, alertParent, false).transform);
        }
        else
        {
            // The pointer object is destroyed before the key is removed, because the lookup needs
            // the entry.
            Destroy(alertPointers[target].gameObject);
            alertPointers.Remove(target);
        }
    }

    private void Update()
    {
        foreach (KeyValuePair<Transform, Transform> t in alertPointers)
        {
            // A pointer shows only while it is more than 10 units from its target, and only then
            // is it turned to face the target.
            bool isOutside = Vector3.Distance(t.Key.position, t.Value.position) > 10f;
            t.Value.gameObject.SetActive(isOutside);

            if (isOutside)
            {
                t.Value.LookAt(t.Key);
            }
        }
        switch (SelectedType)
        {
            case ToolType.Hand:
                HandleHandTool();
                break;
            case ToolType.Water:
                HandleWaterTool();
                break;
            case ToolType.Repair:
                HandleRepairTool();
                break;
            case ToolType.Wrench:
                HandleWrenchTool();
                break;
            case ToolType.Heal:
                HandleFirstAidTool();
                break;
        }
    }

    /// <summary>
    /// One click can repair several objects, because RaycastAll collects every non-agent hit along
    /// the ray and removes the smoke object of each FlammableScript that still has one. The hammer
    /// sound plays once if anything was cleared.
    /// </summary>
    private void HandleRepairTool()
    {
        if (Input.GetMouseButtonDown(0))
        {

            bool hitSomething = false;

            RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition),
                Mathf.Infinity, ~AgentLayerMask);
            foreach (RaycastHit hit in hits)
            {
                if (hit.transform != null)
                {
                    FlammableScript breakableThing = hit.transform.GetComponent<FlammableScript>();
                    if (breakableThing != null && breakableThing.Smoke)
                    {
                        Destroy(breakableThing.Smoke);
                        hitSomething = true;
                    }
                }
            }

            if (hitSomething)
            {
                AudioManager.Instance.PlayOneShot(SoundEffect.HammerSound);
            }
        }


    }

    /// <summary>
    /// This works like the repair tool, but the ray hits only the agent layer, so it clears smoke
    /// from agents and plays the heal sound.
    /// </summary>
    private void HandleFirstAidTool()
    {

        if (Input.GetMouseButtonDown(0)) // Heal the guy
        {
            bool hitSomething = false;

            RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition),
                Mathf.Infinity, AgentLayerMask);
            foreach (RaycastHit hit in hits)
            {
                if (hit.transform != null)
                {
                    FlammableScript flammableAgent = hit.transform.GetComponent<FlammableScript>();
                    if (flammableAgent && flammableAgent.Smoke)
                    {
                        Destroy(flammableAgent.Smoke);
                        hitSomething = true;
                    }
                }
            }

            if (hitSomething)
            {
                AudioManager.Instance.PlayOneShot(SoundEffect.HealSound);
            }

        }
    }

    /// <summary>
    /// A single ray on layer 11 picks the clicked fire, and every layer-11 collider within
    /// extinguishRadius of the hit object is then checked; with radius 15, a fire whose collider
    /// lies 10 units away goes out too, one 20 units away does not.
    /// </summary>
    private void HandleWaterTool()
    {
        if (Input.GetMouseButtonDown(0))
        {
            bool hitSomething = false;

            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, Mathf.Infinity, 1 << 11) && hit.transform)
            {
                foreach (Collider extinguishable in Physics.OverlapSphere(hit.transform.position, extinguishRadius, 1 << 11))
                {
                    FireScript fire = extinguishable.GetComponent<FireScript>();
                    // Fires under an AgentScript are skipped; agents lose their fire through the
                    // hand tool's shake instead.
                    if (fire && !fire.GetComponentInParent<AgentScript>())
                    {
                        // A fire under a FlammableScript is put out through its OnFire flag, and a
                        // loose fire calls Extinguish directly.
                        FlammableScript flammableThing = fire.GetComponentInParent<FlammableScript>();
                        if (flammableThing)
                        {
                            flammableThing.OnFire = false;
                        }
                        else
                        {
                            fire.Extinguish();
                        }
                        hitSomething = true;
                    }
                }
            }

            if (hitSomething)
            {
                AudioManager.Instance.PlayOneShot(SoundEffect.FireOut);
            }
        }
    }

    /// <summary>
    /// Handles three phases of the left button. A press grabs an agent or arms a smack, a hold
    /// drags the grabbed agent or lands the smack, and a release drops the agent and clears all
    /// state. Press, release and hold are checked in that order within one frame.
    /// </summary>
    private void HandleHandTool()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray RC = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(RC, out hit, Mathf.Infinity, AgentLayerMask) && hit.rigidbody)
            {
                // Lifts the hit body half a unit before ragdolling it.
                hit.rigidbody.MovePosition(new Vector3(hit.rigidbody.position.x, hit.rigidbody.position.y + 0.5f, hit.rigidbody.position.z));
                // Finds the agent root through the hit limb's parents, and Ragdoll stays on for
                // the whole hold.
                dragAgent = hit.rigidbody.GetComponentInParent<AgentScript>().gameObject;
                dragAgent.GetComponent<AgentScript>().Ragdoll = true;
                // The drag moves this pelvis bone, found by a fixed child path under the agent
                // root.
                agentPelvis = dragAgent.transform.Find("Bip001/Bip001 Pelvis");
                agentPosition = agentPelvis.position;
                hasAgent = true;

                AudioManager.Instance.PlayOneShot(SoundEffect.SlapSound);
            }

            // When no agent was grabbed, any non-agent hit arms a smack, which can then land once
            // the cursor moves onto an agent while the button is held.
            if (!hasAgent && Physics.Raycast(RC, out _, Mathf.Infinity, ~AgentLayerMask))
            {
                isDownForSmack = true;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            isDownForSmack = false;
            hasStartedSmack = false;
            smackAgent = null;

            // A release with no dragged agent ends here, after clearing the smack state.
            if (!dragAgent)
            {
                return;
            }
            // The dropped agent is set to y = 0 and ragdoll is turned off before the drag fields
            // are cleared.
            dragAgent.GetComponent<Rigidbody>().MovePosition(new Vector3(dragAgent.GetComponent<Rigidbody>().position.x, 0, dragAgent.GetComponent<Rigidbody>().position.z));
            dragAgent.GetComponent<AgentScript>().Ragdoll = false;

            dragAgent = null;
            agentPelvis = null;
            agentPosition = Vector3.zero;
            shakeProgress = 0;
            hasAgent = false;
        }

        if (Input.GetMouseButton(0))
        {
            if (hasAgent)
            {
                // Mouse axis deltas map onto the camera's right and up vectors, so the agent moves
                // in the screen plane. For example, a Mouse X of 2 moves it 0.5 units along camera
                // right.
                Vector3 changeFactor = Camera.main.transform.right * (Input.GetAxis("Mouse X") * dragSpeed.x);
                Vector3 changeFactor2 = Camera.main.transform.up * (Input.GetAxis("Mouse Y") * dragSpeed.y);
                Vector3 delta = changeFactor + changeFactor2;
                agentPosition += delta;

                agentPelvis.position = agentPosition;
                // The pelvis bone and the agent's own transform are both set to the same point.
                dragAgent.GetComponent<Rigidbody>().transform.position = agentPosition;

                // Squaring favours fast shaking. Twenty frames moving 0.75 units each add 20 ×
                // 0.5625 = 11.25, which passes the default of 10. A hundred frames of 0.1 units
                // add only 1.
                shakeProgress += delta.sqrMagnitude;
                if (shakeProgress > fireExtinguishedDist)
                {
                    // The sound plays only while the agent is still burning, but OnFire is cleared
                    // on every frame past the threshold.
                    if (dragAgent.GetComponent<FlammableScript>().OnFire)
                    {
                        AudioManager.Instance.PlayOneShot(SoundEffect.ShakingNoise);
                    }

                    dragAgent.GetComponent<FlammableScript>().OnFire = false;
                }
            }

            RaycastHit hit;
            // After a non-agent press, the first frame the cursor is over an agent rigidbody lands
            // the smack. hasStartedSmack then blocks repeats until release.
            if (isDownForSmack && !hasStartedSmack && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, AgentLayerMask) && hit.rigidbody)
            {
                AudioManager.Instance.PlayOneShot(SoundEffect.SlapSound);

                hasStartedSmack = true;
                Vector3 changeFactor = Camera.main.transform.right * (Input.GetAxis("Mouse X") * smackSpeed.x);
                Vector3 changeFactor2 = Camera.main.transform.up * (Input.GetAxis("Mouse Y") * smackSpeed.y);
                // The impulse is the scaled mouse motion plus a small lift, times 10. For example,
                // a Mouse X of 1 gives 100 along camera right plus 1 upward.
                Vector3 delta = changeFactor + changeFactor2 + Vector3.up * 0.1f;
                hit.rigidbody.AddForceAtPosition(delta * 10, hit.point, ForceMode.Impulse);
                // The smack target is kept for DelayedRagdoll, which copies it at once.
                smackAgent = hit.rigidbody.gameObject;
                StartCoroutine(DelayedRagdoll());
            }
        }
    }

    /// <summary>
    /// Calls RepairAction on the first GasValveInteraction in the Valve-layer hits, plays the
    /// ratchet sound and returns, so one click repairs at most one valve.
    /// </summary>
    void HandleWrenchTool()
    {
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), Mathf.Infinity,
                LayerMask.GetMask("Valve"));
            foreach (RaycastHit hit in hits)
            {
                if (hit.transform != null)
                {
                    GasValveInteraction valve = hit.transform.GetComponent<GasValveInteraction>();
                    if (valve != null)
                    {
                        valve.RepairAction();
                        AudioManager.Instance.PlayOneShot(SoundEffect.RatchetSound);
                        return;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Copies smackAgent before yielding, because a mouse release sets the field to null. After a
    /// 0.01 s wait it turns the agent's ragdoll on, then turns it off one second later.
    /// </summary>
    IEnumerator DelayedRagdoll()
    {
        GameObject localAgent = smackAgent;
        if (smackAgent)
        {
            yield return new WaitForSeconds(0.01f);
            localAgent.GetComponentInParent<AgentScript>().Ragdoll = true;
            yield return new WaitForSeconds(1f);
            localAgent.GetComponentInParent<AgentScript>().Ragdoll = false;
        }
    }
}

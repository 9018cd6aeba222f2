/*
 * Spawns the office agents and directs them, using static state that all instances share. Start
 * waits two frames, resets the shared lists and the death count, collects every traversable graph
 * node as a spawn point and spawns the opening agents. Update then counts down a timer. Each time
 * it runs out, one random living agent is told either to light a fire near itself or to go and
 * break a gas valve. Agents report their own deaths through AgentDeathCount, which replays the
 * counter animation on every assignment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AgentMastermind : MonoBehaviour
{
    [SerializeField]
    private GameObject[] agentObjectArray;

    [SerializeField]
    private static GameObject[] staticAgentObjectArray;

    [SerializeField]
    private int startSpawnAgents = 10;

    [SerializeField]
    private float flameTimer;

    private static List<AgentScript> activeAgents = new List<AgentScript>();

    private static List<Vector3> keyPositions = new List<Vector3>();

    [SerializeField]
    private Animator nonstaticDeathCounterController = null;
    private static Animator uiDeathCounterController = null;
    private static int agentDeathCount = 0;
    public static int AgentDeathCount {
        get => agentDeathCount;
        set {
            agentDeathCount = value;
            if (uiDeathCounterController != null)
            {
                uiDeathCounterController.Play("BaseLayer.DeathCounterIncrement");
            }
        }
    }

    public static void SpawnNewAgent(Vector3 pos)
    {
        // A pos of Vector3.zero means "pick a random traversable node", so an agent cannot be
        // asked to spawn exactly at the origin. The random branch needs Start to have filled
        // keyPositions and staticAgentObjectArray first.
        Vector3 spawnPos = Vector3.zero;

        if (pos != Vector3.zero)
        { 
            spawnPos = pos;
        }
        else { 
            spawnPos = FloorScript.Instance.Graph.Nodes[keyPositions[Random.Range(0, keyPositions.Count)]].Position;
        }

        spawnPos = FloorScript.Instance.Graph.GetTraversableGridLocationClosestTo(spawnPos, true).Position;

        GameObject obj = Instantiate(staticAgentObjectArray[Random.Range(0, staticAgentObjectArray.Length)], spawnPos, Quaternion.identity);
        activeAgents.Add(obj.GetComponent<AgentScript>());
    }

    IEnumerator Start()
    {
        // Two frames pass before setup so that other scene objects' Start methods, such as
        // cubicles removing graph nodes, have run before traversable nodes are collected.
        yield return null;
        yield return null;
        // The static lists outlive this component, so agents and key positions from an earlier run
        // are dropped here.
        activeAgents.Clear();
        keyPositions.Clear();
        uiDeathCounterController = nonstaticDeathCounterController;
        AgentDeathCount = 0;
        // Both bounds are 3, so the first command always comes 3 seconds after setup.
        flameTimer = Random.Range(3f, 3f);
        staticAgentObjectArray = agentObjectArray;

        foreach (Vector3 keyPos in FloorScript.Instance.Graph.Nodes.Keys)
        {
            if (FloorScript.Instance.Graph.Nodes[keyPos].Traversable)
            {
                keyPositions.Add(keyPos);
            }
        }

        if (FloorScript.Instance != null)
        { 
            for (int i = 0; i < startSpawnAgents; i++)
            {
                SpawnNewAgent(Vector3.zero);
            }
        }

    }

    private void Update()
    {
        flameTimer -= Time.deltaTime;
        if (flameTimer < 0)
        {
            // About 85% of expiries ignite a fire and set a wait of 6 to 18 seconds. The rest
            // break a valve and wait 12 to 18 seconds.
            if (Random.Range(0f, 1f) > 0.15f)
            {
                flameTimer = Random.Range(6f, 18f);
                CommandIgnite();
            }
            else { 
                CommandBreakValve();
                flameTimer = Random.Range(12f, 18f);
            }
        }
    }

    private void CommandIgnite()
    {
        // Destroyed or dead agents are gathered first and removed afterwards, because removing
        // from a List while enumerating it throws.
        List<AgentScript> deadAgents = new List<AgentScript>();

        foreach (AgentScript agent in activeAgents)
        {
            if (!agent || agent.IsDead)
            {
                deadAgents.Add(agent);
            }
        }

        foreach (AgentScript agent in deadAgents){
            activeAgents.Remove(agent);
        }

        if (activeAgents.Count > 0)
        {
            activeAgents[Random.Range(0, activeAgents.Count)].IgniteNearby();
        }
    }

    private void CommandBreakValve()
    {
        // Same pruning as CommandIgnite, so the chosen agent is alive.
        List<AgentScript> deadAgents = new List<AgentScript>();

        foreach (AgentScript agent in activeAgents)
        {
            if (!agent || agent.IsDead)
            {
                deadAgents.Add(agent);
            }
        }

        foreach (AgentScript agent in deadAgents)
        {
            activeAgents.Remove(agent);
        }

        if (activeAgents.Count > 0)
        {
            activeAgents[Random.Range(0, activeAgents.Count)].IdentifyBreakValve();
        }
    }
}

/*
 * Kills each agent whose collider enters this explosion's trigger.
 */
using UnityEngine;

public class ExplosionScript : MonoBehaviour
{
    #region Unity Functions
    void OnTriggerEnter(Collider other)
    {
        AgentScript agent = other.GetComponent<AgentScript>();

        if (agent)
        {
            agent.Kill();
        }
    }
    #endregion
}

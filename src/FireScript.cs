/*
 * Runs one fire. A free-standing fire claims the floor graph node nearest to it, or destroys
 * itself if that node already burns. It then tries three times, 1 to 3 seconds apart, to clone
 * itself onto a node chosen by the graph. Fires not parented under an agent add 1 to the OSHA
 * violation level and take it back in OnDestroy. Extinguish stops the spreading, plays an effect,
 * releases the node and destroys the fire.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class FireScript : MonoBehaviour
{
    #region Editor Fields
    [SerializeField] private GameObject extinguishEffect;
    #endregion

    #region Const Variables
    const float SECONDS_TO_SPREAD_MIN = 1f;
    const float SECONDS_TO_SPREAD_MAX = 3f;
    const float ViolationLevel = 1f;
    #endregion

    #region Member Variables
    private Coroutine myFireRoutine;
    private bool raisedViolationLevel;
    #endregion

    #region Unity Functions
    private void Start()
    {
        // Fires parented to a burning object neither claim nodes nor spread.
        if (transform == transform.root)
        {
            Node n = FloorScript.Instance.Graph.GetTraversableGridLocationClosestTo(transform.position, false);

            if (n.Fire != null)
            {
                Destroy(gameObject);
                return;
            }

            n.Fire = gameObject;

            myFireRoutine = StartCoroutine(SpawnNeighboringFire());
        }

        if (!GetComponentInParent<AgentScript>())
        {
            OSHA_Controller.ChangeCurrentViolationLevel(ViolationLevel);
            raisedViolationLevel = true;
        }
    }

    private IEnumerator SpawnNeighboringFire()
    {
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForSeconds(Random.Range(SECONDS_TO_SPREAD_MIN, SECONDS_TO_SPREAD_MAX));

            Node newNode = FloorScript.Instance.Graph.GetNodeForSpawningFire(transform.position);

            if (newNode != null)
            {
                if (!newNode.Fire)
                {
                    // The clone's position is set before the clone's own Start runs, so it claims
                    // the new node rather than this one.
                    Instantiate(gameObject).transform.position = newNode.Position;
                }
            }
        }
    }
    #endregion

    #region Public Functions
    public void Extinguish()
    {
        if (myFireRoutine != null)
        {
            StopCoroutine(myFireRoutine);
        }

        Instantiate(extinguishEffect, transform.position, Quaternion.identity);

        // The node is found by scanning all nodes for this GameObject.
        foreach (Node n in FloorScript.Instance.Graph.Nodes.Values)
        {
            if (n.Fire == gameObject)
            {
                n.Fire = null;
                break;
            }
        }

        Destroy(gameObject);
    }
    #endregion

    #region Cleanup
    private void OnDestroy()
    {
        // Only a fire that raised the violation level lowers it again.
        if (raisedViolationLevel)
        {
            OSHA_Controller.ChangeCurrentViolationLevel(-ViolationLevel);
        }
    }
    #endregion
}

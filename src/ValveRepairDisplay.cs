/*
 * Turns a repair reticle to the camera's facing and shrinks its fill as valve repair progresses.
 */
using UnityEngine;
using UnityEngine.UI;

public class ValveRepairDisplay : MonoBehaviour
{
    public Image repairReticle;

    public void UpdateRepairReticle(int currValveRep, int maxValveRep)
    {
        // The fill is 1 minus the repaired fraction, never below 0.025; for example, 3 of 4 gives
        // 0.25.
        repairReticle.fillAmount = 1 - Mathf.Min(0.975f, (float)currValveRep / maxValveRep);
    }

    // Update is called once per frame
    void Update()
    {
        transform.forward = Camera.main.transform.forward;
    }
}

/*
 * Makes an object burn. A Fire-tagged trigger, or a Smolder timeout, sets OnFire, which starts
 * BurnUp to step through fireLevels. Clearing OnFire stops burning, removes the flame and leaves
 * smoke, which relights the object after smolderTime unless it is removed first. Each real change
 * is raised on the static OnFireChange event that all flammables share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class FlammableScript : MonoBehaviour
{
    [SerializeField] private float burnTime;
    [SerializeField] private float smolderTime;
    [SerializeField] private GameObject smokePrefab;
    [SerializeField] protected GameObject[] fireLevels;
    protected GameObject fireObject;

    Coroutine burningCoroutine;

    public bool OnFire
    {
        // Reads true while a flame object exists. BurnUp creates the first flame before its first
        // yield, so this is true right after OnFire is set.
        get => fireObject;
        set
        {
            if (fireObject == value)
            {
                return;
            }

            if (value)
            {
                burningCoroutine = StartCoroutine(BurnUp());

                if (Smoke)
                {
                    Destroy(Smoke);
                }
            }
            else
            {
                if (burningCoroutine != null)
                {
                    StopCoroutine(burningCoroutine);
                }

                if (fireObject)
                {
                    Destroy(fireObject);
                }

                if (!Smoke)
                {
                    Debug.Log("smolder");
                    Smoke = Instantiate(smokePrefab, transform, false);
                    StartCoroutine(Smolder());
                }
            }

            OnFireChange.Invoke(transform, value);
        }
    }

    public GameObject Smoke { get; set; }

    /// <summary>
    /// An event of a Transform and a bool, where the transform represents the fire, and the bool being true for on, false otherwise.
    /// </summary>
    public static readonly FlameEvent OnFireChange = new FlameEvent();

    private void OnTriggerEnter(Collider other)
    {
        // A smoking object cannot be lit by contact; only its Smolder timer relights it.
        if (!OnFire && !Smoke && other.CompareTag("Fire"))
        {
            OnFire = true;
        }
    }


    protected virtual IEnumerator BurnUp()
    {
        foreach (GameObject flameState in fireLevels)
        {
            if (fireObject)
            {
                Destroy(fireObject);
            }

            fireObject = Instantiate(flameState, transform, false);

            // Each level lasts burnTime divided by the level count, so a burnTime of 9 with 3
            // levels gives 3 seconds each. The last flame stays after the loop ends.
            yield return new WaitForSeconds(burnTime / fireLevels.Length);
        }
    }

    private IEnumerator Smolder()
    {
        yield return new WaitForSeconds(smolderTime);

        if (Smoke)
        {
            OnFire = true;
        }
    }

    public class FlameEvent : UnityEvent<Transform, bool> { }
}

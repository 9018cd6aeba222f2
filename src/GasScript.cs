/*
 * A gas cloud that scales by 1 + expandSpeed × deltaTime each frame, so an expandSpeed of 0.5
 * grows it by about 65% per second. Touching Fire replaces it with an explosion three times its
 * size and fully repairs its valve. DisappateCloud makes it shrink twice as fast as it grew, until
 * its scale vector is under 0.5 long, and then destroys it.
 */
using UnityEngine;

public class GasScript : MonoBehaviour
{
    [SerializeField] private float expandSpeed;
    [SerializeField] private GameObject explosion;
    [SerializeField] public GasValveInteraction myInteractionSource;

    private bool isDisappating = false;
    private void Update()
    {
        transform.localScale *= 1 + (expandSpeed * Time.deltaTime);

        if (isDisappating)
        {
            if (transform.localScale.magnitude < .5f)
            {
                Destroy(this.gameObject);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Fire"))
        {
            explosion = Instantiate(explosion, transform.position, transform.rotation);
            explosion.transform.localScale = transform.localScale * 3;

            myInteractionSource.ValveFullRepair();
            Destroy(this.gameObject);
        }
    }

    public void DisappateCloud()
    {
        expandSpeed *= -2;
        isDisappating = true;
    }
}

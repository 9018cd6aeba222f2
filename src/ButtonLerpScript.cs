/*
 * Enlarges this UI element to 1.3 times its size and plays the assigned clip at 0.7 volume while
 * the cursor is over it, then restores unit scale on exit.
 */
using UnityEngine;
public class ButtonLerpScript : MonoBehaviour
{
    float buttonScale = 1.3f;
    RectTransform rect;
    public AudioClip clip;
    private AudioSource audioSource;

    // Start is called before the first frame update
    void Start()
    {
        rect = GetComponent<RectTransform>();
        audioSource = GetComponent<AudioSource>();
    }


    public void OnMouseOver()
    {
        rect.localScale = Vector3.one * buttonScale;
        audioSource.PlayOneShot(clip, 0.7F);
    }
    public void OnMouseExit()
    {
        rect.localScale = Vector3.one;
    }
}

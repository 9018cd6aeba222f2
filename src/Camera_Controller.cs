/*
 * Edge-scrolls the camera rig. Each LateUpdate reads the mouse position in viewport coordinates.
 * When it lies in a margin strip along a screen edge, the camera's parent moves along the
 * flattened camera axes and is then clamped to the floor graph's extent. Awake also confines the
 * cursor and starts the bell and the background music.
 */
using UnityEngine;

public class Camera_Controller : MonoBehaviour
{
    #region Editor Fields
    [SerializeField] private float cameraMovespeed = 30f;

    // It's [multiplied] x% of the game screen:
    [SerializeField] private float xScreenMargin = 0.15f;
    [SerializeField] private float yScreenMargin = 0.15f;
    [SerializeField] private float topIgnoreSectionMargin = 0.5f;
    [SerializeField] private LayerMask mouseInteractionMask;
    #endregion

    #region Unity Functions
    private void Awake()
    {
        Cursor.lockState = CursorLockMode.Confined;
        AudioManager.Instance.PlayOneShot(SoundEffect.Bell, 1f);
        AudioManager.Instance.ChangeBGM(Resources.Load<AudioClip>("Audio/BGM/LoopFinal"));
    }

    private void LateUpdate()
    {
        Vector3 direction = Vector3.zero;

        Vector3 forward = transform.forward;
        forward.y = 0; forward.Normalize();
        Vector3 right = transform.right;
        right.y = 0; right.Normalize();

        // Speed grows with depth into a margin. With a margin of 0.15 and x at 0.925, (0.925 −
        // 0.85) / 0.15 gives half speed.
        Vector3 screenPercentage = Camera.main.ScreenToViewportPoint(Input.mousePosition);

        if (screenPercentage.x >= 1f - xScreenMargin)
        {
            direction += right * Mathf.Clamp01((screenPercentage.x - (1f - xScreenMargin)) / xScreenMargin);
        }
        else if (screenPercentage.x <= xScreenMargin)
        {
            direction -= right * Mathf.Clamp01((xScreenMargin - screenPercentage.x) / xScreenMargin);
        }
        if (screenPercentage.y >= 1f - yScreenMargin)
        {
            // Only the outer ends of the top strip scroll forward. With topIgnoreSectionMargin at
            // 0.5, that means x at or beyond 0.75, or at or below 0.25.
            if (screenPercentage.x >= 1f - topIgnoreSectionMargin / 2f ||
                screenPercentage.x <= topIgnoreSectionMargin / 2f)
            {
                direction += forward * Mathf.Clamp01((screenPercentage.y - (1f - yScreenMargin)) / yScreenMargin);
            }
        }
        else if (screenPercentage.y <= yScreenMargin)
        {
            direction -= forward * Mathf.Clamp01((yScreenMargin - screenPercentage.y) / yScreenMargin);
        }


        Vector3 newCamPos = transform.parent.position;
        newCamPos += direction * Time.deltaTime * cameraMovespeed;
        // With a Size.x of 40, the rig's x stays between −20 and 18.
        newCamPos.x = Mathf.Clamp(newCamPos.x, -FloorScript.Instance.Graph.Size.x * .5f, FloorScript.Instance.Graph.Size.x * .45f);
        newCamPos.z = Mathf.Clamp(newCamPos.z, -FloorScript.Instance.Graph.Size.z * .5f, FloorScript.Instance.Graph.Size.z * .45f);
        transform.parent.position = newCamPos;
    }
    #endregion
}

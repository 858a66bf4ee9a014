/*
 * Shifts the child camera toward the mouse cursor each frame, easing it toward an offset and back
 * to its starting local position. Awake caches the camera and its starting x/y; Update then
 * recomputes the offset from the cursor's place relative to screen centre. The z coordinate is
 * never changed.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    /// <summary>
    /// Maximum offset per axis, reached when the cursor is at a screen edge.
    /// </summary>
    public Vector2 cameraOffsetAmount = new(0.0f, 0.0f);

    private Camera playerCamera;
    private Transform cameraTransform;
    private Vector2 initialCameraPosition;

    /// <summary>
    /// Current eased offset, carried between frames so movement stays smooth.
    /// </summary>
    private Vector2 smoothDeltaPosition;
    public float cameraOffsetSpeed = 5f;

    private void Awake()
    {
        playerCamera = GetComponentInChildren<Camera>();
        cameraTransform = playerCamera.transform;
        initialCameraPosition = new Vector2(cameraTransform.localPosition.x, cameraTransform.localPosition.y);
        smoothDeltaPosition = Vector2.zero;
    }

    private void Update()
    {
        UpdateCameraPosition();
    }

    private void UpdateCameraPosition()
    {
        Vector2 mousePosition = Input.mousePosition;        
        Vector2 screenCenter = new(Screen.width / 2f, Screen.height / 2f);

        Vector2 deltaFromCenter = mousePosition - screenCenter;
        // Each axis is scaled to about -1..1 while the cursor is on screen: on a 1920-wide screen,
        // a cursor at x 1920 gives (1920-960)/960 = 1.
        Vector2 normalizedDelta = new(deltaFromCenter.x / (Screen.width / 2f), deltaFromCenter.y / (Screen.height / 2f));

        // Dead zone: a length of 0.1 or less (squared 0.01) counts as centred and eases the camera
        // back home.
        if (normalizedDelta.sqrMagnitude > 0.01f)
        {
            // Component-wise product, so each axis uses its own maximum offset.
            Vector2 targetOffset = normalizedDelta * cameraOffsetAmount;
            // The blend factor depends on frame time: at 60 fps with speed 5, each frame covers
            // about 8% of the remaining gap.
            smoothDeltaPosition = Vector2.Lerp(smoothDeltaPosition, targetOffset, Time.deltaTime * cameraOffsetSpeed);
        }
        else
        {
            smoothDeltaPosition = Vector2.Lerp(smoothDeltaPosition, Vector2.zero, Time.deltaTime * cameraOffsetSpeed);
        }

        cameraTransform.localPosition = new Vector3(initialCameraPosition.x + smoothDeltaPosition.x, initialCameraPosition.y + smoothDeltaPosition.y, cameraTransform.localPosition.z);
    }
}

/*
 * Drives one dancer inside its group: it steps by one collider size, keeps the sprite and its
 * child arrow sorted by world height, and turns the sprite purple to mark the player's next
 * target. Initialize must run first; until then Update and LateUpdate do nothing. A move happens
 * in two stages. SetNextMove stores an offset, tints the arrow through its material and sets the
 * animator direction. ApplyPendingMove then adds the offset to targetPosition. MoveDancer walks
 * toward that target only while mustMove is true, a flag this class itself only clears. Die plays
 * the kill sound and destroys the object.
 */
using UnityEngine;

public class Dancer : MonoBehaviour
{
    private bool initialized = false;
    [Header("Debug")]
    public Vector2 targetPosition;
    public Vector2 targetOffset;
    /// <summary>
    /// Offset staged by SetNextMove, in parent-local units, until ApplyPendingMove consumes it.
    /// </summary>
    public Vector2 pendingMoveOffset;
    public bool mustMove;
    private float moveSpeed = 5f;
    private Animator animator;
    private Transform arrow;
    public Material arrowMaterial;
    /// <summary>
    /// Shared by all dancers: each Initialize lowers it by one, so every newer dancer gets a
    /// smaller z.
    /// </summary>
    private static int zIndice;
    private SpriteRenderer spriteRenderer;
    private Color defaultColor = Color.lightPink;
    private Color targetColor = Color.purple;

    public bool isNextTarget = false; // Flag to indicate if this dancer is the next target for the player

    // Collider of the dancer
    public BoxCollider2D dancerCollider { get; private set; }
    public BoxCollider2D dancerGroupCollider { get; private set; }
    public DancerGroup dancerGroup { get; private set; }

    void LateUpdate()
    {
        if (!initialized) return;
        if (spriteRenderer == null)
            spriteRenderer = GetComponent<SpriteRenderer>();

        if (spriteRenderer != null)
        {
            // Sorting comes from world y; the arrow is placed one order above so it always draws
            // over its own dancer.
            int baseSortingOrder = Utilities.GetSortingOrderFromWorldY(transform.position.y);
            spriteRenderer.sortingOrder = baseSortingOrder;

            if (arrow != null)
            {
                SpriteRenderer arrowSpriteRenderer = arrow.GetComponent<SpriteRenderer>();
                if (arrowSpriteRenderer != null)
                {
                    arrowSpriteRenderer.sortingOrder = baseSortingOrder + 1;
                }
            }
        }
    }

    public void Initialize(DancerGroup _dancerGroup, Vector2 initialPosition)
    {
        dancerCollider = GetComponent<BoxCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        dancerGroup = _dancerGroup;
        dancerGroupCollider = _dancerGroup.groupCollider;

        transform.position = initialPosition;
        // The target is read back in parent space because MoveDancer moves localPosition.
        targetPosition = transform.localPosition;
        mustMove = false;
        spriteRenderer.color = defaultColor;
        // The first child is used as the direction arrow and is shown on initialization.
        arrow = transform.GetChild(0);
        arrow.gameObject.SetActive(true);
        SpriteRenderer arrowSpriteRenderer = arrow.GetComponent<SpriteRenderer>();
        // Reading .material gives this renderer its own material instance, so setting one dancer's
        // arrow direction leaves the others unchanged.
        arrowMaterial = arrowSpriteRenderer.material;
        animator = GetComponent<Animator>();
        zIndice--;
        transform.position = new Vector3(transform.position.x, transform.position.y, zIndice);

        initialized = true;
    }

    public void Update()
    {
        if (!initialized) return;
        MoveDancer();
    }

    void MoveDancer()
    {
        // If the dancer shouldn't move, don't update position
        if (!mustMove)
            return;

        animator.SetBool("isMoving", true);
        // moveSpeed is in local units per second, so one 1.2-unit step takes about 0.24 s.
        transform.localPosition = Vector2.MoveTowards(transform.localPosition, targetPosition, Time.deltaTime * moveSpeed);

        // Movement stops within 0.1 units of the target without snapping onto it.
        if (Vector2.Distance(transform.localPosition, targetPosition) < 0.1f)
        {
            // Arrived at target
            animator.SetBool("isMoving", false);
            mustMove = false;
        }
    }

    public void SetNextMove(DanceMove danceMove)
    {
        // Change the color of the arrow based on the direction
        ArrowMaterialChange(danceMove);

        switch (danceMove)
        {
            case DanceMove.Up:
                // Steps use the collider's world-space bounds, e.g. a 1.2-unit-tall collider
                // moving Up stages (0, 1.2).
                pendingMoveOffset = Vector2.up * dancerCollider.bounds.size.y;
                animator.SetFloat("moveY", 1);
                animator.SetFloat("moveX", 0);
                break;
            case DanceMove.Down:
                pendingMoveOffset = Vector2.down * dancerCollider.bounds.size.y;
                animator.SetFloat("moveY", -1);
                animator.SetFloat("moveX", 0);
                break;
            case DanceMove.Left:
                pendingMoveOffset = Vector2.left * dancerCollider.bounds.size.x;
                animator.SetFloat("moveX", -1);
                animator.SetFloat("moveY", 0);
                break;
            case DanceMove.Right:
                pendingMoveOffset = Vector2.right * dancerCollider.bounds.size.x;
                animator.SetFloat("moveX", 1);
                animator.SetFloat("moveY", 0);
                break;
            // Unlisted moves leave the previously staged offset and animator direction as they
            // were.
            default:
                break;
        }
    }

    public void ApplyPendingMove()
    {
        // Offsets accumulate into targetPosition; a second call without a new SetNextMove adds
        // zero.
        targetPosition += pendingMoveOffset;
        pendingMoveOffset = Vector2.zero;
    }

    void ArrowMaterialChange(DanceMove danceMove)
    {

        if (arrowMaterial != null)
        {
            // The shader receives the DanceMove enum's numeric value as the direction.
            arrowMaterial.SetFloat("_DIRECTION", (float)danceMove);
            Debug.Log($"Arrow direction set to {(float)danceMove}, material: {arrowMaterial.name}");
        }
        else
        {
            Debug.LogError("arrowMaterial is null!");
        }
    }

    public void SetTarget()
    {
        // Nothing in this class clears the flag or restores defaultColor.
        isNextTarget = true;
        spriteRenderer.color = targetColor;
    }

    public void Die()
    {
        // Play kill target sound
        AudioManager.Instance.PlayKillTarget();

        // Destroy this dancer
        Destroy(gameObject);
    }
}

/*
 * Player on the dance grid. Each directional input moves the player one body-size step, kept
 * inside the group's box. The input is graded by AudioManager's current action window, and only
 * one move counts per beat window. Moves that match the group's currentMove are recorded for
 * precision and add dash charge. A dash spends charge, eases the player onto a randomly chosen
 * target dancer and kills it. When the last dancer dies, onLastDancerKilled fires. Update picks a
 * target, walks toward targetPosition and then advances any dash, in that order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(SpriteRenderer))]
public class PlayerController : Singleton<PlayerController>
{
    [Header("Database")]
    [SerializeField] private SkillDatabase skillDatabase;

    private InputAction moveAction;
    private InputAction dashAction;
    private Vector2 targetPosition;
    private float height;
    private float width;
    private Animator animator;
    private bool isDashing = false;
    private float moveSpeed = 5f;
    private Vector2 dashTargetPosition;
    private Vector2 dashStartPosition;
    private float dashProgress;
    private DancerGroup currentGroup;
    private SpriteRenderer spriteRenderer;
    private Dancer dancerToKill = null;
    /// <summary>
    /// The same list object as the group's dancers, so removals here also drop dancers from the
    /// group.
    /// </summary>
    private List<Dancer> remainingDancers;
    private BoxCollider2D playerCollider;
    private float dashCharge = 0f;
    private bool hasMovedThisBeat = false;
    private int ennemyKilled;
    /// <summary>
    /// Slot 0 counts misses and wrong moves; slots 1 to 3 are indexed by the window's offset from
    /// ActionWindow.Wrong.
    /// </summary>
    private readonly List<int> precisionRecords = new(4) { 0, 0, 0, 0 };

    public static event UnityAction<ActionWindow> onPlayerMove;
    public static event UnityAction onPlayerDash;
    public static event UnityAction onLastDancerKilled;
    public static event UnityAction<Dancer> onTargetChanged;

    public int GetEnnemyKilled() { return ennemyKilled; }
    /// <summary>
    /// Weights slots 1, 2 and 3 at 0.5, 0.8 and 3 and divides by 3·total, so slot 3 is worth 1.
    /// Counts [1,0,0,3] give 9/12 = 0.75. With no records the result is 0.
    /// </summary>
    public float GetPrecision01()
    {
        int total = 0;
        foreach (int count in precisionRecords) { total += count; }
        return total == 0 ? 0 : (precisionRecords[1] * 0.5f + precisionRecords[2] * 0.8f + 3 * precisionRecords[3]) / (3f * total);
    }

    private DashSkillData DashData => skillDatabase?.dashSkill;
    private float DashDuration => DashData?.dashDuration ?? 0.5f;
    private float DashCost => DashData?.dashCost ?? 3f;

    /// <summary>
    /// The database reference must be set, dashes must be enabled, no dash may be running, and the
    /// charge must be at least the cost.
    /// </summary>
    public bool CanDash() => skillDatabase && skillDatabase.dashEnabled && !isDashing && dashCharge >= DashCost;

    /// <summary>
    /// Input actions are looked up in Awake because OnEnable subscribes to them right after.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        moveAction = InputSystem.actions.FindAction("Move");
        dashAction = InputSystem.actions.FindAction("Dash");
    }

    void OnEnable()
    {
        moveAction.performed += OnMovePerformed;
        dashAction.performed += OnDashPerformed;
        AudioManager.OnBeatWindowChanged += OnBeatWindowChanged;
    }

    void OnDisable()
    {
        moveAction.performed -= OnMovePerformed;
        dashAction.performed -= OnDashPerformed;
        AudioManager.OnBeatWindowChanged -= OnBeatWindowChanged;
    }

    /// <summary>
    /// Fires at each window change: a Miss is reported if the player made no move in the window
    /// that just ended, and the flag is then reset for the next.
    /// </summary>
    private void OnBeatWindowChanged(int beat)
    {
        if (!hasMovedThisBeat)
        {
            onPlayerMove?.Invoke(ActionWindow.Miss);
        }
        hasMovedThisBeat = false;
    }

    private void Start()
    {   
        playerCollider = GetComponent<BoxCollider2D>();
        dashCharge = DashData?.startingCharge ?? 0f;
        spriteRenderer = GetComponent<SpriteRenderer>();
        // The collider's size sets the step length and the margin kept from the group's edges.
        height = playerCollider.bounds.size.y;
        width = playerCollider.bounds.size.x;
        animator = GetComponent<Animator>();
        targetPosition = transform.position;

        currentGroup = GroupManager.Instance.dancerGroup;
        remainingDancers = currentGroup.dancers;
    }

    void Update()
    {
        if (dancerToKill == null && remainingDancers.Count > 0)
        {
            SetDancerToKill();
        }
        MovePlayer();
        UpdateDash();
    }

    private void LateUpdate()
    {
        // Runs after movement so draw order matches the final height on screen.
        spriteRenderer.sortingOrder = Utilities.GetSortingOrderFromWorldY(transform.position.y);
    }

    private void OnMovePerformed(InputAction.CallbackContext context)
    {
        Vector2 inputVector = context.ReadValue<Vector2>();

        if (inputVector == Vector2.zero) return;

        Vector2 direction;
        DanceMove selectedMove;

        // The dominant axis wins, and ties go horizontal: input (0.7, 0.7) gives Right.
        if (Mathf.Abs(inputVector.y) > Mathf.Abs(inputVector.x))
        {
            if (inputVector.y > 0)
            {
                selectedMove = DanceMove.Up;
                direction = Vector2.up;
                animator.SetFloat("moveY", 1f);
                animator.SetFloat("moveX", 0f);
            }
            else
            {
                selectedMove = DanceMove.Down;
                direction = Vector2.down;
                animator.SetFloat("moveY", -1f);
                animator.SetFloat("moveX", 0f);
            }
        }
        else
        {
            if (inputVector.x < 0)
            {
                selectedMove = DanceMove.Left;
                direction = Vector2.left;
                animator.SetFloat("moveX", -1f);
                animator.SetFloat("moveY", 0f);
            }
            else
            {
                selectedMove = DanceMove.Right;
                direction = Vector2.right;
                animator.SetFloat("moveX", 1f);
                animator.SetFloat("moveY", 0f);
            }
        }

        ProcessDanceMove(selectedMove, direction);
    }

    private void ProcessDanceMove(DanceMove selectedMove, Vector2 inputDirection)
    {
        // The flag is set before grading, so even a missed or wrong input uses up this beat's
        // move.
        if (hasMovedThisBeat) return;
        hasMovedThisBeat = true;
        targetPosition = (Vector2)transform.position + inputDirection * new Vector2(width, height);

        // A step that would bring the player's centre within half a body of the box edge is
        // cancelled: with width 1, box min x 0 and position x 0.8, moving left gives -0.2, which
        // is under 0.5, so the player stays.
        if (targetPosition.x < currentGroup.groupCollider.bounds.min.x + width / 2 ||
            targetPosition.x > currentGroup.groupCollider.bounds.max.x - width / 2 ||
            targetPosition.y < currentGroup.groupCollider.bounds.min.y + height / 2 ||
            targetPosition.y > currentGroup.groupCollider.bounds.max.y - height / 2)
        {
            targetPosition = transform.position;
        }
        ActionWindow window = AudioManager.Instance.GetCurrentWindow();

        if (window == ActionWindow.Miss)
        {
            onPlayerMove?.Invoke(window);
            precisionRecords[0]++;
            return;
        }

        if (selectedMove == currentGroup.currentMove)
        {
            onPlayerMove?.Invoke(window);
            // Enum subtraction yields the slot index in precisionRecords.
            precisionRecords[window - ActionWindow.Wrong]++;
            if (skillDatabase && skillDatabase.dashEnabled)
            {
                switch (window)
                {
                    case ActionWindow.Perfect:
                        dashCharge += DashData?.perfectChargeGain ?? 3f;
                        break;
                    case ActionWindow.Good:
                        dashCharge += DashData?.goodChargeGain ?? 2f;
                        break;
                    case ActionWindow.Bad:
                        dashCharge += DashData?.badChargeGain ?? 1f;
                        break;
                }

                // The comparison is against a nullable value, so it is false when there is no dash
                // data. Otherwise the event fires after every gain that leaves the charge at or
                // above the cost.
                if (dashCharge >= DashData?.dashCost)
                {
                    onPlayerDash?.Invoke();
                }
            }
        }
        else
        {
            onPlayerMove?.Invoke(ActionWindow.Wrong);
            precisionRecords[0]++;
        }
    }

    private void OnDashPerformed(InputAction.CallbackContext context)
    {
        TryDash();
    }

    /// <summary>
    /// Stores start and end points, so the dash goes to where the target stood when the dash began.
    /// </summary>
    private void TryDash()
    {
        if (!CanDash()) return;

        isDashing = true;
        dashCharge -= DashCost;
        dashProgress = 0f;
        dashStartPosition = transform.position;
        dashTargetPosition = GetDashTargetPosition();
        animator.SetTrigger("dash");
        AudioManager.Instance.PlayDash();
    }

    private void MovePlayer()
    {
        // Walks at moveSpeed units per second and snaps once within 0.1 units.
        transform.position = Vector2.MoveTowards(transform.position, targetPosition, Time.deltaTime * moveSpeed);

        if (Vector2.Distance(transform.position, targetPosition) < 0.1f)
        {
            animator.SetBool("isMoving", false);
            animator.SetFloat("moveX", 0f);
            animator.SetFloat("moveY", 0f);
            targetPosition = transform.position;
        }
        else
        {
            animator.SetBool("isMoving", true);
        }
    }

    private void UpdateDash()
    {
        if (!isDashing) return;

        // Progress goes from 0 to 1 over DashDuration seconds: with 0.5 s at 60 fps, that is about
        // 30 frames.
        dashProgress += Time.deltaTime / DashDuration;
        transform.position = Utilities.EaseLerp(dashStartPosition, dashTargetPosition, dashProgress, Utilities.EaseOutBack);

        if (dashProgress >= 1f)
        {
            isDashing = false;
            dashProgress = 0f;
            transform.position = dashTargetPosition;
            // Resetting targetPosition stops MovePlayer from pulling the player back to the
            // pre-dash spot.
            targetPosition = dashTargetPosition;
            KillDancer();
        }
    }

    private void KillDancer()
    {
        if (dancerToKill != null)
        {
            ennemyKilled++;
            dancerToKill.Die();
            remainingDancers.Remove(dancerToKill);
            if (remainingDancers.Count > 0)
            {
                SetDancerToKill();
            }
            else
            {
                onLastDancerKilled?.Invoke();
            }
        }
    }

    private Vector2 GetDashTargetPosition()
    {
        // With no target, the dash ends where it started.
        if (dancerToKill == null) return transform.position;
        return dancerToKill.transform.position;
    }

    /// <summary>
    /// Picks a random remaining dancer, calls its SetTarget and raises onTargetChanged.
    /// </summary>
    private void SetDancerToKill()
    {
        if (remainingDancers.Count == 0)
        {
            dancerToKill = null;
            return;
        }

        int randomIndex = Random.Range(0, remainingDancers.Count);
        dancerToKill = remainingDancers[randomIndex];
        dancerToKill.SetTarget();
        onTargetChanged?.Invoke(dancerToKill);
    }
}

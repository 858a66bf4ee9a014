/*
 * Spawns a group's dancers inside its box collider and, driven by AudioManager beat events, picks
 * and broadcasts their shared dance move. On each prepare event the next move is chosen to push
 * back the dancer whose target spills furthest out of the box, or picked at random if none spills.
 * On action beats that move becomes currentMove, which PlayerController compares with the player's
 * input. On each triggered beat every dancer is told to apply its pending move. Initialize must
 * run first, since every handler walks the dancers list.
 */
using System.Collections.Generic;
using UnityEngine;

public class DancerGroup : MonoBehaviour
{
    /// <summary>
    /// Set in Initialize; it marks the area dancers should stay inside.
    /// </summary>
    public BoxCollider2D groupCollider { get; private set; }

    [Header("Debug")]
    public List<Dancer> dancers;
    public DanceMove currentMove;
    /// <summary>
    /// Chosen by SetNextMove and promoted to currentMove on action beats.
    /// </summary>
    public DanceMove nextMove;
    private bool initialized;

    private void OnEnable()
    {
        AudioManager.OnPrepareNextMove += SetNextMove;
        AudioManager.OnBeatTriggered += GoForMove;
        AudioManager.OnBeatWindowChanged += OnBeatWindowChanged;
    }

    private void OnDisable()
    {
        AudioManager.OnPrepareNextMove -= SetNextMove;
        AudioManager.OnBeatTriggered -= GoForMove;
        AudioManager.OnBeatWindowChanged -= OnBeatWindowChanged;
    }

    private void OnBeatWindowChanged(int beatInPhrase)
    {
        AudioManager audio = AudioManager.Instance;
        if (audio == null) return;
        // Ignores a missing manager, a missing beat table or a beat index outside it.
        if (audio.activeActionBeats == null || beatInPhrase < 0 || beatInPhrase >= audio.activeActionBeats.Length) return;
        bool isActionBeat = audio.activeActionBeats[beatInPhrase];
        if (isActionBeat)
        {
            currentMove = nextMove;
        }
    }

    /// <summary>
    /// Builds the dancers from GroupManager's prefab as children of this group, then picks their
    /// first move.
    /// </summary>
    public void Initialize(int numberOfDancers)
    {
        groupCollider = GetComponentInChildren<BoxCollider2D>();
        dancers = new(numberOfDancers);

        for (int i = 0; i < numberOfDancers; i++)
        {
            GameObject dancerPrefab = GroupManager.Instance.dancerPrefab;
            GameObject dancer = Instantiate(dancerPrefab, transform);
            Dancer dancerScript = dancer.GetComponent<Dancer>();

            // The spawn area is the central 70% of the box's width and 50% of its height: with
            // centre x 0 and x extent 5, x falls in [-3.5, 3.5].
            Vector2 randomPosition = new(Random.Range(groupCollider.bounds.center.x - groupCollider.bounds.extents.x * 0.7f, groupCollider.bounds.center.x + groupCollider.bounds.extents.x * 0.7f),
            Random.Range(groupCollider.bounds.center.y - groupCollider.bounds.extents.y * 0.5f, groupCollider.bounds.center.y + groupCollider.bounds.extents.y * 0.5f));

            dancerScript.Initialize(this, randomPosition);
            dancers.Add(dancerScript);
        }

        initialized = true;

        SetNextMove(0);
    }

    /// <summary>
    /// Collects each side's largest overhang across all dancers. The largest overall picks the move
    /// toward the opposite side. For example, overhangs of 0.3 on the left and 0.5 on top give
    /// Down. Ties resolve in the order left, right, bottom, top.
    /// </summary>
    private void SetNextMove(int beatIndex)
    {
        float xMinOutMax = 0;
        float xMaxOutMax = 0;
        float yMinOutMax = 0;
        float yMaxOutMax = 0;

        dancers.ForEach(dancer =>
        {
            Vector4 outOfBound = GetOutOfBoundsValues(dancer);
            xMinOutMax = Mathf.Max(xMinOutMax, outOfBound.x);
            xMaxOutMax = Mathf.Max(xMaxOutMax, outOfBound.y);
            yMinOutMax = Mathf.Max(yMinOutMax, outOfBound.z);
            yMaxOutMax = Mathf.Max(yMaxOutMax, outOfBound.w);
        });

        float maxOutOfBound = Mathf.Max(xMinOutMax, xMaxOutMax, yMinOutMax, yMaxOutMax);

        if (maxOutOfBound > 0)
        {
            if (xMinOutMax == maxOutOfBound)
            {
                nextMove = DanceMove.Right;
            }
            else if (xMaxOutMax == maxOutOfBound)
            {
                nextMove = DanceMove.Left;
            }
            else if (yMinOutMax == maxOutOfBound)
            {
                nextMove = DanceMove.Up;
            }
            else if (yMaxOutMax == maxOutOfBound)
            {
                nextMove = DanceMove.Down;
            }
        }
        else
        {
            // Integer Random.Range excludes its upper bound, so the cast covers the enum values 0
            // to 3.
            nextMove = (DanceMove)Random.Range(0, 4);
        }

        // Every dancer receives the same move.
        dancers.ForEach(dancer => { dancer.SetNextMove(nextMove); });
    }

    /// <summary>
    /// Treats the dancer's targetPosition as local to this group and returns how far its collider
    /// rectangle would stick out past the box on the left, right, bottom and top. Each value is
    /// zero when that side is inside.
    /// </summary>
    private Vector4 GetOutOfBoundsValues(Dancer dancer)
    {
        Vector2 halfSize = dancer.dancerCollider.size * 0.5f;
        Vector2 center = transform.TransformPoint(dancer.targetPosition);
        Vector2 min = center - halfSize;
        Vector2 max = center + halfSize;

        return new Vector4
        (
            Mathf.Max(groupCollider.bounds.min.x - min.x, 0),
            Mathf.Max(max.x - groupCollider.bounds.max.x, 0),
            Mathf.Max(groupCollider.bounds.min.y - min.y, 0),
            Mathf.Max(max.y - groupCollider.bounds.max.y, 0)
        );
    }

    public DanceMove GetNextMove()
    {
        return nextMove;
    }

    /// <summary>
    /// Called on each triggered beat; applies pending moves and flags every dancer to move.
    /// </summary>
    private void GoForMove(int beatIndex)
    {
        dancers.ForEach(dancer =>
        {
            dancer.ApplyPendingMove();
            dancer.mustMove = true;
        });
    }

    void OnDrawGizmos()
    {
        // Falls back to a lookup when Initialize has not run, as in the editor.
        BoxCollider2D collider = groupCollider != null ? groupCollider : GetComponentInChildren<BoxCollider2D>();
        if (collider != null)
        {
            Gizmos.DrawWireCube(collider.bounds.center, collider.bounds.size);
        }
    }
}

/*
 * Creates the scene's single dancer group when the singleton wakes, so the group exists before
 * PlayerController.Start reads it.
 */
using UnityEngine;

public class GroupManager : Singleton<GroupManager>
{
    public GameObject dancerPrefab;

    public DancerGroup dancerGroup { get; private set; }

    [SerializeField] private Vector2 dancerPerGroup = new(4, 10);

    protected override void Awake()
    {
        base.Awake();
        PopulateDancerGroups();
    }

    private void PopulateDancerGroups()
    {
        // The first child must carry a DancerGroup.
        dancerGroup = transform.GetChild(0).GetComponent<DancerGroup>();
        // The integer Random.Range excludes its maximum, so (4, 10) gives 4 to 9 dancers.
        int numberOfDancers = Random.Range((int)dancerPerGroup.x, (int)dancerPerGroup.y);
        dancerGroup.Initialize(numberOfDancers);
    }
}

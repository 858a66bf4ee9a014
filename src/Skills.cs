/*
 * Keeps a queue of randomly drawn skills whose front entry charges up with each beat. Progress
 * gains skillProgressPerBeat per beat; it can be used from 1 up to (not including) 2, and expires
 * at 2. With 0.25 per beat, that is 4 beats to become usable and 4 more to expire. Using or
 * expiring the front skill removes it, resets progress and draws a new one, so the queue keeps its
 * length while the pool has skills. Each change is announced through static events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class Skills : MonoBehaviour
{
    [Header("Database")]
    [SerializeField] private SkillDatabase database;

    [Header("Settings")]
    [SerializeField] private int queueSize = 3;
    [SerializeField] private float skillProgressPerBeat = 0.25f;

    private List<SkillData> skillQueue = new();
    private float currentProgress = 0f;

    private InputAction skillInputAction;

    public static event Action<SkillData> OnSkillAdded;
    public static event Action<float> OnSkillProgressChanged;
    public static event Action OnSkillExpired;
    public static event Action<SkillData> OnSkillConsumed;

    private SkillData CurrentSkill => skillQueue.Count > 0 ? skillQueue[0] : null;
    /// <summary>
    /// Usable only in the half-open range [1, 2).
    /// </summary>
    private bool IsActivable => currentProgress >= 1f && currentProgress < 2f;

    void Awake()
    {
        skillInputAction = InputSystem.actions.FindAction("UseSkill");
    }

    void OnEnable()
    {
        AudioManager.OnBeatTriggered += OnBeat;
        skillInputAction.performed += OnSkillPerformed;
    }

    void OnDisable()
    {
        AudioManager.OnBeatTriggered -= OnBeat;
        skillInputAction.performed -= OnSkillPerformed;
    }

    private void OnSkillPerformed(InputAction.CallbackContext context)
    {
        if (!database || !database.skillsEnabled) return;
        TryConsumeSkill();
    }

    void Start()
    {
        // When skills are disabled the queue stays empty, which makes AddProgress do nothing.
        if (!database || !database.skillsEnabled) return;

        for (int i = 0; i < queueSize; i++)
        {
            AddRandomSkill();
        }
    }

    private void OnBeat(int beatIdx)
    {
        if (!database || !database.skillsEnabled) return;
        AddProgress(skillProgressPerBeat);
    }

    public void AddProgress(float amount)
    {
        if (skillQueue.Count == 0) return;

        // Clamped so a negative amount cannot drop below 0 and a large one stops at 2.
        currentProgress = Mathf.Clamp(currentProgress + amount, 0f, 2f);
        OnSkillProgressChanged?.Invoke(currentProgress);

        if (currentProgress >= 2f)
        {
            ExpireCurrentSkill();
        }
    }

    /// <summary>
    /// Returns false outside the usable range; on success it reports the consumed skill before the
    /// queue moves on.
    /// </summary>
    public bool TryConsumeSkill()
    {
        if (!IsActivable) return false;

        SkillData consumedSkill = CurrentSkill;
        OnSkillConsumed?.Invoke(consumedSkill);

        CycleToNextSkill();
        return true;
    }

    private void ExpireCurrentSkill()
    {
        OnSkillExpired?.Invoke();
        CycleToNextSkill();
    }

    private void CycleToNextSkill()
    {
        if (skillQueue.Count == 0) return;

        skillQueue.RemoveAt(0);
        currentProgress = 0f;
        OnSkillProgressChanged?.Invoke(currentProgress);

        AddRandomSkill();
    }

    private void AddRandomSkill()
    {
        if (database == null || database.skills.Count == 0)
        {
            return;
        }

        // Draws with replacement, so the queue can hold the same skill more than once.
        int randomIndex = UnityEngine.Random.Range(0, database.skills.Count);
        SkillData randomSkill = database.skills[randomIndex];
        skillQueue.Add(randomSkill);
        OnSkillAdded?.Invoke(randomSkill);
    }
}

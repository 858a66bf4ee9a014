/*
 * Debug helper that holds gizmo toggles and collects timing data about the beat. When its
 * game-speed slider changes, it sets Time.timeScale and the music pitch together. It pushes
 * waveform settings to AudioManager on start and on inspector edits. On each space press it
 * records the current action window and how long after the last beat it came. It also logs the
 * real time and index of prepare and beat events, along with the upcoming move's direction.
 * Without an AudioManager reference it neither subscribes to events nor updates.
 */
using UnityEngine;

public class Debugger : MonoBehaviour
{
    [Header("Gizmos Toggles")]
    [SerializeField] private bool showTimeline = true;
    [SerializeField] private bool showSpectrum = true;
    [SerializeField] private bool showDebugStatus = true;
    [SerializeField] private bool showInputFeedback = true;
    [SerializeField] private bool showBeatEvents = true;
    [SerializeField] private bool showUISkills = true;
    [SerializeField] private bool showDashSkill = true;
    [SerializeField] private bool showTempoMeterPreview = true;
    [SerializeField] private float tempoMeterPreviewBpm = 120f;

    [Header("UI Skills Gizmos")]
    [SerializeField] private int gizmoSkillCount = 3;

    [Header("Timeline Settings")]
    [SerializeField, Range(1f, 20f)] private float spectrumScale = 5f;
    [SerializeField, Range(32, 512)] private int waveformBars = 128;
    [SerializeField, Range(0.01f, 1f)] private float waveformSmoothing = 0.3f;
    [SerializeField] private bool animateTempoMeterPreview = false;

    [Header("Time Control")]
    [SerializeField, Range(0.1f, 2f)] private float gameSpeed = 1f;
    private float lastGameSpeed = 1f;

    [Header("References")]
    [SerializeField] private AudioManager audioManager;
    [SerializeField] private UISkillsList uiSkillsList;
    [SerializeField] private UITempoMeter uiTempoMeter;
    [SerializeField] private SkillDatabase skillDatabase;

    private const float DisplayDuration = 0.5f;
    private const float GizmoSize = 0.5f;

    private ActionWindow lastInputWindow;
    private float lastInputTime = -10f;
    private float lastInputOffsetMs;
    private float lastBeatTime = -10f;
    private int lastBeatIndex;

    /// <summary>
    /// Indexed by the integer value of a DanceMove, in step with directionNames.
    /// </summary>
    private readonly Vector3[] directions = { Vector3.forward, Vector3.back, Vector3.left, Vector3.right };
    private readonly string[] directionNames = { "^", "v", "<", ">" };

    private Vector3 prepareDirection;
    private float prepareStartTime = -10f;
    private float prepareEndTime = -10f;
    private int prepareBeatIndex;
    private int currentDirectionIndex;

    void Start()
    {
        // Subscriptions happen only when a manager is set, and OnDestroy checks the same condition
        // before removing them.
        if (!audioManager) return;

        AudioManager.OnPrepareNextMove += OnPrepareNextMove;
        AudioManager.OnBeatTriggered += OnBeatTriggered;

        ApplyWaveformSettings();
    }

    void OnDestroy()
    {
        if (!audioManager) return;

        AudioManager.OnPrepareNextMove -= OnPrepareNextMove;
        AudioManager.OnBeatTriggered -= OnBeatTriggered;
    }

    /// <summary>
    /// Runs when inspector values change, so waveform edits take effect without restarting.
    /// </summary>
    void OnValidate()
    {
        ApplyWaveformSettings();
    }

    private void ApplyWaveformSettings()
    {
        if (!audioManager) return;
        audioManager.SetWaveformSettings(showSpectrum, waveformBars, waveformSmoothing);
    }

    void Update()
    {
        if (!audioManager) return;

        // Changes are applied only when the slider moves, so time scale and pitch stay in step.
        if (!Mathf.Approximately(gameSpeed, lastGameSpeed))
        {
            lastGameSpeed = gameSpeed;
            Time.timeScale = gameSpeed;
            audioManager.SetMusicPitch(gameSpeed);
        }

        var keyboard = UnityEngine.InputSystem.Keyboard.current;
        if (keyboard == null) return;

        if (keyboard.spaceKey.wasPressedThisFrame)
        {
            lastInputWindow = audioManager.GetCurrentWindow();
            lastInputTime = Time.unscaledTime;

            float songPosition = audioManager.SongPosition;
            float beatDuration = audioManager.BeatDuration;
            // Time since the last beat boundary, always between 0 and one beat: song position 1.3
            // s with 0.5 s beats gives floor(2.6)·0.5 = 1.0, so the offset is 300 ms.
            float beatOnTrack = Mathf.Floor(songPosition / beatDuration) * beatDuration;
            lastInputOffsetMs = (songPosition - beatOnTrack) * 1000f;
        }
    }

    private void OnPrepareNextMove(int beatIndex)
    {
        prepareStartTime = Time.unscaledTime;
        // Unscaled time runs at real speed, so a beat at half game speed lasts twice as long: 0.5
        // s / 0.5 = 1 s.
        prepareEndTime = Time.unscaledTime + (audioManager.BeatDuration / gameSpeed);
        prepareBeatIndex = beatIndex;

        if (GroupManager.Instance != null && GroupManager.Instance.dancerGroup != null)
        {
            DanceMove nextMove = GroupManager.Instance.dancerGroup.GetNextMove();
            // None falls back to index 0.
            currentDirectionIndex = nextMove != DanceMove.None ? (int)nextMove : 0;
        }
        else
        {
            currentDirectionIndex = 0;
        }

        prepareDirection = directions[currentDirectionIndex];
    }

    private void OnBeatTriggered(int beatIndex)
    {
        lastBeatTime = Time.unscaledTime;
        lastBeatIndex = beatIndex;
    }
}

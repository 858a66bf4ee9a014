/*
 * Plays one FMOD music instance, restarted on every scene load. Each frame while it plays, the
 * timeline position plus audioOffset becomes a song position in seconds and beats. From that
 * position, Update derives a 0..1 phase between active action beats and publishes it as a global
 * shader float. It then raises OnBeatWindowChanged when the nearest beat changes, and raises
 * OnBeatTriggered and OnPrepareNextMove for each newly crossed beat flagged in activeActionBeats.
 * GetCurrentWindow grades the present moment against millisecond windows around the nearest beat.
 * BPM and music state are pushed to FMOD parameters, and an optional metering DSP feeds a
 * per-phrase RMS trace.
 */
using UnityEngine;
using FMOD;
using FMODUnity;
using FMOD.Studio;
using Debug = UnityEngine.Debug;
using System;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Handles FMOD audio synchronization with Unity game rhythm.
/// Calculates song position based on playback time and BPM, and triggers per-beat fire events.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	/// <summary>
	/// Raised right after each OnBeatTriggered with the phrase index of the next active beat, so
	/// listeners can prepare a move one action ahead.
	/// </summary>
	public static event Action<int> OnPrepareNextMove;
	public static event Action<int> OnBeatTriggered;
	/// <summary>
	/// Raised once per change of the nearest beat, with its phrase index; the switch happens
	/// halfway between beats.
	/// </summary>
	public static event Action<int> OnBeatWindowChanged;

	[Header("Music Settings")]
    [SerializeField] int beatsInPhrase = 4;
    [Header("Punish Gate")]
    [SerializeField, Min(0)]
    private int beatsBeforePunish = 16;

    [Header("Beat Events")]
    [SerializeField, Min(1)]
    private int maxBeatsToProcessPerUpdate = 4;

    [Header("FMOD Settings")]
    [Range(0f, 250f)]
    [Tooltip("Paramètre BPM FMOD (0-250)")]
    [SerializeField] float bpm = 120f;

	public float BPM
	{
		get => bpm;
		set
		{
			// Near-equal values are ignored, so repeated assignments do not resend the FMOD
			// parameter.
			if (Mathf.Approximately(bpm, value))
			{
				return;
			}

			bpm = value;
			SyncBpmToFmod();
		}
	}


	[Tooltip("Audio offset in milliseconds (+ = gameplay ahead, - = gameplay behind)")]
	[Range(-200, 200)]
	public float audioOffset = 0f;

	[SerializeField] private AudioEventRef audioEventRef;

	[Header("Music State Parameter")]
	[SerializeField] private MusicState musicState = MusicState.Intro;

	/// <summary>
	/// Unlike BPM, the setter resends the parameter even when the value is unchanged.
	/// </summary>
	public MusicState MusicStateValue
	{
		get => musicState;
		set
		{
			musicState = value;
			SyncMusicStateToFmod();
		}
	}

    [Header("Timing")]
	[HideInInspector] public bool[] activeActionBeats = new bool[4];
    public int BeatsInPhrase => beatsInPhrase;
    public int BeatsBeforePunish => beatsBeforePunish;
    public int BeatsPassed => beatsPassed;
    public bool CanPunish => beatsPassed >= beatsBeforePunish;

    // Current position
    public float SongPosition => songPosition;
	public int CurrentBeat => Mathf.FloorToInt(songPositionInBeats);
    /// <summary>
    /// Uses the plain % operator, so a negative CurrentBeat gives a negative result here, whereas
    /// the private Mod helper wraps.
    /// </summary>
    public int CurrentBeatInPhrase => CurrentBeat % beatsInPhrase;
    public float BeatProgress => songPositionInBeats - Mathf.Floor(songPositionInBeats);
    /// <summary>
    /// Fraction of the current phrase, e.g. 4-beat phrases at 5.5 beats give 1.375 - 1 = 0.375.
    /// </summary>
    public float PhraseProgress => (songPositionInBeats / beatsInPhrase) - Mathf.Floor(songPositionInBeats / beatsInPhrase);
    /// <summary>
    /// Seconds per beat, e.g. 120 BPM gives 0.5 s.
    /// </summary>
    public float BeatDuration => 60f / bpm;
    public float BeatPhase01 => beatPhase01;

    [Header("Action Windows (in milliseconds)")]
    [MinMaxSlider(-500f, 500f)]
    [SerializeField] private Vector2 perfectWindow = new Vector2(-50f, 50f);
    [MinMaxSlider(-500f, 500f)]
    [SerializeField] private Vector2 goodWindow = new Vector2(-150f, 150f);
    [MinMaxSlider(-500f, 500f)]
    [SerializeField] private Vector2 badWindow = new Vector2(-250f, 250f);

    public Vector2 PerfectWindow => perfectWindow;
    public Vector2 GoodWindow => goodWindow;
    public Vector2 BadWindow => badWindow;
    /// <summary>
    /// Null until SetWaveformSettings enables the waveform.
    /// </summary>
    public float[] WaveformTrace => waveformTrace;
    public int WaveformBars => waveformBars;

    public bool IsPlaying =>
        musicInstance.isValid()
        && musicInstance.getPlaybackState(out PLAYBACK_STATE state) == RESULT.OK
        && state == PLAYBACK_STATE.PLAYING;
    
    // Waveform visualization
    float[] waveformTrace;
    int waveformBars = 128;
    float waveformSmoothing = 0.3f;
    private bool waveformEnabled = false;

    EventInstance musicInstance;
    FMOD.DSP meteringDSP;
    ChannelGroup musicChannelGroup;
    float songPosition;
    float songPositionInBeats;
    /// <summary>
    /// Starts at -1 so the first real BPM always differs and gets synced.
    /// </summary>
    float lastSyncedBpm = -1f;
    /// <summary>
    /// Absolute index of the last beat whose events were raised; -1 lets beat 0 fire.
    /// </summary>
    private int lastProcessedBeat = -1;
    int beatsPassed = 0;
    /// <summary>
    /// int.MinValue guarantees the first computed beat index differs and raises an event.
    /// </summary>
    private int lastBeatWindowIndex = int.MinValue;
    /// <summary>
    /// -1 means no previous reading, so the first frame after a reset never counts as a backward
    /// jump.
    /// </summary>
    private int lastTimelinePosMs = -1;
    private bool timelineJumpedBackward = false;

    private static readonly int BeatPhaseShaderId = Shader.PropertyToID("_BeatPhase01");
    private float beatPhase01;

    void Start()
    {
        if (audioEventRef == null)
        {
            Debug.LogError("AudioManager: AudioEventRef asset not assigned!");
            return;
        }

		// Each later scene load restarts the music. The current scene is handled directly because
		// its load event has already passed.
		SceneManager.sceneLoaded += OnSceneLoaded;
		HandleSceneMusic(SceneManager.GetActiveScene().name);
		// Must follow HandleSceneMusic: SetMusicState returns early without a valid instance.
		SetMusicState(0f);
    }

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		HandleSceneMusic(scene.name);
	}

	private void HandleSceneMusic(string sceneName)
	{
		if (audioEventRef == null || audioEventRef.music.IsNull)
		{
			Debug.LogError("AudioManager: Music EventReference is null!");
			return;
		}

		Debug.Log("AudioManager: Scene '" + sceneName + "' - Playing music");
		PlayMusic(audioEventRef.music);
	}

    void Update()
    {
        // While not playing, no position, beat or waveform updates run, and the shader phase is
        // held at 0.
        musicInstance.getPlaybackState(out PLAYBACK_STATE playbackState);
        if (playbackState != PLAYBACK_STATE.PLAYING)
        {
            SetBeatPhase01(0f);
            return;
        }

        musicInstance.getTimelinePosition(out int timelinePosMs);
        // Detects loops or seeks that move the timeline backwards; CheckBeatEvents reads this flag
        // on the same frame.
        timelineJumpedBackward = lastTimelinePosMs >= 0 && timelinePosMs < lastTimelinePosMs;
        lastTimelinePosMs = timelinePosMs;
        // Example: timeline 1500 ms with offset 20 ms gives 1.52 s, which at 120 BPM is 3.04
        // beats.
        songPosition = (timelinePosMs / 1000f) + (audioOffset / 1000f);
        // Convertir position en beats
        songPositionInBeats = songPosition / BeatDuration;

        UpdateActionBeatPhase();
        CheckBeatWindowChanged();
        CheckBeatEvents();

        // Waveform
        if (waveformEnabled)
        {
            UpdateWaveformTrace();
        }

		// Sync any inspector tweaks to FMOD.
		OnValueChanged();
    }

    void OnDestroy()
    {
		SceneManager.sceneLoaded -= OnSceneLoaded;

		// release DSP
		if (meteringDSP.hasHandle())
			meteringDSP.release();

		musicInstance.release();
	}

	/// <summary>
	/// Runs on inspector edits; it does nothing until a valid music instance exists.
	/// </summary>
	private void OnValidate()
	{
		SyncBpmToFmod();
	}

	private void OnValueChanged()
	{
		SyncBpmToFmod();
		SyncMusicStateToFmod();
	}

    public void PlayMusic(EventReference eventRef)
    {
        // Kill precedent events
        musicInstance.stop(STOP_MODE.IMMEDIATE);
        musicInstance.release();
        
        musicInstance = RuntimeManager.CreateInstance(eventRef);
        musicInstance.start();
        // Runs after start so beat counting and the punish gate restart from zero for the new
        // track.
        ResetState();

        // Get BPM from FMOD
        if (musicInstance.getParameterByName(audioEventRef.bpmParameterName, out float fmodBpm) == RESULT.OK)
            bpm = fmodBpm;

		lastSyncedBpm = bpm;

		// When the waveform is already enabled, metering is reattached to the new instance's
		// channel group.
		if (waveformEnabled) 
			StartCoroutine(SetupMeteringDSP());
    }

	public void StopMusic()
	{
		musicInstance.stop(STOP_MODE.IMMEDIATE);
	}

	/// <summary>
	/// Set the music state parameter: 0 = Intro, 1 = Theme.
	/// </summary>
	public void SetMusicState(float state)
	{
		if (!musicInstance.isValid())
		{
			Debug.LogWarning("AudioManager: Music instance is not valid!");
			return;
		}

		// The float-to-enum cast truncates (1.7 becomes state 1), while FMOD receives the raw
		// float.
		musicState = (MusicState)state;
		musicInstance.setParameterByName(audioEventRef.musicStateParameterName, state);
	}

	public void SetMusicPitch(float pitch)
	{
		if (!musicInstance.isValid()) return;
		musicInstance.setPitch(pitch);
	}

    /// <summary>
    /// Reset timing state.
    /// </summary>
    void ResetState()
    {
        songPosition = 0f;
        songPositionInBeats = 0f;
        lastProcessedBeat = -1;
        beatsPassed = 0;
        lastBeatWindowIndex = int.MinValue;
        lastTimelinePosMs = -1;
        timelineJumpedBackward = false;
		SetBeatPhase01(0f);
        
        if (waveformTrace != null)
            Array.Clear(waveformTrace, 0, waveformTrace.Length);
    }

	private void SyncBpmToFmod()
	{
		if (Mathf.Approximately(bpm, lastSyncedBpm))
			return;

		if (!musicInstance.isValid())
			return;
			
		// Set FMOD parameter (0-250 range)
		musicInstance.setParameterByName("bpm", bpm);
		lastSyncedBpm = bpm;
	}

	private void SyncMusicBossGaugeToFmod(float value)
	{
		if (!musicInstance.isValid())
			return;
		musicInstance.setParameterByName(audioEventRef.musicBossGaugeParameterName, value);
	}

	public void SetMusicBossGauge(float value)
	{
		// Gauge values outside 0..2 are clamped, e.g. 3.5 is sent as 2.
		value = Mathf.Clamp(value, 0f, 2f);
		SyncMusicBossGaugeToFmod(value);
	}

	private void SyncMusicStateToFmod()
	{
		if (!musicInstance.isValid())
			return;

		musicInstance.setParameterByName(audioEventRef.musicStateParameterName, (float)musicState);
	}

	private void SetBeatPhase01(float value)
	{
		beatPhase01 = value;
		Shader.SetGlobalFloat(BeatPhaseShaderId, beatPhase01);
	}

    /// <summary>
    /// Set waveform settings at runtime.
    /// </summary>
    public void SetWaveformSettings(bool enabled, int bars, float smoothing)
    {
        waveformEnabled = enabled;
        // Bar counts are kept within 32..512 and smoothing within 0.01..1.
        waveformBars = Mathf.Clamp(bars, 32, 512);
        waveformSmoothing = Mathf.Clamp(smoothing, 0.01f, 1f);
        
        if (!waveformEnabled)
        {
            waveformTrace = null;
            return;
        }
        
        // Reallocates only when the bar count changes, so existing bar values survive otherwise.
        if (waveformTrace == null || waveformTrace.Length != waveformBars)
        {
            waveformTrace = new float[waveformBars];
        }

        // If the music is not playing yet, PlayMusic attaches metering later instead.
        if (IsPlaying && !meteringDSP.hasHandle())
        {
            StartCoroutine(SetupMeteringDSP());
        }
    }

    /// <summary>
    /// Example: flags [T,F,T,F] at 5.5 beats give phrasePosition 1.5, previous action 0, next
    /// action 2, delta 2, elapsed 1.5, so the phase is 0.75. With only beat 0 active, prev = next =
    /// 0 and delta wraps to beatsInPhrase.
    /// </summary>
    void UpdateActionBeatPhase()
    {
        int totalBeats = Mathf.Min(beatsInPhrase, activeActionBeats?.Length ?? 0);
        if (totalBeats <= 0)
        {
            SetBeatPhase01(0f);
            return;
        }

        // Phase estimée de la phrase courante [0..beatsInPhrase)
        float phrasePosition = Mathf.Repeat(songPositionInBeats, beatsInPhrase);
        int currentBeatInPhrase = Mathf.FloorToInt(phrasePosition);

        // Trouve le dernier beat "action" au début de la phrase
        int prevAction = FindActiveBeat(currentBeatInPhrase, step: -1, totalBeats: totalBeats);

        // Trouve le prochain beat "action" pour l'interpolation
        int nextAction = FindActiveBeat(currentBeatInPhrase + 1, step: 1, totalBeats: totalBeats);

        if (prevAction < 0 || nextAction < 0)
        {
            SetBeatPhase01(0f);
            return;
        }

        float delta = nextAction - prevAction;

        // Wrap-around (ex: 3 -> 0)
        if (delta <= 0) delta += beatsInPhrase;
        if (delta <= 0f)
        {
            SetBeatPhase01(0f);
            return;
        }

        float elapsed = phrasePosition - prevAction;
        // Negative when the previous action was found by wrapping back past 0. Example: flags
        // [F,F,T,F] at 0.5 beats give prev 2, so elapsed becomes 0.5 - 2 + 4 = 2.5; next is 2,
        // delta 4, phase 0.625.
        if (elapsed < 0f) elapsed += beatsInPhrase;

        SetBeatPhase01(Mathf.Clamp01(elapsed / delta));
    }

    /// <summary>
    /// Scans up to totalBeats indices, stepping forward or backward with wraparound, and returns
    /// the first flagged index or -1 if none is set.
    /// </summary>
    int FindActiveBeat(int start, int step, int totalBeats)
    {
        for (int i = 0; i < totalBeats; i++)
        {
            int idx = Mod(start + step * i, totalBeats);
            if (activeActionBeats[idx]) return idx;
        }
        return -1;
    }

    private void CheckBeatWindowChanged()
    {
        if (beatsInPhrase <= 0)
            return;

        // Keep boundary logic aligned with GetCurrentWindow/IsInActionWindow.
        int beatIndex = Mathf.FloorToInt(songPositionInBeats + 0.5f);
        if (beatIndex == lastBeatWindowIndex)
            return;

        lastBeatWindowIndex = beatIndex;
        // The index is recorded even when negative, so the first non-negative beat still counts as
        // a change.
        if (beatIndex < 0)
            return; // no event before phrase start

        int currentBeat = Mod(beatIndex, beatsInPhrase);
        OnBeatWindowChanged?.Invoke(currentBeat);
    }

    private void CheckBeatEvents()
    {
        if (timelineJumpedBackward)
        {
            // After a backward jump no events fire this frame; the current beat is marked
            // unprocessed so a later frame raises it.
            lastProcessedBeat = CurrentBeat - 1;
            return;
        }

        int currentBeat = CurrentBeat;

        // Before first beat, keep state clean and avoid leaking a Clamp(...) == 0 trigger.
        if (currentBeat < 0)
        {
            lastProcessedBeat = currentBeat;
            return;
        }

        if (currentBeat < lastProcessedBeat)
        {
            // Extremely defensive fallback if timeline snaps backwards.
            lastProcessedBeat = currentBeat - 1;
        }

        if (currentBeat == lastProcessedBeat)
            return;

        // beatsPassed counts every crossed beat, including any that the cap below skips.
        int beatDelta = currentBeat - lastProcessedBeat;
        if (beatDelta > 0)
            beatsPassed += beatDelta;

        // Hard cap: if long hitch crossed too many beats, skip stale history.
        if (beatDelta > maxBeatsToProcessPerUpdate)
            lastProcessedBeat = currentBeat - 1;

        for (int beatId = lastProcessedBeat + 1; beatId <= currentBeat; beatId++)
        {
            int beatIndex = Mod(beatId, beatsInPhrase);

            if (activeActionBeats == null || beatIndex >= activeActionBeats.Length || !activeActionBeats[beatIndex])
                continue;

            OnBeatTriggered?.Invoke(beatIndex);

            // Le beat de déplacement arrive en avance (stocké pour le prochain mouvement)
            int nextAction = FindNextActionBeat(beatId + 1);
            if (nextAction >= 0)
            {
                int nextActionIndex = Mod(nextAction, beatsInPhrase);
                OnPrepareNextMove?.Invoke(nextActionIndex);
            }
        }

        lastProcessedBeat = currentBeat;
    }

    /// <summary>
    /// Cherche le prochain beat de déplacement dans la phrase suivante.
    /// Retourne l'index du beat monotone (0, 1, 2...), pas le modulo.
    /// Returns -1 if no action exists.
    /// </summary>
    int FindNextActionBeat(int startBeat)
    {
        // Searches the beatsInPhrase beats starting at startBeat, returning the absolute beat id
        // of the first flagged one.
        if (activeActionBeats == null || activeActionBeats.Length == 0)
            return -1;

        // Cherche dans la prochaine phrase uniquement
        for (int i = 0; i < beatsInPhrase; i++)
        {
            int beatIndex = startBeat + i;
            int beatInPhrase = Mod(beatIndex, beatsInPhrase);
            if (beatInPhrase < activeActionBeats.Length && activeActionBeats[beatInPhrase]) return beatIndex;
        }

        return -1;
    }

    /// <summary>
    /// Proper modulo that handles negative numbers (wraps in advance)
    /// </summary>
    static int Mod(int value, int mod)
    {
        // C# % keeps the sign of value, e.g. -1 % 4 = -1, which is shifted to 3.
        int result = value % mod;
        return result < 0 ? result + mod : result;
    }

    /// <summary>
    /// Get current action window: Perfect, Good, Bad, or Miss.
    /// </summary>
    public ActionWindow GetCurrentWindow()
    {
        var (isInAction, offsetMs) = GetNearestActionBeatOffset();

        // Time near a non-action beat is always a Miss, whatever its offset.
        if (!isInAction) return ActionWindow.Miss;

        if (offsetMs >= perfectWindow.x && offsetMs <= perfectWindow.y)
            return ActionWindow.Perfect;
        
        if (offsetMs >= goodWindow.x && offsetMs <= goodWindow.y)
            return ActionWindow.Good;
        
        if (offsetMs >= badWindow.x && offsetMs <= badWindow.y)
            return ActionWindow.Bad;

        return ActionWindow.Miss;
    }

    /// <summary>
    /// Check if currently in ANY action window (Perfect/Good/Bad).
    /// </summary>
    public bool IsInActionWindow()
    {
        return GetCurrentWindow() != ActionWindow.Miss;
    }

    /// <summary>
    /// Check if current window is at least as good as the specified window.
    /// </summary>
    public bool IsInWindowOrBetter(ActionWindow minWindow)
    {
        // Compares the underlying enum values, so the result depends on ActionWindow's declared
        // order.
        return GetCurrentWindow() >= minWindow;
    }

    /// <summary>
    /// Retourne si un beat "action" doit se déclencher et l'offset en ms par rapport au beat le plus proche.
    /// </summary>
    (bool isInAction, float offsetMs) GetNearestActionBeatOffset()
    {
        if (activeActionBeats == null || activeActionBeats.Length == 0)
            return (false, 0f);

        if (beatsInPhrase <= 0)
            return (false, 0f);

        // Uses the same rounding as CheckBeatWindowChanged, so grading and window events agree on
        // which beat is nearest.
        int currentBeat = Mathf.FloorToInt(songPositionInBeats + 0.5f);
        if (currentBeat < 0)
            return (false, 0f);

        int beatInPhrase = Mod(currentBeat, beatsInPhrase);

        if (beatInPhrase < 0 || beatInPhrase >= activeActionBeats.Length)
            return (false, 0f);

        // Le beat action doit se déclencher ici
        if (!activeActionBeats[beatInPhrase])
            return (false, 0f);

        // Calcul de l'écart en ms
        float targetSongPos = currentBeat * BeatDuration;
        // Example at 120 BPM: songPosition 1.46 s rounds to beat 3 (1.5 s), giving -40 ms, which
        // is early but inside the default perfect window.
        float offsetMs = (songPosition - targetSongPos) * 1000;

        return (true, offsetMs);
    }

    #region SFX Functions

    public void PlaySFX(EventReference eventRef)
    {
        if (eventRef.IsNull)
        {
            Debug.LogWarning("EventReference is null!");
            return;
        }

        EventInstance instance = RuntimeManager.CreateInstance(eventRef);
        instance.start();
        // Releasing right after start lets FMOD free the one-shot instance once it finishes
        // playing.
        instance.release();
    }

    /// <summary>
    /// Each wrapper plays its matching reference from audioEventRef; unassigned references are only
    /// logged by PlaySFX.
    /// </summary>
    public void PlayUIHover()
    {
        PlaySFX(audioEventRef.sfx_ui_hover);
    }

    public void PlayUISelect()
    {
        PlaySFX(audioEventRef.sfx_ui_confirm);
    }

    public void PlayUIFouet()
    {
        PlaySFX(audioEventRef.sfx_ui_fouet);
    }

    public void PlayKillTarget()
    {
        PlaySFX(audioEventRef.sfx_kill_target);
    }

    public void PlayGodSHot()
    {
        PlaySFX(audioEventRef.sfx_god_shot);
    }

    public void PlayDash()
    {
        PlaySFX(audioEventRef.sfx_dash);
    }

    public void PlayMoveWrong()
    {
        PlaySFX(audioEventRef.sfx_move_wrong);
    }

    public void PlayGameWin()
    {
        PlaySFX(audioEventRef.sfx_game_win);
    }

    public void PlayGameOver()
    {
        PlaySFX(audioEventRef.sfx_game_over);
    }

    #endregion

    void UpdateWaveformTrace()
    {
        if (!waveformEnabled || waveformTrace == null || waveformTrace.Length == 0) return;
        
        if (!meteringDSP.hasHandle()) return;
        
        meteringDSP.getMeteringInfo(IntPtr.Zero, out DSP_METERING_INFO info);
        
        // Calculate RMS level
        float rms = 0f;
        // Combines channels as a root mean square, e.g. levels 0.3 and 0.4 give sqrt((0.09 + 0.16)
        // / 2) ≈ 0.354.
        for (int i = 0; i < info.numchannels; i++)
        {
            rms += info.rmslevel[i] * info.rmslevel[i];
        }
        if (info.numchannels > 0)
            rms = Mathf.Sqrt(rms / info.numchannels);
        
        // Get current bar (based on phase in phrase 0..1)
        int currentBar = Mathf.Clamp(Mathf.FloorToInt(PhraseProgress * waveformBars), 0, waveformTrace.Length - 1);
        
        // Update waveform with smoothing
        waveformTrace[currentBar] = currentBar > 0 
            ? Mathf.Lerp(waveformTrace[currentBar], rms, waveformSmoothing) 
            : rms;
    }

    IEnumerator SetupMeteringDSP()
    {
        // Abort if the music instance handle is not valid (Fmod not initialized for example)
        if(!musicInstance.isValid())
            yield break;

        // Wait until the music instance audio data are accessible.
        while (musicInstance.getChannelGroup(out musicChannelGroup) != RESULT.OK)
            yield return new WaitForEndOfFrame();

        // Get first DSP
        musicChannelGroup.getDSP(0, out meteringDSP);
        // Takes the DSP at index 0 of the music channel group and enables output metering only,
        // which getMeteringInfo reads.
        meteringDSP.setMeteringEnabled(false, true);
    }
}

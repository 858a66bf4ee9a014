/*
 * Measures how far the player's SPACE taps land from the nearest beat of the AudioManager on the
 * same GameObject, and writes the average into that manager's audioOffset. ENTER toggles
 * calibration on and off. While it is on, each tap adds a signed millisecond offset to a rolling
 * window of at most minimumTaps entries. Once the window is full, every further tap reapplies the
 * new average.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioCalibration : MonoBehaviour
{
    [Header("Calibration settings :\n- [ENTER] to toggle calibration,\n- [SPACE] to tap beat")]
    [Tooltip("Maximum number of taps to record before applying the offset.")]
    public int minimumTaps = 10;
    /// <summary>
    /// Signed per-tap offsets in milliseconds, oldest first; the list is not cleared when
    /// calibration is toggled off and on again.
    /// </summary>
    private List<float> tapOffsets = new();
    private bool isCalibrating = false;
    private float calculatedOffset = 0f;
    private AudioManager audioManager;

    void Awake()
    {
        audioManager = GetComponent<AudioManager>();
        if (audioManager == null)
        {
            Debug.LogError("AudioCalibration: AudioManager component not found in same GameObject!");
        }
    }

    void Update()
    {
        // The Unity bool conversion also stops here when the AudioManager has been destroyed, not
        // only when it was never found.
        if (!audioManager) return;

        var keyboard = UnityEngine.InputSystem.Keyboard.current;
        if (keyboard == null)
        {
            return;
        }

        if (keyboard.enterKey.wasPressedThisFrame)
        {
            ToggleCalibration();
        }

        if (isCalibrating && keyboard.spaceKey.wasPressedThisFrame)
        {
            RecordTap();
        }
    }

    void ToggleCalibration()
    {
        isCalibrating = !isCalibrating;
    }

    void RecordTap()
    {
        float offset = CalculateOffsetFromTap();
        tapOffsets.Add(offset);

        // Keeps a sliding window: with minimumTaps 10, the 11th tap drops the first one, so the
        // average always covers the latest 10 taps.
        if (tapOffsets.Count > minimumTaps)
        {
            tapOffsets.RemoveAt(0);
        }

        calculatedOffset = tapOffsets.Average();
        Debug.Log($"Tap #{tapOffsets.Count}/{minimumTaps}: {offset:F1}ms - Average: {calculatedOffset:F1}ms");

        // After the window first fills, every later tap reaches this branch and overwrites
        // audioOffset again.
        if (tapOffsets.Count >= minimumTaps)
        {
            ApplyOffset();
        }
    }

    float CalculateOffsetFromTap()
    {
        float currentPos = audioManager.SongPosition;
        float beatDuration = audioManager.BeatDuration; // Calculate beat duration from current BPM
        // Rounds to the nearest beat time, e.g. at 120 BPM (0.5 s beats) a tap at 1.3 s gives
        // Round(2.6) = 3, so nearest = 1.5 s.
        float nearest = Mathf.Round(currentPos / beatDuration) * beatDuration;
        // Continuing the example, (1.5 - 1.3) * 1000 = 200 ms; a positive value means the tap came
        // before the beat. SongPosition already includes the current audioOffset, so taps measure
        // the error that remains after it.
        return (nearest - currentPos) * 1000f;
    }

    void ApplyOffset()
    {
        audioManager.audioOffset = calculatedOffset;
        Debug.Log($"Offset applied: {calculatedOffset:F1}ms");
    }
}

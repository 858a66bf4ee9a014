/*
 * Asset that holds the FMOD event references for the music and each sound effect, plus the
 * parameter names AudioManager uses to read BPM and to set state and boss-gauge values on the
 * music instance.
 */
using FMODUnity;
using UnityEngine;

[CreateAssetMenu(fileName = "AudioEventRef", menuName = "Audio/Audio Event Ref")]
public class AudioEventRef : ScriptableObject
{
    [Header("FMOD Music Events")]
    public EventReference music;
    /// <summary>
    /// Read by AudioManager.PlayMusic to take the starting BPM from the FMOD event.
    /// </summary>
    public string bpmParameterName;

    [Header("FMOD SFX Events")]
    public EventReference sfx_ui_hover;
    public EventReference sfx_ui_confirm;
    public EventReference sfx_ui_fouet;
    public EventReference sfx_kill_target;
    public EventReference sfx_god_shot;
    public EventReference sfx_dash;
    public EventReference sfx_move_wrong;
    public EventReference sfx_game_win;
    public EventReference sfx_game_over;
	/// <summary>
	/// Hidden from the inspector, so assets use these defaults unless the values are set from code.
	/// </summary>
	[HideInInspector] public string musicStateParameterName = "music_state";
	[HideInInspector] public string musicBossGaugeParameterName = "music_boss_gauge";
}

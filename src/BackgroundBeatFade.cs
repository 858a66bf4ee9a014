/*
 * Fades this sprite from darkColor to lightColor over the first BeatsBeforePunish beats of the
 * current song, so it reaches full light when the punish gate opens. It shows darkColor whenever
 * no music is playing.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BackgroundBeatFade : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private AudioManager audioManager;

    [Header("Colors")]
    [SerializeField] private Color darkColor = new Color(0.2f, 0.2f, 0.2f, 1f);
    [SerializeField] private Color lightColor = Color.white;

    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        if (!audioManager)
            audioManager = AudioManager.Instance;
    }

    void LateUpdate()
    {
        if (!spriteRenderer) return;

        // Falls back to the singleton each frame in case no reference was assigned or found in
        // Awake.
        AudioManager manager = audioManager != null ? audioManager : AudioManager.Instance;
        if (manager == null || !manager.IsPlaying)
        {
            spriteRenderer.color = darkColor;
            return;
        }

        float beatNumber = manager.CurrentBeat + manager.BeatProgress;
        int gateBeats = manager.BeatsBeforePunish;
        // Example: a gate of 16 at beat 4.5 gives t ≈ 0.28; a gate of 0 shows lightColor at once.
        float t = gateBeats > 0 ? Mathf.Clamp01(beatNumber / gateBeats) : 1f;

        spriteRenderer.color = Color.Lerp(darkColor, lightColor, t);
    }
}

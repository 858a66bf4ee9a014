/*
 * Applies the inspector's target frame rate when the persistent settings singleton wakes.
 */
using UnityEngine;

public class GameSettings : PermanentSingleton<GameSettings>
{
    [Header("Performance")]
    [Range(30, 144)][SerializeField] private int targetFPS = 60;

    protected override void OnAwake()
    {
        Application.targetFrameRate = targetFPS;
    }
}

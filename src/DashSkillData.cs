/*
 * Serializable dash settings: animation length, charge cost, starting charge, and the charge
 * gained per timing grade. PlayerController reads these and uses the same numbers as defaults when
 * the data is absent. With the defaults, a start of 6 and a cost of 3 allow two dashes before any
 * gain.
 */
using UnityEngine;

[System.Serializable]
public class DashSkillData
{
    [Header("Visuals")]
    public Sprite icon;

    [Header("Dash Parameters")]
    [Tooltip("Duration of the dash animation in seconds")]
    public float dashDuration = 0.5f;

    [Tooltip("Charge cost to perform a dash")]
    public float dashCost = 3f;

    [Tooltip("Starting dash charge")]
    public float startingCharge = 6f;

    [Header("Charge Gains")]
    [Tooltip("Charge gained on Perfect timing")]
    public float perfectChargeGain = 3f;

    [Tooltip("Charge gained on Good timing")]
    public float goodChargeGain = 2f;

    [Tooltip("Charge gained on Bad timing")]
    public float badChargeGain = 1f;
}

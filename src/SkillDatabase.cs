/*
 * Asset holding the skill and dash toggles, the dash settings and the pool of regular skills.
 * PlayerController, Skills and Debugger each read it.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SkillDatabase", menuName = "Skills/SkillDatabase")]
public class SkillDatabase : ScriptableObject
{
    [Header("Toggles")]
    [Tooltip("Enable/disable the skill system entirely")]
    public bool skillsEnabled = true;

    [Tooltip("Enable/disable the dash ability")]
    public bool dashEnabled = true;

    [Header("Dash Skill")]
    public DashSkillData dashSkill;

    [Header("Regular Skills")]
    public List<SkillData> skills = new();
}

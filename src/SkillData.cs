/*
 * Pairs a skill's icon with its type for the skill database.
 */
using UnityEngine;

[System.Serializable]
public class SkillData
{
    public Sprite icon;
    public SkillType skillType;
}

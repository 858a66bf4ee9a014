public enum SkillType
{
}

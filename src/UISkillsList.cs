using UnityEngine;

public class UISkillsList : MonoBehaviour
{
}

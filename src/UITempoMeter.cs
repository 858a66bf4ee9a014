using UnityEngine;

public class UITempoMeter : MonoBehaviour
{
}

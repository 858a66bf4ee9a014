/*
 * Property attribute that stores the lower and upper limits of a min/max slider.
 */
using UnityEngine;

public class MinMaxSliderAttribute : PropertyAttribute
{
    public float min;
    public float max;

    public MinMaxSliderAttribute(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}

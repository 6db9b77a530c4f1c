/*
 * The match-3 energy bar: Value (0 to 1) fills it; the rainbow icon at its end stands for the
 * rainbow a full bar makes.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyBar : MonoBehaviour
{
    public Image fill;
    public RectTransform rainbow;

    private float _value;

    public float Value
    {
        get { return _value; }
        set
        {
            _value = Mathf.Clamp01(value);
            fill.fillAmount = _value;
        }
    }
}

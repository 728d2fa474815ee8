// Stand-in for Unity's UI (UnityEngine.UI): graphics, images, sliders and buttons as plain behaviours.
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Graphic : MonoBehaviour
{
    Color c = Color.white;
    public Color color { get => c; set { c = value; SetVerticesDirty(); } }
    public RectTransform rectTransform => transform as RectTransform;
    /// <summary>
    /// Does nothing in this stub, unlike Unity, where it marks the graphic's vertices for rebuild;
    /// color, sprite and fillAmount changes only reach an override.
    /// </summary>
    public virtual void SetVerticesDirty() { }

    // Called when the RectTransform's size changes.
    protected virtual void OnRectTransformDimensionsChange() { }
    internal void DimensionsChanged() => OnRectTransformDimensionsChange();
}

public class Image : Graphic
{
    Sprite s;
    float fill = 1;

    public virtual Sprite sprite
    {
        get => s;
        set
        {
            if (ReferenceEquals(s, value)) return;
            s = value;
            SetVerticesDirty();
        }
    }

    public float fillAmount { get => fill; set { fill = Mathf.Clamp01(value); SetVerticesDirty(); } }
}

public class Slider : MonoBehaviour
{
    float v, min, max = 1;
    public bool wholeNumbers;
    public UnityEvent<float> onValueChanged = new UnityEvent<float>();

    public float minValue { get => min; set { min = value; Set(v, true); } }
    public float maxValue { get => max; set { max = value; Set(v, true); } }
    public float value { get => v; set => Set(value, true); }
    public void SetValueWithoutNotify(float input) => Set(input, false);

    void Set(float input, bool notify)
    {
        input = Mathf.Clamp(input, min, max);
        if (wholeNumbers) input = Mathf.Round(input);
        if (input == v) return;
        v = input;
        if (notify) onValueChanged.Invoke(v);
    }
}

public class Button : MonoBehaviour
{
    public UnityEvent onClick = new UnityEvent();
}

// Stand-in for TextMeshPro (TMPro): texts as plain UI graphics and a focusable input field.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro;

public class TMP_Text : Graphic
{
    string t = "";
    public string text { get => t; set => t = value ?? ""; }

    public float alpha
    {
        get => color.a;
        set { var c = color; c.a = value; color = c; }
    }
}

public class TextMeshProUGUI : TMP_Text { }

public class TMP_InputField : MonoBehaviour
{
    string t = "";
    public string text { get => t; set => t = value ?? ""; }
    public bool isFocused { get; private set; }
    public void ActivateInputField() => isFocused = true;
    public void DeactivateInputField() => isFocused = false;
}

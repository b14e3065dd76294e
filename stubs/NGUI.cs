// Stand-in for the NGUI widgets: only the members this game calls.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public static class NGUITools
{
    public static void SetActive(Component widget, bool state)
    {
        widget.gameObject.SetActive(state);
    }
}

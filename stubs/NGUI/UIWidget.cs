// Stand-in for NGUI's UIWidget (UI kit): a widget's colour, alpha and right anchor. Nothing is
// laid out or drawn; the values are held for the host to read.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public float relative;
        public float absolute;

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = absolute;
        }
    }

    public Color color = Color.white;
    public AnchorPoint rightAnchor = new AnchorPoint { relative = 1 };

    public float alpha
    {
        get => color.a;
        set => color.a = value;
    }

    public void ResetAndUpdateAnchors()
    {
    }
}

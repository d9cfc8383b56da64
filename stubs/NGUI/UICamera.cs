// Stand-in for NGUI's UICamera (UI kit's input dispatcher): the touches in progress, which the
// host fills in as it delivers touch input.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public GameObject current;
        public bool dragStarted;
    }

    public static List<MouseOrTouch> activeTouches = new List<MouseOrTouch>();
}

// Stand-in for NGUI's UIButton (UI kit): a click runs the methods wired to its onClick list.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        foreach (EventDelegate handler in onClick.ToArray())
        {
            handler.Execute();
        }
    }
}

using System;
using UnityEngine;

/// <summary>
/// The popup message box. With callbacks it asks yes or no; without, it is a plain OK message.
/// </summary>
public class MessagePopupManager : MonoBehaviour
{
    public static MessagePopupManager Instance;

    public GameObject Container;
    public UILabel TitleLabel;
    public UILabel TextLabel;
    public GameObject NoButton;

    private Action YesCallback;
    private Action NoCallback;

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
    }

    public void ShowMessage(string Title, string Text, Action OnYes = null, Action OnNo = null)
    {
        TitleLabel.text = Title;
        TextLabel.text = Text;
        YesCallback = OnYes;
        NoCallback = OnNo;
        NoButton.SetActive(OnYes != null || OnNo != null);
        Container.SetActive(true);
    }

    public void OnYesClick()
    {
        Close(YesCallback);
    }

    public void OnNoClick()
    {
        Close(NoCallback);
    }

    private void Close(Action Callback)
    {
        // The popup is closed before the callback runs, so a callback may open another one.
        Container.SetActive(false);
        YesCallback = null;
        NoCallback = null;
        if (Callback != null)
        {
            Callback();
        }
    }
}

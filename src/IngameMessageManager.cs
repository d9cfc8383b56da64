using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows short messages over the game, one at a time. A message that does not interrupt waits
/// until the ones before it have had their time. One that interrupts shows at once, and the
/// message it cuts short, unless that one interrupted too, is shown again after it.
/// </summary>
public class IngameMessageManager : MonoBehaviour
{
    public static IngameMessageManager Instance;

    public UILabel MessageLabel;

    private class Message
    {
        public string Text;
        public float Duration;
        public float Fade;
        public bool Interrupt;
    }

    private readonly List<Message> WaitingMessages = new List<Message>();
    private Message ActiveMessage;
    private float TimeShown;

    private void Awake()
    {
        Instance = Instance == null ? this : Instance;
        MessageLabel.gameObject.SetActive(false);
    }

    public void ShowMessage(string Text, float Duration = 3f, float Fade = 0.25f, bool Interrupt = false)
    {
        var message = new Message { Text = Text, Duration = Duration, Fade = Fade, Interrupt = Interrupt };
        if (Interrupt || ActiveMessage == null)
        {
            if (ActiveMessage != null && !ActiveMessage.Interrupt)
            {
                WaitingMessages.Insert(0, ActiveMessage);
            }
            Show(message);
        }
        else
        {
            WaitingMessages.Add(message);
        }
    }

    private void Show(Message NewMessage)
    {
        ActiveMessage = NewMessage;
        TimeShown = 0;
        MessageLabel.text = NewMessage.Text;
        MessageLabel.gameObject.SetActive(true);
        UpdateAlpha();
    }

    private void Update()
    {
        if (ActiveMessage == null)
        {
            return;
        }

        // Messages count real time, so they still expire while the game is paused.
        TimeShown += Time.unscaledDeltaTime;
        if (TimeShown >= ActiveMessage.Duration)
        {
            if (WaitingMessages.Count > 0)
            {
                Show(WaitingMessages[0]);
                WaitingMessages.RemoveAt(0);
            }
            else
            {
                ActiveMessage = null;
                MessageLabel.gameObject.SetActive(false);
            }
            return;
        }
        UpdateAlpha();
    }

    private void UpdateAlpha()
    {
        // Fades in and out over Fade seconds at each end.
        float edge = Mathf.Min(TimeShown, ActiveMessage.Duration - TimeShown);
        MessageLabel.alpha = ActiveMessage.Fade > 0 ? Mathf.Clamp01(edge / ActiveMessage.Fade) : 1f;
    }
}

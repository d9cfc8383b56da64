// Stand-in for NGUI's UILabel (UI kit): a widget showing text.
public class UILabel : UIWidget
{
    public string text = "";
}

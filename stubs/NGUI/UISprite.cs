// Stand-in for NGUI's UISprite (UI kit): a widget showing a named sprite.
public class UISprite : UIWidget
{
    public string spriteName = "";
}

// Stand-in for NGUI's UITexture (UI kit): a widget showing a texture.
using UnityEngine;

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

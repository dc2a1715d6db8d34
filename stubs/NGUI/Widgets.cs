// Stand-ins for the NGUI toolkit's widgets and layout: labels, sprites, textures, sprite animation,
// scroll view, table and grid. They hold what the game sets; nothing is drawn. Written for this
// project; not NGUI's code.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UIBasicSprite : MonoBehaviour
{
    public enum Flip
    {
        Nothing,
        Horizontally,
    }

    public Flip flip;
}

public class UISprite : UIBasicSprite
{
    public string spriteName;
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}

public class UISpriteAnimation : MonoBehaviour
{
}

public class UIScrollView : MonoBehaviour
{
    public void ResetPosition()
    {
    }
}

public class UITable : MonoBehaviour
{
    public bool repositionNow;
}

public class UIGrid : MonoBehaviour
{
    public bool repositionNow;
}

// Stand-in for NGUI's UISlicedSprite (a nine-sliced UISprite; the slicing only matters when drawing).
public class UISlicedSprite : UISprite
{
}

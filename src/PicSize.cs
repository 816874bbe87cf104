/// <summary>
/// Four picture sizes, Square through Large, numbered from zero.
/// </summary>
public enum PicSize
{
    Square,
    Small,
    Normal,
    Large
}

/// <summary>
/// Number of channels of the sound sources by layer.
/// </summary>
public static class SoundLayer
{
    /// <summary>
    /// Channel count reserved for sound sources in the UI layer.
    /// </summary>
    public const int UI = 3;
}

using UnityEngine;

/// <summary>
/// Scales its object for the screen's aspect ratio (4:3, 3:2 or 16:9) when enabled.
/// </summary>
public class ScaleOnAspectRatios : MonoBehaviour
{
    public Vector3 Scale4x3 = Vector3.one;
    public Vector3 Scale3x2 = Vector3.one;
    public Vector3 Scale16x9 = Vector3.one;

    void OnEnable()
    {
        Vector2 aspectRatio = SBJB2TEUtils.GetAspectRatio();

        // Only the x part of the ratio is checked: 4 picks Scale4x3, 3 picks Scale3x2, and any
        // other ratio falls back to Scale16x9.
        if (aspectRatio.x == 4)
            transform.localScale = Scale4x3;
        else if (aspectRatio.x == 3)
            transform.localScale = Scale3x2;
        else
            transform.localScale = Scale16x9;
    }
}

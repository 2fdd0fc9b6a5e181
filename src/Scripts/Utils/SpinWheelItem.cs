/*
 * A serializable record that pairs a colour with a coin amount, both assigned directly by the
 * constructor.
 */
using UnityEngine;
using System;

[Serializable]
public class SpinWheelItem
{
    [ColorHtmlProperty]
    public Color Color;
    public int Coins;

    public SpinWheelItem(Color _Color, int _Coins)
    {
        Color = _Color;
        Coins = _Coins;
    }
}

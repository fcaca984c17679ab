/*
 * Message contract: wrapped and unwrapped text, measured sizes, an icon and a staleness flag.
 */
using UnityEngine;
public interface IBleat
{
    string GetUnwrappedText();
    string GetWrappedText();

    int GetUnwrappedWidthForTicker();

    int GetWrappedHeight();

    GameImage GetIcon();

    bool GetIsOutOfDate();
}

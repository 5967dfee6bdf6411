using UnityEngine;

/// <summary>
/// Font references is an empty script that sits on the bitmap font for the notch.
/// Without it, the bitmap font (this added by Unity for a mobile build),
/// would be stripped away by unused serialized class stripping :(
/// </summary>
public class FontReferences : MonoBehaviour
{
    /// <summary>
    /// Keeps serialized references to the fonts so build stripping keeps them.
    /// </summary>
    public UIFont[] fontReferences;
}

using System;
using System.Xml.Serialization;
using UnityEngine;
using System.Net.Security;

/// <summary>
/// Locates the translation sheet and cell ranges. Ranges are URL encoded, with "%3A" standing for
/// ':'.
/// </summary>
public class LocalisationHelper
{
    /// <summary>
    /// Key to the google spreadsheet
    /// </summary>
    public const string ssKey = "YOUR_SPREADSHEET_KEY";
    /// <summary>
    /// gid for the Strings sheet
    /// </summary>
    public const string gidStringsSheet = "0";
    /// <summary>
    /// Range for the strings sheet
    /// </summary>
    public const string rangeStringsSheet = "C3%3AO119";
    /// <summary>
    /// gid for the fontrefs sheet
    /// </summary>
    public const string gidFontReferencesSheet = "19";
    /// <summary>
    /// Range for the fonts sheet
    /// </summary>
    public const string rangeFontReferencesSheet = "A3%3AD69";
}

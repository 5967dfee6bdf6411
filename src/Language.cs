/*
 * ScriptableObject holding one language's strings as parallel key and value arrays, plus a table
 * of font references. Initialise builds the lookup dictionary, and it must run before any lookup
 * because db is created only there. Missing keys give an empty string.
 */
using System.Collections.Generic;
using UnityEngine;

public class Language : ScriptableObject
{
    public SystemLanguage language = SystemLanguage.Unknown;
    public string[] keys;
    public string[] values;
    public UIFont[] uniqueFontRefKeys;
    public string[] uniqueFontRefValues;

    private Dictionary<string, string> db;

    public bool rightToLeft
    {
        get
        {
            // Only Arabic is treated as right-to-left.
            return language == SystemLanguage.Arabic;
        }
    }

    public void Initialise()
    {
        // keys and values must match by index. A duplicate key makes Dictionary.Add throw, and a
        // values array shorter than keys throws an index error.
        db = new Dictionary<string, string>(keys.Length);
        for (int i = 0; i < keys.Length; i++)
            db.Add(keys[i], values[i]);
    }

    public int GetIndexOfFontRef(UIFont fontRef)
    {
        // Returns -1 when there is no table or the font is not in it.
        if (uniqueFontRefKeys == null) { return -1; }
        for (int i = 0; i < uniqueFontRefKeys.Length; i++)
        {
            if (fontRef == uniqueFontRefKeys[i])
            {
                return i;
            }
        }
        return -1;
    }

    public string SafeGetValue(string key)
    {
        string value;
        // SafeGetValue and GetValue behave the same; each returns an empty string for a missing
        // key.
        if (db.TryGetValue(key, out value))
            return value;
        
        return string.Empty;
    }

    public string GetValue(string key)
    {
        string value;
        if (db.TryGetValue(key, out value))
            return value;

        return string.Empty;
    }

    public bool HasKey(string key)
    {
        return db.ContainsKey(key);
    }

    public string this[string key]
    {
        get
        {
            return GetValue(key);
        }
    }
}

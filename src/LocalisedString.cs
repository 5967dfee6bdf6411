/// <summary>
/// Holds a localisation key; SafeGet and the implicit string conversion look it up at call time, so
/// the text follows language changes.
/// </summary>
public class LocalisedString
{
    private string key;

    public LocalisedString(string key)
    {
        this.key = key;
    }

    public string SafeGet()
    {
        return Localisation.SafeGetString(key);
    }

    public static implicit operator string(LocalisedString str)
    {
        return Localisation.GetString(str.key);
    }
}

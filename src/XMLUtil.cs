public class XMLUtil {

	/// <summary>
	/// The attribute as a number, or defaultValue when it is missing or not a number.
	/// </summary>
	public static int ReadInt(XMLNode node, string attribute, int defaultValue) {
		string text;
		int value;
		if (node.attributes.TryGetValue(attribute, out text) && int.TryParse(text, out value)) {
			return value;
		}
		return defaultValue;
	}
}

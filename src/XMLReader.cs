using System.Xml.Linq;

public class XMLReader {

	/// <summary>
	/// Parses XML text. The node returned stands for the document: its children are the top
	/// elements. Every node's children hold its child elements only, never text.
	/// </summary>
	public static XMLNode Read(string xml) {
		XMLNode document = new XMLNode();
		foreach (XElement element in XDocument.Parse(xml).Elements()) {
			document.children.Add(ToNode(element, document));
		}
		return document;
	}

	static XMLNode ToNode(XElement element, XMLNode parent) {
		XMLNode node = new XMLNode();
		node.tagName = element.Name.LocalName;
		node.parentNode = parent;
		foreach (XAttribute attribute in element.Attributes()) {
			node.attributes[attribute.Name.LocalName] = attribute.Value;
		}
		foreach (XElement child in element.Elements()) {
			node.children.Add(ToNode(child, node));
		}
		return node;
	}
}

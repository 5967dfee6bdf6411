/*
 * Tree node holding a tag name, parent link, child list and attribute map; the constructor
 * supplies empty collections and the placeholder tag "INVALID".
 */
using System.Collections.Generic;
using UnityEngine;

public class XMLNode
{
    public string tagName;
    public XMLNode parentNode;
    public List<XMLNode> children;
    public Dictionary<string, string> attributes;

    public XMLNode()
    {
        tagName = "INVALID";
        parentNode = null;
        children = new List<XMLNode>();
        attributes = new Dictionary<string, string>();
    }

    public int numChildren
    {
        get
        {
            return children.Count;
        }
    }


}

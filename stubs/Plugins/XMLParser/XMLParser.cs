// Stand-in of the XMLParser script (XMLParser, XMLNode, XMLNodeList), handing on to System.Xml: a
// node maps each child element's name to the list of those elements and "_text" to its text, so
// that a path such as "xml>0>WallPosts>0>WallPost" or "id>0>_text" walks names and indices.
using System;
using System.Collections;
using System.Xml;

public class XMLParser
{
	public XMLNode Parse(string Content)
	{
		XmlDocument Document = new XmlDocument();
		Document.LoadXml(Content);
		XMLNode Root = new XMLNode();
		Root.Add(Document.DocumentElement);
		return Root;
	}
}

public class XMLNode : Hashtable
{
	internal void Add(XmlElement Element)
	{
		XMLNodeList Siblings = this[Element.Name] as XMLNodeList;
		if (null == Siblings)
		{
			Siblings = new XMLNodeList();
			this[Element.Name] = Siblings;
		}
		XMLNode Child = new XMLNode();
		Child["_text"] = Element.InnerText;
		foreach (XmlNode Looper in Element.ChildNodes)
		{
			if (Looper is XmlElement)
			{
				Child.Add((XmlElement)Looper);
			}
		}
		Siblings.Add(Child);
	}

	private object GetObject(string Path)
	{
		object Current = this;
		foreach (string Step in Path.Split('>'))
		{
			if (Current is XMLNodeList)
			{
				int Index = int.Parse(Step);
				XMLNodeList List = (XMLNodeList)Current;
				Current = Index < List.Count ? List[Index] : null;
			}
			else if (Current is XMLNode)
			{
				Current = ((XMLNode)Current)[Step];
			}
			else
			{
				return null;
			}
		}
		return Current;
	}

	public XMLNodeList GetNodeList(string Path)
	{
		return GetObject(Path) as XMLNodeList;
	}

	public string GetValue(string Path)
	{
		return GetObject(Path) as string;
	}

	public int GetValueAsInt(string Path)
	{
		return Convert.ToInt32(GetValue(Path));
	}
}

public class XMLNodeList : ArrayList
{
}

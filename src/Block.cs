/*
 * Builds one story block from an XML reader positioned on its start element. The element's GUID
 * attribute becomes the return value, and each child Item element is parsed into a BlockItem until
 * the matching end tag. Parsing throws if no GUID attribute exists.
 */
using System;
using System.Xml;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Items are exposed read-only through Count, the indexer and enumeration.
/// </summary>
public class Block : IEnumerable<BlockItem>
{
	List<BlockItem> items = new List<BlockItem>();

	IEnumerator IEnumerable.GetEnumerator()
	{
		return items.GetEnumerator();
	}

	public Guid Load(XmlReader xml)
	{
		string name = xml.Name;
		for (int i = 0; i < xml.AttributeCount; i++)
		{
			xml.MoveToAttribute(i);
			if (xml.Name == "GUID")
			{
				Guid guid = new Guid(xml.Value);
				xml.MoveToElement();

				if (!xml.IsEmptyElement)
				{
					while (xml.Read())
					{
						if (xml.NodeType == XmlNodeType.Element)
						{
							if (xml.Name == "Item")
							{
								BlockItem item = new BlockItem();
								item.Load(xml);
								items.Add(item);
							}
						}
						else if (xml.NodeType == XmlNodeType.EndElement)
						{
							if (xml.Name == name)
							{
								break;
							}
						}
					}
				}

				// A block that does not end in a Select item gets a default BlockItem appended, so
				// every block ends in either a choice or that trailing item.
				if (items.Count == 0 || items[items.Count - 1].Type != BlockItemType.Select)
				{
					items.Add(new BlockItem());
				}

				return guid;
			}
		}
		throw new Exception();
	}

	public IEnumerator<BlockItem> GetEnumerator()
	{
		return items.GetEnumerator();
	}

	public int Count
	{
		get
		{
			return items.Count;
		}
	}

	public BlockItem this[int index]
	{
		get
		{
			return items[index];
		}
	}
}

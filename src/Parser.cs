using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace BraveRia.Schema.VD
{
	/// <summary>
	/// Builds a node tree from XML and checks each element against its definition in a vocabulary.
	/// </summary>
	public static class Parser
	{
		/// <summary>
		/// Read a document into the nodes that its schema makes.
		/// </summary>
		/// <param name="text">the XML</param>
		/// <param name="schema">makes the document's nodes</param>
		/// <param name="vocabulary">root of a loaded vocabulary, or null to check nothing</param>
		/// <param name="msgSink">Where to accumulate messages</param>
		/// <param name="valid">true when every StartElement and EndElement held</param>
		/// <returns>the root node</returns>
		public static Base Parse(TextReader text, ISchema schema, ValidNodeRecord vocabulary, IMsgSink msgSink, out bool valid)
		{
			valid = true;
			Reset(vocabulary);

			Base root = null;
			Stack<ParseParams> open = new Stack<ParseParams>();
			Stack<ValidNodeRecord> definitions = new Stack<ValidNodeRecord>();

			using (XmlReader reader = XmlReader.Create(text))
			{
				while (reader.Read())
				{
					if (XmlNodeType.Element == reader.NodeType)
					{
						// the name and emptiness change once the reader moves onto the attributes
						string tag = reader.Name;
						bool empty = reader.IsEmptyElement;

						ValidNodeRecord definition = null;
						Base parent = null;
						if (0 == open.Count)
						{
							if (null != vocabulary && vocabulary.Tag == tag)
								definition = vocabulary;
						}
						else
						{
							parent = open.Peek().Node;
							definition = ChildDefinition(definitions.Peek(), tag);
						}

						Base node = schema.Creator.Create(tag, parent);
						if (null == root)
							root = node;

						ElementAttributes attributes = new ElementAttributes(reader);
						node.PersistAttributes(attributes, msgSink);

						ParseParams pp = new ParseParams(node, attributes, msgSink);
						if (null != definition)
						{
							definition.MovedTo();
							if (!definition.StartElement(pp))
								valid = false;
						}
						open.Push(pp);
						definitions.Push(definition);

						if (empty && !EndElement(open, definitions))
							valid = false;
					}
					else if (XmlNodeType.EndElement == reader.NodeType)
					{
						if (!EndElement(open, definitions))
							valid = false;
					}
				}
			}

			return root;
		}

		static bool EndElement(Stack<ParseParams> open, Stack<ValidNodeRecord> definitions)
		{
			ParseParams pp = open.Pop();
			ValidNodeRecord definition = definitions.Pop();
			return null == definition || definition.EndElement(pp);
		}

		/// <summary>
		/// The child of a definition that has the tag, or null.
		/// </summary>
		static ValidNodeRecord ChildDefinition(ValidNodeRecord definition, string tag)
		{
			if (null != definition)
			{
				foreach (Base b in definition)
				{
					if (b.Tag == tag)
						return b as ValidNodeRecord;
				}
			}
			return null;
		}

		/// <summary>
		/// Reset every record of a vocabulary.
		/// </summary>
		static void Reset(ValidNodeRecord definition)
		{
			if (null == definition)
				return;

			definition.Reset();
			foreach (Base b in definition)
				Reset(b as ValidNodeRecord);
		}
	} // class Parser

	/// <summary>
	/// The attributes of one element, which a node reads its attributes from.
	/// </summary>
	class ElementAttributes : IAttributesMap, IPersistAttributes
	{
		Dictionary<string, AttributeValue> m_attributes = new Dictionary<string, AttributeValue>();

		/// <summary>
		/// Take the attributes of the element the reader is on.
		/// </summary>
		public ElementAttributes(XmlReader reader)
		{
			while (reader.MoveToNextAttribute())
				m_attributes[reader.Name] = new AttributeValue(reader.Value);
			reader.MoveToElement();
		}

		#region IAttributesMap Members

		public bool ContainsKey(string name)
		{
			return m_attributes.ContainsKey(name);
		}

		public AttributeValue this[string name]
		{
			get { return m_attributes[name]; }
		}
		#endregion

		#region IPersistAttributes Members

		public bool IsReading
		{
			get { return true; }
		}

		public void Persist(Base node, string name, ref uint value, uint defaultValue)
		{
			value = ContainsKey(name) ? XmlConvert.ToUInt32(this[name].String) : defaultValue;
		}

		public void Persist(Base node, string name, ref string value, string defaultValue)
		{
			value = ContainsKey(name) ? this[name].String : defaultValue;
		}

		public void Persist(Base node, string name, ref bool value, bool defaultValue)
		{
			value = ContainsKey(name) ? XmlConvert.ToBoolean(this[name].String) : defaultValue;
		}
		#endregion
	} // class ElementAttributes
}

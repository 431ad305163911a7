namespace BraveRia.Schema.VD
{
	/// <summary>
	/// What the start and end of an element are given: the node, its attributes and the message sink.
	/// </summary>
	public class ParseParams
	{
		Base m_node;
		IAttributesMap m_xmlAttributes;
		IMsgSink m_msgList;

		public ParseParams(Base node, IAttributesMap xmlAttributes, IMsgSink msgList)
		{
			m_node = node;
			m_xmlAttributes = xmlAttributes;
			m_msgList = msgList;
		}

		public Base Node
		{
			get { return m_node; }
		}

		public IAttributesMap XmlAttributes
		{
			get { return m_xmlAttributes; }
		}

		public IMsgSink MsgList
		{
			get { return m_msgList; }
		}
	} // class ParseParams
}

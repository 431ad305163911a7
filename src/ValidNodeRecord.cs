using System;
using System.Text;
using System.Collections.Generic;

namespace BraveRia.Schema.VD
{
	/// <summary>
	/// A node in our vocabulary tree. These are recursively constructed
	/// to form the vocabulary tree where each name has connectivity 
	/// to its parent.
	/// </summary>
	public class ValidNodeRecord : Base
	{
		#region Construction

		/// <summary>
		/// The tag of this node.
		/// </summary>
		string m_tag;

		public ValidNodeRecord(string tag, Base parent)
			: base(parent)
		{
			m_tag = tag;
		}
		#endregion

		#region Accessors

		public override string Tag
		{
			get { return m_tag; }
		}
		#endregion

		#region Fields

		uint m_num;
		uint m_min;
		uint m_max;
		string m_keyAttribute;
		string m_guid;
		bool m_notempty;

		/// <summary>
		/// The number of instances of an element that this node has seen currently.
		/// This is incremented whenever MovedTo is called and reset to zero whenever:
		/// 1) EndParent is called
		/// 2) Reset is called
		/// </summary>
		uint m_elementInstances;

		// This keeps track of the keys used in this element, and what elements they are associated with.
		Dictionary<string, Dictionary<string, List<Base>>> m_keyRecords = new Dictionary<string, Dictionary<string, List<Base>>>();

		// This keeps track of the guids used in this element, and what elements they are associated with.
		Dictionary<string, Dictionary<Guid, List<Base>>> m_guidRecords = new Dictionary<string, Dictionary<Guid, List<Base>>>();

		string m_req;
		string[] m_requiredAttributes;
		#endregion

		#region Accessors

		/// <summary>
		/// min, max, num which held for repetitive terms
		/// </summary>
		public uint Num
		{
			get { return m_num; }
		}

		public uint Min
		{
			get { return m_min; }
		}

		public uint Max
		{
			get { return m_max; }
		}

		public string Key
		{
			get { return m_keyAttribute; }
		}
		public string Guid
		{
			get { return m_guid; }
			set { m_guid = value; }
		}

		/// <summary>
		/// Must this node have children?
		/// </summary>
		public bool Notempty
		{
			get { return m_notempty; }
			set { m_notempty = value; }
		}
		#endregion

		#region base Overrides

		/// <summary>
		/// Persist the cardinality, key, guid, required attribute and notempty settings.
		/// </summary>
		/// <param name="stream">The storage to be persisted to</param>
		/// <param name="msgSink">Where to accumulate messages</param>
		protected override void Persist(IPersistAttributes stream, IMsgSink msgSink)
		{
			// When num is above zero it overrides min and max, which are set equal to it and never
			// read from the stream, so an exact count wins over a range.
			stream.Persist(this, "num", ref m_num, 0);
			if (m_num > 0)
			{
				m_min = m_max = m_num;
			}
			else
			{
				stream.Persist(this, "min", ref m_min, 0);
				stream.Persist(this, "max", ref m_max, 0);
			}

			stream.Persist(this, "key", ref m_keyAttribute, null);
			stream.Persist(this, "guid", ref m_guid, null);
			stream.Persist(this, "req", ref m_req, null);
			stream.Persist(this, "notempty", ref m_notempty, false);

			if (stream.IsReading)
				LoadRequiredAttributes();
		}
		#endregion

		#region Helpers

		void LoadRequiredAttributes()
		{
			if (null != m_req && m_req.Length > 0)
			{
				// Attribute names are separated by spaces; empty names are skipped.
				m_requiredAttributes = m_req.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				return;
			}
			m_requiredAttributes = null;
		}

		/// <summary>
		/// Nodes are grouped by attribute name and then by value, so the same value under two
		/// different attribute names is not a duplicate.
		/// </summary>
		public void RecordKeyValue(Base node, string key, string value)
		{
			// store this value
			if (!m_keyRecords.ContainsKey(key))
				m_keyRecords.Add(key, new Dictionary<string, List<Base>>());

			Dictionary<string, List<Base>> d = m_keyRecords[key];

			if (!d.ContainsKey(value))
				d.Add(value, new List<Base>());

			List<Base> l = d[value];
			l.Add(node);
		}

		private bool FindAndReportDuplicateKeys(IMsgSink msgSink)
		{
			bool duplicateFound = false;

			// loop through all records to find elements with the same value for a key
			foreach (KeyValuePair<string, Dictionary<string, List<Base>>> keyValue in m_keyRecords)
			{
				foreach (KeyValuePair<string, List<Base>> pair in keyValue.Value)
				{
					List<Base> l = pair.Value;

					// Every element sharing the value gets its own error, so a value used three
					// times produces three messages.
					if (l.Count > 1)
					{
						duplicateFound = true;
						if (null != msgSink)	// allow failure if the user doesn't provider a msgSink
						{
							foreach (Base b in l)
								msgSink.AppendError(b, "Duplicate key " + keyValue.Key + "=\"" + pair.Key + "\"");
						}
					}
				}
			}

			return duplicateFound;
		}

		public void RecordKeyValue(Base node, string key, Guid value)
		{
			// store this value
			if (!m_guidRecords.ContainsKey(key))
				m_guidRecords.Add(key, new Dictionary<Guid, List<Base>>());

			Dictionary<Guid, List<Base>> d = m_guidRecords[key];

			if (!d.ContainsKey(value))
				d.Add(value, new List<Base>());

			List<Base> l = d[value];
			l.Add(node);
		}

		private bool FindAndReportDuplicateGuids(IMsgSink msgSink)
		{
			bool duplicateFound = false;

			// loop through all records to find elements with the same value for a key
			foreach (KeyValuePair<string, Dictionary<Guid, List<Base>>> keyValue in m_guidRecords)
			{
				foreach (KeyValuePair<Guid, List<Base>> pair in keyValue.Value)
				{
					List<Base> l = pair.Value;

					if (l.Count > 1)
					{
						duplicateFound = true;
						if (null != msgSink)	// allow failure if the user doesn't provider a msgSink
						{
							foreach (Base b in l)
								msgSink.AppendError(b, "Duplicate guid " + keyValue.Key + "=\"" + pair.Key + "\"");
						}
					}
				}
			}

			return duplicateFound;
		}

		/// <summary>
		/// Returns false whenever a required attribute is absent, even if no sink is given to
		/// receive the message; a null attribute map counts every required name as missing.
		/// </summary>
		private bool CheckRequiredAttributes(Base node, IAttributesMap attributes, IMsgSink msgSink)
		{
			int failures = 0;
			if (null != m_requiredAttributes && m_requiredAttributes.Length > 0)
			{
				StringBuilder sb = new StringBuilder();
				foreach (string name in m_requiredAttributes)
				{
					if (null == attributes || !attributes.ContainsKey(name))
					{
						sb.Append(" " + name);
						++failures;
					}
				}
				if (null != msgSink)
				{
					if (1 == failures)
						msgSink.AppendError(node, "Required attribute missing:" + sb.ToString());
					else if (failures > 1)
						msgSink.AppendError(node, "Required attributes missing:" + sb.ToString());
				}
			}

			return 0 == failures;
		}
		#endregion

		#region Traversal

		/// <summary>
		/// Reset the instance counts 
		/// </summary>
		public void Reset()
		{
			// Clears the count and all recorded keys and guids, unlike EndParent which clears only
			// the count.
			m_elementInstances = 0;

			m_keyRecords.Clear();
			m_guidRecords.Clear();
		}

		/// <summary>
		/// Count another instance of this element
		/// </summary>
		public void MovedTo()
		{
			++m_elementInstances;
		}

		/// <summary>
		/// Start an element
		/// </summary>
		/// <param name="pp">parse parameters</param>
		public override bool StartElement(ParseParams pp)
		{
			bool valid = true;

			// Records are cleared on every start, so duplicates are only detected among the
			// children of one element instance, not across repeated instances of this element.
			m_keyRecords.Clear();
			m_guidRecords.Clear();

			ValidNodeRecord parent = Parent as ValidNodeRecord;

			if (null != parent)
			{
				// this key must be recorded with the parent
				if (null != m_keyAttribute && m_keyAttribute.Length > 0)
				{
					if (null != pp.XmlAttributes && pp.XmlAttributes.ContainsKey(m_keyAttribute))
					{
						string valueString = pp.XmlAttributes[m_keyAttribute].String;

						// Keys are recorded on the parent definition because uniqueness is checked
						// among siblings when the parent element ends.
						parent.RecordKeyValue(pp.Node, m_keyAttribute, valueString);
					}
					else
					{
						if (null != pp.MsgList)
							pp.MsgList.AppendError(pp.Node, "Missing key attribute: " + m_keyAttribute);
						valid = false;
					}
				}

				// this guid must be recorded with the parent
				if (null != m_guid && m_guid.Length > 0)
				{
					if (null != pp.XmlAttributes && pp.XmlAttributes.ContainsKey(m_guid))
					{
						// The value must parse as a Guid; a malformed string is reported.
						Guid valueGuid;
						if (System.Guid.TryParse(pp.XmlAttributes[m_guid].String, out valueGuid))
							parent.RecordKeyValue(pp.Node, m_guid, valueGuid);
						else
						{
							if (null != pp.MsgList)
								pp.MsgList.AppendError(pp.Node, "Invalid guid attribute: " + m_guid);
							valid = false;
						}
					}
					else
					{
						if (null != pp.MsgList)
							pp.MsgList.AppendError(pp.Node, "Missing guid attribute: " + m_guid);
						valid = false;
					}
				}
			}

			if (!CheckRequiredAttributes(pp.Node, pp.XmlAttributes, pp.MsgList))
				valid = false;

			// The document node's own start handler always runs after the schema checks, and its
			// result is combined into the same validity flag.
			if (!pp.Node.StartElement(pp))
				valid = false;

			return valid;
		}

		/// <summary>
		/// End an element
		/// </summary>
		/// <param name="pp">parse parameters</param>
		public override bool EndElement(ParseParams pp)
		{
			bool valid = true;

			// Check our children
			foreach (Base b in this)
			{
				ValidNodeRecord vnr = b as ValidNodeRecord;

				if (null != vnr && !vnr.EndParent(pp)) valid = false;
			}

			// Feature: Ensure key attributes identify unique elements
			if (FindAndReportDuplicateKeys(pp.MsgList))
				valid = false;

			if (FindAndReportDuplicateGuids(pp.MsgList))
				valid = false;

			// check notempty constraint
			if ((null != pp.Node) && (this.Notempty) && (false == pp.Node.HasChildren))
			{
				if (null != pp.MsgList)
					pp.MsgList.AppendError(pp.Node, "This node should not be empty");
				valid = false;
			}

			// Empty out the dictionaries
			m_keyRecords.Clear();
			m_guidRecords.Clear();

			// pass the end of this element on to the node
			if (!pp.Node.EndElement(pp))
				valid = false;

			return valid;
		}

		/// <summary>
		/// The parent element has ended: check the cardinality and reset the count
		/// </summary>
		/// <param name="pp">parse parameters</param>
		bool EndParent(ParseParams pp)
		{
			bool valid = true;

			// Check cardinality
			if (CardinalityError())
			{
				AppendCardinalityError(pp.Node, pp.MsgList);
				valid = false;
			}

			m_elementInstances = 0;

			return valid;
		}

		/// <summary>
		/// Is this in an invalid cardinality state?
		/// </summary>
		/// <returns></returns>
		bool CardinalityError()
		{
			bool error = false;

			// Zero means no limit: num zero falls back to min and max, and a zero min or max is
			// not checked. For min 2, max 5 and 6 instances, only the max test fails.
			if (m_num > 0)
			{
				if (m_elementInstances != m_num)
					error = true;
			}
			else
			{
				if (m_min > 0 && m_elementInstances < m_min)
					error = true;
				if (m_max > 0 && m_elementInstances > m_max)
					error = true;
			}

			return error;
		}

		/// <summary>
		/// Generate a cardinality error message using this definition.
		/// </summary>
		/// <param name="parent">The element the error occurs on</param>
		/// <param name="msgSink">Where to accumulate the warning</param>
		void AppendCardinalityError(Base parent, IMsgSink msgSink)
		{
			// Fields are padded to width two, so min 3, current 12, max unset gives "[ 3,12,  ]
			// Tag". Values of 100 or more widen the field.
			StringBuilder sb = new StringBuilder("[");

			// MIN
			if (m_min > 0)
			{
				if (m_min < 10) sb.Append(" ");
				sb.Append(m_min);
			}
			else
				sb.Append("  ");

			// +
			sb.Append(',');

			// CUR
			if (m_elementInstances < 10) sb.Append(" ");
			sb.Append(m_elementInstances);

			// +
			sb.Append(',');

			// MAX
			if (m_max > 0)
			{
				if (m_max < 10) sb.Append(" ");
				sb.Append(m_max);
			}
			else
				sb.Append("  ");

			// ]+Tag
			sb.AppendFormat("] {0}", Tag);

			if (null != msgSink)
			{
				msgSink.AppendError(parent, sb.ToString());
			}
		}
		#endregion
	} // class ValidNodeRecord
} // namespace BraveRia.Schema.VD

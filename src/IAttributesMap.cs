namespace BraveRia.Schema.VD
{
	/// <summary>
	/// The attributes of an element, by name.
	/// </summary>
	public interface IAttributesMap
	{
		/// <summary>
		/// Does the element have the attribute?
		/// </summary>
		bool ContainsKey(string name);

		/// <summary>
		/// The value of the attribute.
		/// </summary>
		AttributeValue this[string name]
		{
			get;
		}
	} // interface IAttributesMap

	/// <summary>
	/// The value of an attribute.
	/// </summary>
	public class AttributeValue
	{
		string m_string;

		public AttributeValue(string value)
		{
			m_string = value;
		}

		/// <summary>
		/// The attribute's text.
		/// </summary>
		public string String
		{
			get { return m_string; }
		}
	} // class AttributeValue

	/// <summary>
	/// Storage that a node persists its attributes to or from.
	/// </summary>
	public interface IPersistAttributes
	{
		/// <summary>
		/// Are the values read from the storage?
		/// </summary>
		bool IsReading
		{
			get;
		}

		/// <summary>
		/// Persist a node's attribute; an absent attribute reads as the default.
		/// </summary>
		void Persist(Base node, string name, ref uint value, uint defaultValue);
		void Persist(Base node, string name, ref string value, string defaultValue);
		void Persist(Base node, string name, ref bool value, bool defaultValue);
	} // interface IPersistAttributes
}

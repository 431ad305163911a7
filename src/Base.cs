using System.Collections;
using System.Collections.Generic;

namespace BraveRia.Schema.VD
{
	/// <summary>
	/// A node of a parsed tree. Enumerating a node yields its children in order.
	/// </summary>
	public abstract class Base : IEnumerable<Base>
	{
		#region Construction

		Base m_parent;
		List<Base> m_children = new List<Base>();

		/// <summary>
		/// Make a node and add it to its parent's children.
		/// </summary>
		/// <param name="parent">the parent node, or null for a root</param>
		protected Base(Base parent)
		{
			m_parent = parent;
			if (null != parent)
				parent.m_children.Add(this);
		}
		#endregion

		#region Accessors

		/// <summary>
		/// The tag of this node.
		/// </summary>
		public abstract string Tag
		{
			get;
		}

		/// <summary>
		/// The parent node, or null for a root.
		/// </summary>
		public Base Parent
		{
			get { return m_parent; }
		}

		/// <summary>
		/// Does this node hold child nodes?
		/// </summary>
		public bool HasChildren
		{
			get { return m_children.Count > 0; }
		}
		#endregion

		#region Persistence

		/// <summary>
		/// Have this node persist its attributes.
		/// </summary>
		/// <param name="stream">The storage to be persisted to</param>
		/// <param name="msgSink">Where to accumulate messages</param>
		public void PersistAttributes(IPersistAttributes stream, IMsgSink msgSink)
		{
			Persist(stream, msgSink);
		}

		/// <summary>
		/// Persist this node's attributes; a node without attributes persists nothing.
		/// </summary>
		protected virtual void Persist(IPersistAttributes stream, IMsgSink msgSink)
		{
		}
		#endregion

		#region Traversal

		/// <summary>
		/// Start an element
		/// </summary>
		/// <param name="pp">parse parameters</param>
		public virtual bool StartElement(ParseParams pp)
		{
			return true;
		}

		/// <summary>
		/// End an element
		/// </summary>
		/// <param name="pp">parse parameters</param>
		public virtual bool EndElement(ParseParams pp)
		{
			return true;
		}

		public IEnumerator<Base> GetEnumerator()
		{
			return m_children.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion
	} // class Base
}

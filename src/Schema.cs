namespace BraveRia.Schema.VD
{
	#region Internal Schema
	/// <summary>
	/// A permissive schema: every tag is accepted and each created node is a ValidNodeRecord that
	/// carries its own rules.
	/// </summary>
	internal class InternalSchema : ISchema, ICreateNodes
	{
		#region ISchema Members

		public ICreateNodes Creator
		{
			get { return this; }
		}

		public IValidateNodes Validator
		{
			// No separate validator is supplied; validation happens inside the ValidNodeRecord
			// nodes themselves.
			get { return null; }
		}

		#endregion

		#region ICreateNodes Members

		public Base Create(string tag, Base parent)
		{
			return new ValidNodeRecord(tag, parent);
		}

		/// <summary>
		/// Is the tag known in this schema?
		/// </summary>
		/// <param name="tag">node tag</param>
		/// <returns>true if known</returns>
		public bool IsKnown(string tag)
		{
			// True is the safe way to respond, since we don't have any strict schema knowledge
			return true;
		}
		#endregion
	} // class InternalSchema
	#endregion

	/// <summary>
	/// The schema defined in the Schema namespace.
	/// </summary>
	public sealed class Schema
	{
		#region Construction

		/// <summary>
		/// Private constructor to prevent instantiation of the Schema
		/// </summary>
		private Schema()
		{
		}
		#endregion

		#region Accessors

		/// <summary>
		/// Internal representation of the Schema singleton.
		/// </summary>
		static readonly InternalSchema s = new InternalSchema();

		/// <summary>
		/// Get the Schema instance
		/// </summary>
		public static ISchema Instance
		{
			get
			{
				// One shared instance is returned to every caller, so all users share the same
				// creator.
				return s;
			}
		}
		#endregion
	} // class Schema 
}

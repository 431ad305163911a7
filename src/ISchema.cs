namespace BraveRia.Schema.VD
{
	/// <summary>
	/// A schema: what makes the nodes of a tree and what validates them.
	/// </summary>
	public interface ISchema
	{
		ICreateNodes Creator
		{
			get;
		}

		IValidateNodes Validator
		{
			get;
		}
	} // interface ISchema

	/// <summary>
	/// Makes the node for a tag.
	/// </summary>
	public interface ICreateNodes
	{
		/// <summary>
		/// Make the node for a tag under the given parent.
		/// </summary>
		Base Create(string tag, Base parent);

		/// <summary>
		/// Is the tag known in this schema?
		/// </summary>
		bool IsKnown(string tag);
	} // interface ICreateNodes

	/// <summary>
	/// Validates the nodes of a schema.
	/// </summary>
	public interface IValidateNodes
	{
	} // interface IValidateNodes
}

using System.Collections.Generic;

namespace BraveRia.Schema.VD
{
	/// <summary>
	/// Where messages are accumulated.
	/// </summary>
	public interface IMsgSink
	{
		/// <summary>
		/// Accumulate an error on a node.
		/// </summary>
		void AppendError(Base node, string message);
	} // interface IMsgSink

	/// <summary>
	/// Keeps each error in order as a line "tag: message".
	/// </summary>
	public class MsgList : List<string>, IMsgSink
	{
		public void AppendError(Base node, string message)
		{
			Add(node.Tag + ": " + message);
		}
	} // class MsgList
}

using System;
using System.IO;

namespace BraveRia.Schema.VD.Example
{
	/// <summary>
	/// A document node that keeps its tag.
	/// </summary>
	class Element : Base
	{
		string m_tag;

		public Element(string tag, Base parent)
			: base(parent)
		{
			m_tag = tag;
		}

		public override string Tag
		{
			get { return m_tag; }
		}
	} // class Element

	/// <summary>
	/// The document's schema: an Element for every tag.
	/// </summary>
	class DocumentSchema : ISchema, ICreateNodes
	{
		public ICreateNodes Creator
		{
			get { return this; }
		}

		public IValidateNodes Validator
		{
			get { return null; }
		}

		public Base Create(string tag, Base parent)
		{
			return new Element(tag, parent);
		}

		public bool IsKnown(string tag)
		{
			return true;
		}
	} // class DocumentSchema

	/// <summary>
	/// Loads a vocabulary, validates a document with it and prints the messages and the verdict.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (2 != args.Length)
			{
				Console.WriteLine("usage: Example <vocabulary.xml> <document.xml>");
				return 2;
			}

			bool valid;
			ValidNodeRecord vocabulary;
			using (StreamReader reader = new StreamReader(args[0]))
				vocabulary = (ValidNodeRecord)Parser.Parse(reader, Schema.Instance, null, null, out valid);

			MsgList messages = new MsgList();
			using (StreamReader reader = new StreamReader(args[1]))
				Parser.Parse(reader, new DocumentSchema(), vocabulary, messages, out valid);

			foreach (string message in messages)
				Console.WriteLine(message);
			Console.WriteLine(valid ? "valid" : "invalid");
			return valid ? 0 : 1;
		}
	} // class Program
}

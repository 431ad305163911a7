/*
 * Checks how Parser judges documents against small vocabularies, using a document schema that
 * makes a Node for every tag. Each test loads a vocabulary, parses a document, and asserts both
 * the verdict and the exact messages in order. Most messages are "tag: message" lines from
 * MsgList, so the expected strings pin the tag, the wording and the order together.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace BraveRia.Schema.VD.Tests
{
	/// <summary>
	/// The test's own document node: its start fails on an attribute "refuseStart", its end on
	/// "refuseEnd".
	/// </summary>
	class Node : Base
	{
		string m_tag;

		public Node(string tag, Base parent)
			: base(parent)
		{
			m_tag = tag;
		}

		public override string Tag
		{
			get { return m_tag; }
		}

		public override bool StartElement(ParseParams pp)
		{
			return !pp.XmlAttributes.ContainsKey("refuseStart");
		}

		public override bool EndElement(ParseParams pp)
		{
			return !pp.XmlAttributes.ContainsKey("refuseEnd");
		}
	} // class Node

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
			return new Node(tag, parent);
		}

		public bool IsKnown(string tag)
		{
			return true;
		}
	} // class DocumentSchema

	public class ValidationTests
	{
		/// <summary>
		/// Used in the plain form; ValidDocument also uses a braced form of another value, which
		/// the test expects to pass.
		/// </summary>
		const string G1 = "00000000-0000-0000-0000-000000000001";

		MsgList m_messages = new MsgList();

		/// <summary>
		/// Clears the list first so that each assertion sees only the messages from this one parse.
		/// </summary>
		bool Validate(ValidNodeRecord vocabulary, string document)
		{
			bool valid;
			m_messages.Clear();
			Parser.Parse(new StringReader(document), new DocumentSchema(), vocabulary, m_messages, out valid);
			return valid;
		}

		bool Validate(string vocabulary, string document)
		{
			return Validate(VocabularyTests.Load(vocabulary), document);
		}

		[Fact]
		public void ValidDocument()
		{
			// The vocabulary requires n on a; allows b once or twice with key k, guid g and
			// required x and y; and requires exactly one non-empty c under each b.
			string vocabulary = "<a req=\"n\"><b min=\"1\" max=\"2\" key=\"k\" guid=\"g\" req=\"x y\"><c num=\"1\" notempty=\"true\"/></b></a>";
			string document = "<a n=\"\"><b k=\"1\" g=\"" + G1 + "\" x=\"\" y=\"\"><c><d/></c></b><b k=\"2\" g=\"{00000000-0000-0000-0000-000000000002}\" x=\"\" y=\"\"><c><e>text</e></c></b></a>";
			Assert.True(Validate(vocabulary, document));
			Assert.Empty(m_messages);
		}

		[Fact]
		public void MissingKeyAndGuidOrMalformedGuid()
		{
			Assert.False(Validate("<a><b key=\"k\" guid=\"g\"/></a>", "<a><b/></a>"));
			Assert.Equal(new string[] { "b: Missing key attribute: k", "b: Missing guid attribute: g" }, m_messages);
			Assert.False(Validate("<a><b key=\"k\" guid=\"g\"/></a>", "<a><b k=\"1\" g=\"x\"/></a>"));
			Assert.Equal(new string[] { "b: Invalid guid attribute: g" }, m_messages);
		}

		[Fact]
		public void RequiredAttributes()
		{
			// The first b lacks only y and gets the singular wording; the second lacks both and
			// gets the plural wording with the names in order.
			Assert.False(Validate("<a><b req=\"x y\"/></a>", "<a><b x=\"\"/><b/></a>"));
			Assert.Equal(new string[] { "b: Required attribute missing: y", "b: Required attributes missing: x y" }, m_messages);
		}

		[Fact]
		public void DuplicatesAmongSiblingsOnly()
		{
			string b = "<b k=\"1\" g=\"" + G1 + "\"/>";
			// Only the two b elements under the first a share key and guid; the lone b under the
			// second a is not reported.
			Assert.False(Validate("<r><a><b key=\"k\" guid=\"g\"/></a></r>", "<r><a>" + b + b + "</a><a>" + b + "</a></r>"));
			string key = "b: Duplicate key k=\"1\"";
			string guid = "b: Duplicate guid g=\"" + G1 + "\"";
			Assert.Equal(new string[] { key, key, guid, guid }, m_messages);
		}

		[Fact]
		public void NotEmpty()
		{
			Assert.False(Validate("<a><b notempty=\"true\"/></a>", "<a><b>text</b></a>"));
			Assert.Equal(new string[] { "b: This node should not be empty" }, m_messages);
		}

		[Fact]
		public void Cardinality()
		{
			ValidNodeRecord vocabulary = VocabularyTests.Load("<a><b min=\"2\" max=\"3\"/><c num=\"1\"/><d max=\"1\"/></a>");
			Assert.False(Validate(vocabulary, "<a><b/><d/><d/></a>"));
			// Cardinality errors are reported on the parent as "[min, count, max] tag": b is seen
			// once against 2..3, c zero times against 1..1, and d twice against a max of 1, with a
			// blank min.
			Assert.Equal(new string[] { "a: [ 2, 1, 3] b", "a: [ 1, 0, 1] c", "a: [  , 2, 1] d" }, m_messages);
			// The same vocabulary is reused, so its counts must start again from zero; four b
			// exceed 3, and the absent d has no min to break.
			Assert.False(Validate(vocabulary, "<a><b/><b/><b/><b/><c/></a>"));
			Assert.Equal(new string[] { "a: [ 2, 4, 3] b" }, m_messages);
		}

		[Fact]
		public void DocumentNodeVerdictCounts()
		{
			ValidNodeRecord vocabulary = VocabularyTests.Load("<a><b/></a>");
			Assert.False(Validate(vocabulary, "<a><b refuseStart=\"\"/></a>"));
			Assert.False(Validate(vocabulary, "<a refuseEnd=\"\"/>"));
			// Both documents are expected to fail without adding any message.
			Assert.Empty(m_messages);
		}

		[Fact]
		public void ResetAfterFailedDocument()
		{
			ValidNodeRecord vocabulary = VocabularyTests.Load("<a><b num=\"1\" guid=\"g\"/></a>");
			// The unclosed document throws after two b with the same guid have been counted; the
			// next parse must still pass, so nothing counted here may carry over.
			Assert.Throws<XmlException>(delegate { Validate(vocabulary, "<a><b g=\"" + G1 + "\"/><b g=\"" + G1 + "\"/>"); });
			Assert.True(Validate(vocabulary, "<a><b g=\"" + G1 + "\"/></a>"));
			Assert.Empty(m_messages);
		}
	} // class ValidationTests
}

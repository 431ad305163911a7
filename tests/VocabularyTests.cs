/*
 * Checks the vocabulary schema: that Schema.Instance is a single shared instance whose creator
 * accepts any tag and links records to their parents, and that loading vocabulary XML turns its
 * attributes into rules on each record, throwing when a value cannot be converted.
 */
using System;
using System.IO;
using Xunit;

namespace BraveRia.Schema.VD.Tests
{
	public class VocabularyTests
	{
		/// <summary>
		/// Parses with no vocabulary and no message sink, ignores the verdict, and returns the root
		/// cast to a record.
		/// </summary>
		internal static ValidNodeRecord Load(string xml)
		{
			bool valid;
			return (ValidNodeRecord)Parser.Parse(new StringReader(xml), Schema.Instance, null, null, out valid);
		}

		[Fact]
		public void InstanceCreatesRecords()
		{
			ISchema schema = Schema.Instance;
			Assert.Same(schema, Schema.Instance);
			Assert.Null(schema.Validator);
			Assert.True(schema.Creator.IsKnown("anything"));

			Base parent = schema.Creator.Create("a", null);
			ValidNodeRecord b = (ValidNodeRecord)schema.Creator.Create("b", parent);
			Assert.Equal("b", b.Tag);
			Assert.Same(parent, b.Parent);
			Assert.Same(b, Assert.Single(parent));
		}

		[Fact]
		public void LoadReadsRules()
		{
			ValidNodeRecord library = Load("<library req=\"name\"><book min=\"1\" max=\"3\" key=\"isbn\" guid=\"id\" req=\"title author\"><chapter num=\"2\" notempty=\"true\"/></book></library>");
			Assert.Equal("library", library.Tag);
			// An element without max or key gets 0 and null.
			Assert.Equal(0u, library.Max);
			Assert.Null(library.Key);
			Assert.False(library.Notempty);

			ValidNodeRecord book = (ValidNodeRecord)Assert.Single(library);
			Assert.Equal("book", book.Tag);
			Assert.Equal(1u, book.Min);
			Assert.Equal(3u, book.Max);
			Assert.Equal("isbn", book.Key);
			Assert.Equal("id", book.Guid);

			ValidNodeRecord chapter = (ValidNodeRecord)Assert.Single(book);
			Assert.Equal("chapter", chapter.Tag);
			// A single num sets both Min and Max.
			Assert.Equal(2u, chapter.Min);
			Assert.Equal(2u, chapter.Max);
			Assert.True(chapter.Notempty);
		}

		[Fact]
		public void RuleThatDoesNotConvertThrows()
		{
			// Values that XmlConvert cannot read, such as "x" for a number or "yes" for a flag,
			// are expected to throw out of Load.
			Assert.Throws<FormatException>(delegate { Load("<a min=\"x\"/>"); });
			Assert.Throws<FormatException>(delegate { Load("<a notempty=\"yes\"/>"); });
		}
	} // class VocabularyTests
}

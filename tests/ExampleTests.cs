/*
 * Runs the example program on the vocabulary and document in an example folder beside the test
 * binaries, capturing console output to check the first message, the verdict and both exit codes.
 */
using System;
using System.IO;
using Xunit;

namespace BraveRia.Schema.VD.Tests
{
	public class ExampleTests
	{
		[Fact]
		public void ExamplePrintsMessagesAndVerdict()
		{
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			string folder = Path.Combine(AppContext.BaseDirectory, "example");
			Assert.Equal(1, Example.Program.Main(new string[] { Path.Combine(folder, "vocabulary.xml"), Path.Combine(folder, "document.xml") }));
			string[] lines = output.ToString().Split(Environment.NewLine);
			Assert.Equal("book: Required attribute missing: author", lines[0]);
			// Messages are printed before the verdict, so index 6 means the document yields
			// exactly six messages.
			Assert.Equal("invalid", lines[6]);
			Assert.Equal(2, Example.Program.Main(new string[0]));
		}
	} // class ExampleTests
}

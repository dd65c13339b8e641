using System.IO;
using System.Linq;
using WordExpander.Model;
using WordExpander.Properties;
using Xunit;

namespace WordExpander.Tests
{
	public class ImportExportTests
	{
		private static string TempFile(string extension, string content)
		{
			string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
			File.WriteAllText(file, content);
			return file;
		}

		[Fact]
		public void PlainTextImportsAPhraseALineAndMakesShortcutsWhenAutoGenerateIsOn()
		{
			Settings.Default.AutoGenerateShortcut = true;
			var library = new PhraseLibrary();

			int count = library.Import(TempFile(".txt", "Best regards John\nThank you\n"));

			Assert.Equal(2, count);
			Assert.Equal(new[] { "Best regards John", "Thank you" }, library.Phrases.Select(p => p.Phrase));
			Assert.Equal(new[] { "brj", "ty" }, library.Phrases.Select(p => p.Shortcut));

			Settings.Default.AutoGenerateShortcut = false;
			library.Import(TempFile(".txt", "Kind regards\n"));
			Assert.Equal(string.Empty, library.Phrases[2].Shortcut);
		}

		[Fact]
		public void CsvImportsDescriptionPhraseAndShortcut()
		{
			var library = new PhraseLibrary();

			int count = library.Import(TempFile(".csv", "Greeting,\"Hello, world\",hw\nBye,Good bye,gb,ignored\n"));

			Assert.Equal(2, count);
			Assert.Equal(new[] { "Greeting|Hello, world|hw", "Bye|Good bye|gb" }, library.Phrases.Select(p => p.Description + "|" + p.Phrase + "|" + p.Shortcut));
		}

		[Fact]
		public void AnExportImportsBackWithDescriptionAndShortcut()
		{
			var library = new PhraseLibrary();
			library.Phrases.Add(new PhraseReplacement { Phrase = "Thanks for your help.", Shortcut = "tfyh" });
			library.Phrases.Add(new PhraseReplacement { Phrase = "Sincerely", Description = "Closing, formal", Shortcut = "sinc" });
			string file = TempFile(".csv", string.Empty);
			library.Export(file);
			Assert.StartsWith("Description,Shortcut,", File.ReadAllText(file));

			var imported = new PhraseLibrary();
			Assert.Equal(2, imported.Import(file));

			Assert.Equal(new[] { "Thanks for your help.|tfyh", "Closing, formal|sinc" }, imported.Phrases.Select(p => p.Description + "|" + p.Shortcut));
		}

		[Fact]
		public void AutoCorrectImportsTypoAndCorrection()
		{
			var library = new AutoCorrectLibrary();
			library.Autocorrects.Add(new AutoCorrection { Typo = "teh", Correction = "the" });

			int count = library.Import(TempFile(".csv", "Googel,Google\nRObert,Robert\n"));

			Assert.Equal(2, count);
			Assert.Equal(new[] { "teh|the", "Googel|Google", "RObert|Robert" }, library.Autocorrects.Select(c => c.Typo + "|" + c.Correction));
		}
	}
}

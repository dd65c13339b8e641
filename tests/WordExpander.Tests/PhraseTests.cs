using System;
using WordExpander.Model;
using WordExpander.Properties;
using Xunit;

namespace WordExpander.Tests
{
	public class PhraseTests
	{
		[Fact]
		public void EndEditFillsAnEmptyPhraseFromTheDescriptionAndMakesTheShortcut()
		{
			Settings.Default.AutoGenerateShortcut = true;
			var phrase = new PhraseReplacement { Description = "Best regards John" };
			phrase.BeginEdit();

			phrase.EndEdit();

			Assert.Equal("Best regards John", phrase.Phrase);
			Assert.Equal("brj", phrase.Shortcut);
			Assert.False(phrase.IsEditing);
		}

		[Fact]
		public void TheDescriptionFallsBackToTheFirstFiveWordsOfThePhrase()
		{
			var phrase = new PhraseReplacement { Phrase = "Thank you\r\nvery  much for your help" };

			Assert.Equal("Thank you very much for", phrase.Description);

			phrase.Description = "Thanks";
			Assert.Equal("Thanks", phrase.Description);
		}

		[Fact]
		public void FitsMatchesTheShortcutStartAndFitsEasyCompleteTheDescriptionStart()
		{
			var phrase = new PhraseReplacement { Phrase = "Best regards", Shortcut = "BR" };

			Assert.True(phrase.Fits("b", "b"));
			Assert.True(phrase.Fits("Br", "br"));
			Assert.False(phrase.Fits("bx", "bx"));
			Assert.True(phrase.FitsEasyComplete("best r"));
			Assert.False(phrase.FitsEasyComplete("regards"));
		}

		[Fact]
		public void GetShortcutTakesTheInitialsWithoutPlaceholdersOrTheWholeSingleWord()
		{
			Assert.Equal("brj", "Best Regards {#date#} John".GetShortcut());
			Assert.Equal("hello", "{#cursor#}Hello".GetShortcut());
		}

		[Fact]
		public void MacrosReplaceDateAndTimeAndGiveTheCursorIndex()
		{
			Assert.Equal("On " + DateTime.Now.ToShortDateString(), Macros.ReplacePlaceholder("On {#date#}"));
			Assert.DoesNotContain("{#time#}", Macros.ReplacePlaceholder("At {#time#}"));
			Assert.Equal("Dear , hi", Macros.RemovePlaceholder("Dear {#cursor#}, hi{#date#}"));

			string text = "Dear {#cursor#}, hi";
			Assert.Equal(5, Macros.GetIndexOfCursorMacroAndRemovePlaceholder(ref text));
			Assert.Equal("Dear , hi", text);
			Assert.Equal(-1, Macros.GetIndexOfCursorMacroAndRemovePlaceholder(ref text));
		}

		[Fact]
		public void AutoCorrectionFitsTheTypoAsTypedAndMatchesSearchesInBothFields()
		{
			var correction = new AutoCorrection { Typo = "RObert", Correction = "Robert" };

			Assert.True(correction.Fits("RObert", "robert"));
			Assert.False(correction.Fits("Robert", "robert"));
			Assert.True(correction.IsMatch("obe"));
			Assert.False(correction.IsMatch("x"));
			Assert.True(new AutoCorrection { Typo = "teh", Correction = "the" }.IsMatch("the"));
		}
	}
}

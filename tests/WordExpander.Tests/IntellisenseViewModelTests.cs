using System.Collections.Generic;
using System.Linq;
using Common.WindowsInput;
using WordExpander.Model;
using WordExpander.Properties;
using WordExpander.ViewModels;
using Xunit;

namespace WordExpander.Tests
{
	public class IntellisenseViewModelTests
	{
		private readonly List<string> _replaced = new List<string>();
		private readonly IntellisenseViewModel _viewModel = new IntellisenseViewModel();
		private readonly Libraries _libraries = Libraries.CreateDummy();

		public IntellisenseViewModelTests()
		{
			Settings.Default.DetectionActive = true;
			Settings.Default.DetectTAB = false;
			Settings.Default.ConfirmationKey = "Tab";
			Settings.Default.LeadingDelimiters = "<{[(\"'";
			Settings.Default.TrailingDelimiters = ">:;,.?!-)]}\"'";
			// "MT terms" before "MT phrases"; the autocorrect library last.
			_libraries[0].Priority = 2;
			_libraries[1].Priority = 1;
			_libraries[2].Priority = 3;
			foreach (var library in _libraries) library.IsEnabled = true;
			_viewModel.SetLibraries(_libraries);
			_viewModel.ReplaceWord = (word, text) => _replaced.Add(word + ">" + text);
		}

		private bool Type(string text)
		{
			bool swallowed = false;
			foreach (char c in text)
			{
				var key = c == ' ' ? VirtualKeyCode.SPACE : (VirtualKeyCode)char.ToUpper(c);
				swallowed = _viewModel.KeyDown(key, c);
			}
			return swallowed;
		}

		private IEnumerable<string> Shortcuts
		{
			get { return _viewModel.Matches.Select(p => p.Shortcut); }
		}

		[Fact]
		public void TypingAShortcutStartOffersItsPhrasesInPriorityOrder()
		{
			((PhraseLibrary)_libraries[1]).Phrases.Add(new PhraseReplacement { Phrase = "Formal letter", Shortcut = "fl" });

			Type("f");

			Assert.Equal(new[] { "fl", "feel", "form", "feedback", "color" }, Shortcuts);
		}

		[Fact]
		public void ADisabledLibraryOffersNothing()
		{
			_libraries[1].IsEnabled = false;

			Type("tf");

			Assert.Empty(_viewModel.Matches);
		}

		[Fact]
		public void BackspaceShortensTheWordAndSpaceEndsIt()
		{
			Type("tfy");
			Assert.Equal(new[] { "tfyb", "tfyc", "tfyf", "tfyh" }, Shortcuts);

			_viewModel.KeyDown(VirtualKeyCode.BACK, '\b');
			Assert.Equal("tf", _viewModel.Word);
			Assert.Equal(5, _viewModel.Matches.Count);

			Type(" ");
			Assert.Equal(string.Empty, _viewModel.Word);
			Assert.Empty(_viewModel.Matches);
		}

		[Fact]
		public void ADescriptionStartOffersThatPhrase()
		{
			Type("Patient");

			Assert.Equal(new[] { "ppa" }, Shortcuts);
		}

		[Fact]
		public void TheConfirmationKeyTakesTheSelectedPhraseAndIsSwallowed()
		{
			Type("tfy");
			Assert.True(_viewModel.KeyDown(VirtualKeyCode.DOWN, '\0'));
			Assert.True(_viewModel.KeyDown(VirtualKeyCode.DOWN, '\0'));
			Assert.True(_viewModel.KeyDown(VirtualKeyCode.UP, '\0'));

			Assert.True(_viewModel.KeyDown(VirtualKeyCode.TAB, '\t'));

			Assert.Equal(new[] { "tfy>Thanks for your consideration." }, _replaced);
			Assert.Empty(_viewModel.Matches);
		}

		[Fact]
		public void NothingIsOfferedWhileDetectionIsOff()
		{
			Settings.Default.DetectionActive = false;

			Assert.False(Type("tf"));

			Assert.Empty(_viewModel.Matches);
		}

		[Fact]
		public void ATypoFollowedByASpaceOrATrailingDelimiterIsReplacedKeepingTheKey()
		{
			Assert.True(Type("Googel,"));
			Assert.True(Type("Googel "));
			Type("Googel");
			Assert.True(_viewModel.KeyDown(VirtualKeyCode.RETURN, '\r'));
			Assert.Equal(new[] { "Googel>Google,", "Googel>Google ", "Googel>Google\n" }, _replaced);

			_libraries[2].IsEnabled = false;
			Assert.False(Type("RObert."));
			Assert.Equal(3, _replaced.Count);
		}
	}
}

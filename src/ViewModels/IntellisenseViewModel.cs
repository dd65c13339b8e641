namespace WordExpander.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Common.WindowsInput;
    using WordExpander.Common;
    using WordExpander.Keyboard;
    using WordExpander.Model;
    using WordExpander.Properties;

    /// <summary>
    /// Keeps the word being typed in another program and the phrases that match it. It makes no
    /// WPF or Windows call: the window hands in the keys and replaces the word.
    /// </summary>
    public class IntellisenseViewModel : BindableObject
    {
        private Libraries _libraries;

        public void SetLibraries(Libraries libraries)
        {
            _libraries = libraries;
            EndWord();
        }

        public string Word
        {
            get { return Get(() => Word, string.Empty); }
            private set { Set(() => Word, value); }
        }

        /// <summary>
        /// The phrases offered for the word; the window shows them while there are any.
        /// </summary>
        public List<PhraseReplacement> Matches
        {
            get { return Get(() => Matches, new List<PhraseReplacement>()); }
            private set { Set(() => Matches, value); }
        }

        public int SelectedIndex
        {
            get { return Get(() => SelectedIndex); }
            set { Set(() => SelectedIndex, value); }
        }

        /// <summary>
        /// Supplied by the window: erases the typed word (the first argument) and types the text
        /// (the second) in its place.
        /// </summary>
        public Action<string, string> ReplaceWord { get; set; }

        /// <summary>
        /// Takes a key pressed in another program, with the character it types ('\0' for none).
        /// Returns true when the key is to be swallowed.
        /// </summary>
        public bool KeyDown(VirtualKeyCode key, char character)
        {
            if (!Settings.Default.DetectionActive || ApplicationFocusHandler.ThisApplicationFocused)
            {
                EndWord();
                return false;
            }

            if (Matches.Count > 0)
            {
                if (key == VirtualKeyCode.UP || key == VirtualKeyCode.DOWN)
                {
                    SelectedIndex = Math.Max(0, Math.Min(Matches.Count - 1, SelectedIndex + (key == VirtualKeyCode.UP ? -1 : 1)));
                    return true;
                }

                if (key == VirtualKeyCode.ESCAPE)
                {
                    EndWord();
                    return true;
                }

                if (IsConfirmationKey(key))
                {
                    ReplaceWord(Word, Matches[SelectedIndex].Phrase);
                    EndWord();
                    return true;
                }
            }

            bool endsTypo = key == VirtualKeyCode.SPACE || key == VirtualKeyCode.RETURN || Settings.Default.TrailingDelimiters.IndexOf(character) != -1;
            if (char.IsLetterOrDigit(character))
            {
                Word += character;
            }
            else if (key == VirtualKeyCode.BACK)
            {
                if (Word.Length > 0) Word = Word.Substring(0, Word.Length - 1);
            }
            else if (endsTypo || (key == VirtualKeyCode.TAB && Settings.Default.DetectTAB) || Settings.Default.LeadingDelimiters.IndexOf(character) != -1)
            {
                string word = Word;
                EndWord();
                // Space, Return or a trailing delimiter after a typo puts the correction in its place,
                // the key kept (Return as a line break).
                AutoCorrection correction = endsTypo ? FindCorrection(word) : null;
                if (correction != null)
                {
                    ReplaceWord(word, correction.Correction + (key == VirtualKeyCode.RETURN ? "\n" : character.ToString()));
                    return true;
                }
                return false;
            }

            UpdateMatches();
            return false;
        }

        /// <summary>
        /// Forgets the word and hides the list.
        /// </summary>
        public void EndWord()
        {
            Word = string.Empty;
            UpdateMatches();
        }

        private IEnumerable<Library> EnabledLibraries
        {
            get { return _libraries == null ? Enumerable.Empty<Library>() : _libraries.Where(l => l.IsEnabled).OrderBy(l => l.Priority); }
        }

        /// <summary>
        /// The phrases whose shortcut fits the word, in library priority order, then those whose
        /// description starts with it.
        /// </summary>
        private void UpdateMatches()
        {
            string lowerWord = Word.ToLower();
            var phrases = Word.Length == 0 ? new List<PhraseReplacement>() : EnabledLibraries.OfType<PhraseLibrary>().SelectMany(l => l.Phrases).ToList();
            Matches = phrases.Where(p => p.Fits(Word, lowerWord)).Concat(phrases.Where(p => p.FitsEasyComplete(lowerWord))).Distinct().ToList();
            SelectedIndex = 0;
        }

        private AutoCorrection FindCorrection(string word)
        {
            return EnabledLibraries.OfType<AutoCorrectLibrary>().SelectMany(l => l.Autocorrects).FirstOrDefault(c => c.Fits(word, word.ToLower()));
        }

        /// <summary>
        /// Settings.ConfirmationKey names a key as ConfigurationViewModel lists it; "Shift" stands for
        /// either Shift key.
        /// </summary>
        private static bool IsConfirmationKey(VirtualKeyCode key)
        {
            VirtualKeyCode confirmationKey;
            return Enum.TryParse(Settings.Default.ConfirmationKey, true, out confirmationKey)
                && (key == confirmationKey || (confirmationKey == VirtualKeyCode.SHIFT && (key == VirtualKeyCode.LSHIFT || key == VirtualKeyCode.RSHIFT)));
        }
    }
}

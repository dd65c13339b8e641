/*
 * Holds the state behind a view of one phrase replacement. The delete and execute commands come
 * from the caller, while the shortcut and description commands are built here and derive their
 * values from the phrase text. The constructor decides from the settings whether the donate hint
 * shows. Read-only mode drives whether macros are enabled. Content edits can regenerate the
 * shortcut.
 */
using System;
using System.Windows.Input;
using WordExpander.Common;
using WordExpander.Model;
using WordExpander.Properties;

namespace WordExpander.ViewModels
{
    public class PhraseDetailViewModel : BindableObject
    {
        public PhraseDetailViewModel(ICommand deleteItemCmd, ICommand executeItemCmd)
        {
            this.ExecutePhraseCommand = executeItemCmd;
            this.DeleteItemCommand = deleteItemCmd;

            // The can-execute check rejects a null Phrase, because the action dereferences
            // Phrase.Phrase.
            MakeShortcutCommand = new RelayCommand(
                                          o => Phrase.Shortcut = Phrase.Phrase.GetShortcut(),
                                          o => Phrase != null && !IsReadOnly);
            // Passes 5 to GetLeadingWords on the phrase text to form the description.
            MakeDescriptionCommand = new RelayCommand(
                                              o => Phrase.Description = Phrase.Phrase.GetLeadingWords(5),
                                              o => Phrase != null && !IsReadOnly);

            // The hint shows only after the first startup, once the delay has passed; with
            // DaysToShowDonate 7, it shows from seven days after FirstStartTimeStamp.
            if (!Settings.Default.FirstStartup)
            {
                if (Settings.Default.FirstStartTimeStamp.AddDays(Settings.Default.DaysToShowDonate) <= DateTime.Now)
                {
                    WantMoreVisible = true;
                    // Returning here keeps the final assignment from resetting the flag to false.
                    return;
                }
            }
            WantMoreVisible = false;
        }

        public void SetPhrase(PhraseReplacement phrase)
        {
            this.Phrase = phrase;
        }

        /// <summary>
        /// Every set also writes the inverse to MacrosEnabled.
        /// </summary>
        public bool IsReadOnly { get { return this.Get(() => IsReadOnly); } set { this.Set(() => IsReadOnly, value); 
            MacrosEnabled = !IsReadOnly;} }

        public bool WantMoreVisible { get { return this.Get(() => WantMoreVisible); } set { this.Set(() => WantMoreVisible, value); } }
        public bool MacrosEnabled { get { return this.Get(() => MacrosEnabled); } set { this.Set(() => MacrosEnabled, value); } }
        public PhraseReplacement Phrase { get { return this.Get(() => Phrase); }
            private set { this.Set(() => Phrase, value); } }
        public string PhraseContent
        {
            get { return this.Get(() => PhraseContent); }
            // With AutoGenerateShortcut on, each content change overwrites Shortcut with a value
            // derived from the new text.
            set { this.Set(() => PhraseContent, value); if (Settings.Default.AutoGenerateShortcut) {
                Shortcut = value.GetShortcut();
            }}
        }
        public string Shortcut
        {
            get { return this.Get(() => Shortcut); }
            private set { this.Set(() => Shortcut, value); }
        }
    
        public ICommand ExecutePhraseCommand { get; private set; }
        public ICommand DeleteItemCommand { get; private set; }

        public ICommand MakeShortcutCommand { get; private set; }
        public ICommand MakeDescriptionCommand { get; private set; }
    }
}

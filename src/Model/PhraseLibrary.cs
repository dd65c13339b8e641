using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using WordExpander.Common;
using System.Collections;
using System.IO;
using Common;
using Common.Csv;
namespace WordExpander.Model
{
	[DataContract]
	[KnownType(typeof(PhraseReplacement))]
	public class PhraseLibrary : Library
	{

		public PhraseLibrary()
		{
			this.Phrases = new List<PhraseReplacement>();
		}



		[DataMember(Name = "Replacements")]
		public List<PhraseReplacement> Phrases
		{
			get { return Get(() => Phrases); }
			set { Set(() => Phrases, value); }
		}



		public void Export(string fileName)
		{
			//! exports phrases to csv format
			IEnumerable<PhraseReplacement> phrases = Replacements.Cast<PhraseReplacement>();

			var csvSettings = new CsvSettings(new[] { "Description", "Shortcut" });
			csvSettings.FirstRowIsHeader = true;
			CsvUtils.Export<PhraseReplacement>(phrases, fileName, csvSettings);
		}

		public override int Import(string fileName)
		{
			int count = 0;

			ImportType libType;

			if (IsPELibrary(fileName))
				libType = ImportType.PELibrary;
			else if (IsPlainText(fileName))
				libType = ImportType.PlainText;
			else
				libType = ImportType.Csv;

			IEnumerable<PhraseReplacement> importedPhrases = ImportLibrary(fileName, libType);

			foreach (var p in importedPhrases)
			{
				if (String.IsNullOrEmpty(p.Phrase))
					p.Phrase = p.Description;

				//! generate shortcut from phrase
				if (String.IsNullOrEmpty(p.Shortcut) && Properties.Settings.Default.AutoGenerateShortcut)
					p.Shortcut = p.Phrase.GetShortcut();

				Phrases.Add(p);
				count++;
			}

			return count;
		}

		private static bool IsPELibrary(string fileName)
		{
            using(StreamReader sr = new StreamReader(fileName))
            {
                string firstLine = sr.ReadLine();

                return firstLine.StartsWith("Hint,Short,Hotkey");
            }
            
		}

		private static bool IsOwnExport(string fileName)
		{
		    using(StreamReader sr = new StreamReader(fileName))
            {
                return sr.ReadLine().StartsWith("Description,Shortcut,");
            }
		}

		private static bool IsPlainText(string fileName)
		{
			return fileName.ToLower().EndsWith(".txt");
		}



		private static IEnumerable<PhraseReplacement> ImportLibrary(string fileName, ImportType type)
		{
			CsvSettings csvSettings = null;

			if (type == ImportType.PELibrary || IsOwnExport(fileName))
			{
				csvSettings = new CsvSettings(new[] { "Description", "Shortcut" });
				csvSettings.FirstRowIsHeader = true;
			}
			else if (type == ImportType.PlainText)
				csvSettings = new CsvSettings(new[] { "Phrase" });
			else
				csvSettings = new CsvSettings(new[] { "Description", "Phrase", "Shortcut" });

			return CsvUtils.Import<PhraseReplacement>(fileName, csvSettings);
		}

		#region Implementation of abstract methods

		protected override IEnumerable<IReplacement> GetReplacements()
		{
			return Phrases;
		}

		#endregion
	}
}

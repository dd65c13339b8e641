using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.Csv;

namespace WordExpander.Model
{
	[DataContract]
	[KnownType(typeof(AutoCorrection))]
	public class AutoCorrectLibrary : Library
	{
		public AutoCorrectLibrary()
		{
			this.Autocorrects = new List<AutoCorrection>();
		}

		[DataMember]
		public List<AutoCorrection> Autocorrects
		{
			get { return Get(() => Autocorrects); }
			set { Set(() => Autocorrects, value); }
		}

		/// <summary>
		/// Reads a CSV file of Typo,Correction rows, without header.
		/// </summary>
		public override int Import(string fileName)
		{
			var importedCorrections = new List<AutoCorrection>(CsvUtils.Import<AutoCorrection>(fileName, new CsvSettings(new[] { "Typo", "Correction" })));
			Autocorrects.AddRange(importedCorrections);
			return importedCorrections.Count;
		}

		protected override IEnumerable<IReplacement> GetReplacements()
		{
			return Autocorrects;
		}
	}
}

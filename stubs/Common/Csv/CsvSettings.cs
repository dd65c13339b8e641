// Stand-in for the maker's shared Common library, which no registry serves: the column layout of a CSV file.
namespace Common.Csv
{
	public class CsvSettings
	{
		public CsvSettings(string[] columns)
		{
			Columns = columns;
		}

		/// <summary>
		/// The property names that the fields of a row map to, by position.
		/// </summary>
		public string[] Columns { get; private set; }

		public bool FirstRowIsHeader { get; set; }
	}
}

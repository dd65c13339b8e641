namespace WordExpander.Model
{
	public enum ImportType
	{
		PELibrary,
		PlainText,
		Csv
	}
}

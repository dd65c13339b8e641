namespace WordExpander.Model
{
	/// <summary>
	/// An entry of a library: a phrase or an autocorrection.
	/// </summary>
	public interface IReplacement
	{
		void CopyTo( IReplacement target );

		/// <summary>
		/// Whether the entry fits the word being typed, given as typed and lower-cased.
		/// </summary>
		bool Fits( string input, string lowerInput );

		bool IsEmpty();
	}
}

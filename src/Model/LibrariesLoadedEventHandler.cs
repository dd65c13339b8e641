namespace WordExpander.Model
{
	public delegate void LibrariesLoadedEventHandler( Libraries libs );
}

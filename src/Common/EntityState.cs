namespace WordExpander.Common
{
    public enum EntityState
    {
        Clean,
        Dirty
    }
}

namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>The database engines the data access layer reaches; the name is the provider's invariant name.</summary>
    public enum DatabaseType
    {
        SQLServer
    }
}

namespace SoldeVex.PriveBex.Data.Access
{
    /// <summary>A named value that a query takes as a parameter.</summary>
    public class DbParameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}

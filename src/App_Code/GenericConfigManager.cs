namespace FT.GenericBL
{
    /// <summary>
    /// Renaming a value here needs the same rename in configuration.
    /// </summary>
    public class GenericConfigManager
    {
        // Name of the payment gateway database's connection string in web.config
        public const string PG_CONN_STRING = "PGConnection";
    }
}

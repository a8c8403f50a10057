// Stand-in for Enterprise Library's Data Access Application Block, which no registry here serves:
// only the members that the site calls, handing on to MySqlConnector against MariaDB.
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string name, bool bUnused)
        {
            return new Database(ConfigurationManager.ConnectionStrings[name].ConnectionString);
        }
    }

    public class Database
    {
        private readonly string strConnectionString;

        public Database(string connectionString)
        {
            strConnectionString = connectionString;
        }

        public DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            using (MySqlConnection connection = new MySqlConnection(strConnectionString))
            using (MySqlCommand command = new MySqlCommand(storedProcedureName, connection))
            {
                command.CommandType = CommandType.StoredProcedure;
                connection.Open();
                MySqlCommandBuilder.DeriveParameters(command);
                // Values go to the derived parameters by position, without the count check
                // Enterprise Library makes, which throws when the numbers differ.
                for (int i = 0; i < parameterValues.Length; i++)
                {
                    command.Parameters[i].Value = parameterValues[i];
                }

                DataSet dsResult = new DataSet();
                new MySqlDataAdapter(command).Fill(dsResult);
                return dsResult;
            }
        }
    }
}

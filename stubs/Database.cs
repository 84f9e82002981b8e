// Stand-in for Enterprise Library Data's Database, whose package is not served here: only the five
// members the data-access classes call, doing the work on MariaDB through MySqlConnector.
using MySqlConnector;
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class Database
    {
        private readonly string connectionString;

        public Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>A new, closed connection for the connection string.</summary>
        public DbConnection CreateConnection()
        {
            return new MySqlConnection(connectionString);
        }

        /// <summary>
        /// A stored-procedure command whose parameters are read from the server and given the
        /// values by position; null is sent as DBNull.
        /// </summary>
        public DbCommand GetStoredProcCommand(string storedProcedureName, params object[] parameterValues)
        {
            var command = new MySqlCommand(storedProcedureName) { CommandType = CommandType.StoredProcedure };
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                command.Connection = connection;
                MySqlCommandBuilder.DeriveParameters(command);
                command.Connection = null;
            }
            if (command.Parameters.Count != parameterValues.Length)
                throw new InvalidOperationException(string.Format("{0} takes {1} parameters, {2} values were given.", storedProcedureName, command.Parameters.Count, parameterValues.Length));
            for (int i = 0; i < parameterValues.Length; i++)
                command.Parameters[i].Value = parameterValues[i] ?? DBNull.Value;
            return command;
        }

        /// <summary>Runs the command on a connection of its own, which closes with the reader.</summary>
        public IDataReader ExecuteReader(DbCommand command)
        {
            var connection = CreateConnection();
            try
            {
                connection.Open();
                command.Connection = connection;
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            using (var connection = CreateConnection())
            {
                connection.Open();
                command.Connection = connection;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>The value of an output parameter after the command has run.</summary>
        public object GetParameterValue(DbCommand command, string name)
        {
            return command.Parameters[name].Value;
        }
    }
}

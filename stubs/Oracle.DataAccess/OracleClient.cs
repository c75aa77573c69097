// Stand-in for Oracle's client library Oracle.DataAccess.Client: only the members that operation.cs
// calls, and what a caller needs to build its parameters. All work is handed to MariaDB (run with
// sql_mode=ORACLE) through MySqlConnector; the schema named by USER ID is the MariaDB database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using MySqlConnector;
using Oracle.DataAccess.Types;

namespace Oracle.DataAccess.Client
{
    public enum OracleDbType
    {
        RefCursor = 121
    }

    public sealed class OracleConnection : IDisposable
    {
        /// <summary>
        /// Server and account of the MariaDB that stands in for every DATA SOURCE, as a MySqlConnector
        /// connection string.
        /// </summary>
        public const string ServerVariable = "ORACLE_STANDIN_MARIADB";
        internal readonly MySqlConnection Connection;

        public OracleConnection(string connectionString)
        {
            var oracle = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var builder = new MySqlConnectionStringBuilder(Environment.GetEnvironmentVariable(ServerVariable)
                ?? "Server=127.0.0.1;Port=3307;User ID=gstr;Password=gstr");
            builder.Database = (string)oracle["user id"];
            oracle.Remove("user id");
            oracle.Remove("password");
            oracle.Remove("data source");
            foreach (string key in oracle.Keys)
            {
                try
                {
                    builder[key] = oracle[key];
                }
                catch (ArgumentException)
                {
                    // A pool key that MariaDB doesn't take, such as Incr Pool Size.
                }
            }
            // Oracle runs a command in the connection's open transaction without being handed it.
            builder.IgnoreCommandTransaction = true;
            Connection = new MySqlConnection(builder.ConnectionString);
        }

        public ConnectionState State
        {
            get { return Connection.State; }
        }

        public void Open()
        {
            Connection.Open();
        }

        public void Close()
        {
            Connection.Close();
        }

        public OracleTransaction BeginTransaction()
        {
            return new OracleTransaction(Connection.BeginTransaction());
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public sealed class OracleTransaction : IDisposable
    {
        private readonly MySqlTransaction transaction;

        internal OracleTransaction(MySqlTransaction transaction)
        {
            this.transaction = transaction;
        }

        public void Commit()
        {
            transaction.Commit();
        }

        public void Rollback()
        {
            transaction.Rollback();
        }

        public void Dispose()
        {
            transaction.Dispose();
        }
    }

    public sealed class OracleParameter
    {
        public OracleParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public OracleParameter(string parameterName, OracleDbType type, ParameterDirection direction)
        {
            ParameterName = parameterName;
            OracleDbType = type;
            Direction = direction;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
        public OracleDbType? OracleDbType { get; set; }
        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
    }

    public sealed class OracleCommand : IDisposable
    {
        // A :name placeholder; quoted strings and names are matched only to be kept as they are.
        private static readonly Regex Placeholder = new Regex(@"'[^']*'|""[^""]*""|:(\w+)");
        internal readonly OracleConnection Connection;

        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public List<OracleParameter> Parameters { get; } = new List<OracleParameter>();

        /// <summary>
        /// The MariaDB command: Oracle binds by position, so each placeholder takes the next input
        /// parameter; a stored procedure is called with its input parameters.
        /// </summary>
        private MySqlCommand Translate()
        {
            var inputs = Parameters.Where(p => p.Direction == ParameterDirection.Input).ToList();
            string text = CommandType == CommandType.StoredProcedure
                ? "CALL " + CommandText + "(" + string.Join(", ", inputs.Select(p => "?")) + ")"
                : Placeholder.Replace(CommandText, m => m.Groups[1].Success ? "?" : m.Value);
            var command = new MySqlCommand(text, Connection.Connection);
            foreach (var parameter in inputs)
                command.Parameters.Add(new MySqlParameter { Value = parameter.Value ?? DBNull.Value });
            return command;
        }

        /// <summary>
        /// A procedure's output ref cursors get its result sets in order; one it did not fill is null.
        /// </summary>
        public int ExecuteNonQuery()
        {
            var cursors = Parameters.Where(p => p.OracleDbType == Client.OracleDbType.RefCursor).ToList();
            if (cursors.Count == 0)
            {
                using (var command = Translate())
                    return command.ExecuteNonQuery();
            }
            var results = new DataSet();
            using (var adapter = new OracleDataAdapter(this))
                adapter.Fill(results, "Table");
            for (int i = 0; i < cursors.Count; i++)
                cursors[i].Value = new OracleRefCursor(i < results.Tables.Count ? results.Tables[i] : null);
            return -1;
        }

        public OracleDataReader ExecuteReader()
        {
            return new OracleDataReader(Translate().ExecuteReader());
        }

        public void Dispose()
        {
            // Nothing to release: each execution makes its own MariaDB command.
        }
    }

    public sealed class OracleDataReader : IDisposable
    {
        internal readonly MySqlDataReader Reader;

        internal OracleDataReader(MySqlDataReader reader)
        {
            Reader = reader;
        }

        public object this[string name]
        {
            get { return Reader[name]; }
        }

        public bool Read()
        {
            return Reader.Read();
        }

        public void Close()
        {
            Reader.Close();
        }

        public void Dispose()
        {
            Reader.Dispose();
        }
    }

    public sealed class OracleDataAdapter : DataAdapter
    {
        private readonly OracleCommand selectCommand;

        public OracleDataAdapter()
        {
        }

        public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection)
            : this(new OracleCommand(selectCommandText, selectConnection))
        {
        }

        public OracleDataAdapter(OracleCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        /// <summary>
        /// Opens a closed connection for the fill and closes it again, as any data adapter does.
        /// </summary>
        public int Fill(DataSet dataSet, string srcTable)
        {
            var connection = selectCommand.Connection;
            bool closed = connection.State == ConnectionState.Closed;
            if (closed)
                connection.Open();
            try
            {
                using (var reader = selectCommand.ExecuteReader())
                    return Fill(dataSet, srcTable, reader.Reader, 0, 0);
            }
            finally
            {
                if (closed)
                    connection.Close();
            }
        }

        /// <summary>
        /// Adds the cursor's rows as a new table, named as a multi-result fill names them.
        /// </summary>
        public int Fill(DataSet dataSet, OracleRefCursor refCursor)
        {
            var table = refCursor.Table.Copy();
            table.TableName = "Table" + (dataSet.Tables.Count == 0 ? "" : dataSet.Tables.Count.ToString());
            dataSet.Tables.Add(table);
            return table.Rows.Count;
        }
    }
}

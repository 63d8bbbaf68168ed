// STAND-IN for IBM's IBM.Data.DB2.iSeries .NET provider and the IBM i database behind it.
// Neither can be had here: the same calls are handed to PostgreSQL through Npgsql. DataSource is
// the host, UserID and Password the login (the server itself refuses a wrong one) and the
// database is the user's own. Only the members that Form1 calls are here.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace IBM.Data.DB2.iSeries
{
    public class iDB2Connection : IDisposable
    {
        internal NpgsqlConnection CONNECTION;
        //--
        public iDB2Connection(string strConnectionString)
        {
            DbConnectionStringBuilder csbIBM = new DbConnectionStringBuilder();
            csbIBM.ConnectionString = strConnectionString;
            NpgsqlConnectionStringBuilder csbPostgres = new NpgsqlConnectionStringBuilder();
            csbPostgres.Host = csbIBM["DataSource"].ToString();
            csbPostgres.Username = csbIBM["UserID"].ToString();
            csbPostgres.Password = csbIBM["Password"].ToString();
            CONNECTION = new NpgsqlConnection(csbPostgres.ToString());
        }
        public void Open() { CONNECTION.Open(); }
        public void Close() { CONNECTION.Close(); }
        public iDB2Command CreateCommand() { return new iDB2Command(CONNECTION.CreateCommand()); }
        public void Dispose() { CONNECTION.Dispose(); }
    }
    public class iDB2Command : IDisposable
    {
        internal NpgsqlCommand COMMAND;
        //--
        internal iDB2Command(NpgsqlCommand Command) { COMMAND = Command; }
        public string CommandText
        {
            get { return COMMAND.CommandText; }
            set { COMMAND.CommandText = value; }
        }
        public NpgsqlParameterCollection Parameters { get { return COMMAND.Parameters; } }
        //--One parameter for each distinct @NAME, left untyped so that the server converts its text
        public void DeriveParameters()
        {
            COMMAND.Parameters.Clear();
            foreach (Match mName in Regex.Matches(CommandText, @"@\w+"))
                if (!COMMAND.Parameters.Contains(mName.Value)) COMMAND.Parameters.Add(new NpgsqlParameter(mName.Value, NpgsqlDbType.Unknown));
        }
        public int ExecuteNonQuery() { return COMMAND.ExecuteNonQuery(); }
        public void Dispose() { COMMAND.Dispose(); }
    }
    public class iDB2DataAdapter : IDisposable
    {
        NpgsqlDataAdapter ADAPTER;
        //--
        public iDB2DataAdapter(iDB2Command Command) { ADAPTER = new NpgsqlDataAdapter(Command.COMMAND); }
        public int Fill(DataSet ds) { return ADAPTER.Fill(ds); }
        public void Dispose() { ADAPTER.Dispose(); }
    }
}

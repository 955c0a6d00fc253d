// Stand-in for SQL Server Compact 3.5 (System.Data.SqlServerCe), which is not on this machine: the connection
// that LINQ to SQL drives in its SQL CE mode, and the engine that creates the database file, both over an
// SQLite file through Mono's Mono.Data.Sqlite (loaded by name, as Mono ships it).
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private const string SqliteConnectionType = "Mono.Data.Sqlite.SqliteConnection, Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";

        private readonly DbConnection _inner;
        private string _connectionString;

        public SqlCeConnection() : this(string.Empty) { }

        public SqlCeConnection(string connectionString)
        {
            _inner = (DbConnection)Activator.CreateInstance(Type.GetType(SqliteConnectionType, true));
            ConnectionString = connectionString;
        }

        /// <summary>Only the Data Source (the file) is passed on, with Windows separators made local.</summary>
        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value;
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = value };
                object file;
                _inner.ConnectionString = builder.TryGetValue("Data Source", out file) ? "Data Source=" + file.ToString().Replace('\\', System.IO.Path.DirectorySeparatorChar) : string.Empty;
            }
        }

        public override string Database { get { return _inner.Database; } }
        public override string DataSource { get { return _inner.DataSource; } }
        public override string ServerVersion { get { return "3.5.0"; } }
        public override ConnectionState State { get { return _inner.State; } }
        public override void ChangeDatabase(string databaseName) { _inner.ChangeDatabase(databaseName); }
        public override void Open() { _inner.Open(); }
        public override void Close() { _inner.Close(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return new SqlCeTransaction(this, _inner.BeginTransaction(isolationLevel)); }
        protected override DbCommand CreateDbCommand() { return new SqlCeCommand(_inner.CreateCommand()); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string _connectionString;

        public SqlCeEngine(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>Opening the SQLite connection creates the empty file.</summary>
        public void CreateDatabase()
        {
            using (SqlCeConnection connection = new SqlCeConnection(_connectionString))
            {
                connection.Open();
            }
        }

        public void Dispose() { }
    }

    /// <summary>The command wrapper, so that LINQ to SQL gets the SqlCeDataReader it compiles its readers for.</summary>
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly DbCommand _inner;

        internal SqlCeCommand(DbCommand inner) { _inner = inner; }

        public override string CommandText { get { return _inner.CommandText; } set { _inner.CommandText = value; } }
        public override int CommandTimeout { get { return _inner.CommandTimeout; } set { _inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return _inner.CommandType; } set { _inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return _inner.UpdatedRowSource; } set { _inner.UpdatedRowSource = value; } }
        protected override DbConnection DbConnection { get { return _inner.Connection; } set { } }
        protected override DbParameterCollection DbParameterCollection { get { return _inner.Parameters; } }
        protected override DbTransaction DbTransaction { get; set; }
        public override void Cancel() { _inner.Cancel(); }
        public override int ExecuteNonQuery() { Bind(); return _inner.ExecuteNonQuery(); }
        public override object ExecuteScalar() { Bind(); return _inner.ExecuteScalar(); }
        public override void Prepare() { _inner.Prepare(); }
        protected override DbParameter CreateDbParameter() { return _inner.CreateParameter(); }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { Bind(); return new SqlCeDataReader(_inner.ExecuteReader(behavior)); }
        private void Bind() { _inner.Transaction = DbTransaction == null ? null : ((SqlCeTransaction)DbTransaction).Inner; }
        protected override void Dispose(bool disposing) { if (disposing) _inner.Dispose(); base.Dispose(disposing); }
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;

        internal SqlCeTransaction(SqlCeConnection connection, DbTransaction inner) { _connection = connection; Inner = inner; }

        internal DbTransaction Inner { get; private set; }
        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
        protected override DbConnection DbConnection { get { return _connection; } }
        public override void Commit() { Inner.Commit(); }
        public override void Rollback() { Inner.Rollback(); }
        protected override void Dispose(bool disposing) { if (disposing) Inner.Dispose(); base.Dispose(disposing); }
    }

    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly DbDataReader _inner;

        internal SqlCeDataReader(DbDataReader inner) { _inner = inner; }

        public override object this[int ordinal] { get { return _inner[ordinal]; } }
        public override object this[string name] { get { return _inner[name]; } }
        public override int Depth { get { return _inner.Depth; } }
        public override int FieldCount { get { return _inner.FieldCount; } }
        public override bool HasRows { get { return _inner.HasRows; } }
        public override bool IsClosed { get { return _inner.IsClosed; } }
        public override int RecordsAffected { get { return _inner.RecordsAffected; } }
        public override bool GetBoolean(int ordinal) { return _inner.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return _inner.GetByte(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return _inner.GetChar(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override string GetDataTypeName(int ordinal) { return _inner.GetDataTypeName(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return _inner.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return _inner.GetDecimal(ordinal); }
        public override double GetDouble(int ordinal) { return _inner.GetDouble(ordinal); }
        public override System.Collections.IEnumerator GetEnumerator() { return _inner.GetEnumerator(); }
        public override Type GetFieldType(int ordinal) { return _inner.GetFieldType(ordinal); }
        public override float GetFloat(int ordinal) { return _inner.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return _inner.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return _inner.GetInt16(ordinal); }
        public override int GetInt32(int ordinal) { return _inner.GetInt32(ordinal); }
        public override long GetInt64(int ordinal) { return _inner.GetInt64(ordinal); }
        public override string GetName(int ordinal) { return _inner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return _inner.GetOrdinal(name); }
        public override string GetString(int ordinal) { return _inner.GetString(ordinal); }
        public override object GetValue(int ordinal) { return _inner.GetValue(ordinal); }
        public override int GetValues(object[] values) { return _inner.GetValues(values); }
        public override bool IsDBNull(int ordinal) { return _inner.IsDBNull(ordinal); }
        public override bool NextResult() { return _inner.NextResult(); }
        public override bool Read() { return _inner.Read(); }
        public override void Close() { _inner.Close(); }
    }
}

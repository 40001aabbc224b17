// Stand-in for Mono.Data.Sqlite, the SQLite provider of Unity's Mono runtime; handed on to
// Microsoft.Data.Sqlite.
using System;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// Takes Mono's "URI=file:&lt;path&gt;" connection string (any other is passed on as it is).
    /// Like Mono's provider, connections are not pooled, so a closed connection leaves no file open.
    /// </summary>
    public class SqliteConnection : Ms.SqliteConnection
    {
        const string UriPrefix = "URI=file:";

        public SqliteConnection(string connectionString) : base(
            connectionString.StartsWith(UriPrefix, StringComparison.OrdinalIgnoreCase)
                ? new Ms.SqliteConnectionStringBuilder { DataSource = connectionString.Substring(UriPrefix.Length), Pooling = false }.ToString()
                : connectionString)
        {
        }

        public new SqliteCommand CreateCommand() => new SqliteCommand { Connection = this };
    }

    public class SqliteCommand : Ms.SqliteCommand
    {
        public new SqliteDataReader ExecuteReader() => new SqliteDataReader(base.ExecuteReader());
    }

    public class SqliteParameter : Ms.SqliteParameter
    {
    }

    public class SqliteDataReader
    {
        readonly Ms.SqliteDataReader reader;

        internal SqliteDataReader(Ms.SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read() => reader.Read();

        public int GetValues(object[] values) => reader.GetValues(values);

        public void Close() => reader.Close();
    }
}

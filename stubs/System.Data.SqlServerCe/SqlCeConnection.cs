// Stand-in for SQL Server Compact (embedded database engine): a small working replacement that stores
// through SQLite, so a .ozr file written here is a SQLite file.
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A connection to a SQL Server Compact file, opened as the SQLite file named by its Data Source;
    /// the size limits are not passed on. LINQ to SQL picks its SQL CE mode from this type's name.
    /// </summary>
    public class SqlCeConnection : SqliteConnection
    {
        public SqlCeConnection(string connectionString)
            : base(new SqliteConnectionStringBuilder() { DataSource = new SqlCeConnectionStringBuilder() { ConnectionString = connectionString }.DataSource }.ConnectionString)
        {
        }
    }

    /// <summary>
    /// Makes the empty database file; LINQ to SQL creates it through this type and then issues its
    /// own CREATE TABLE statements.
    /// </summary>
    public class SqlCeEngine
    {
        readonly string _connectionString;

        public SqlCeEngine(string connectionString)
        {
            _connectionString = connectionString;
        }

        public void CreateDatabase()
        {
            using (SqlCeConnection conn = new SqlCeConnection(_connectionString))
                conn.Open();
        }
    }

    /// <summary>
    /// The reader type LINQ to SQL's SQL CE mode asks this assembly for. No job reads a .ozr back,
    /// so it has no members of its own.
    /// </summary>
    public abstract class SqlCeDataReader : System.Data.Common.DbDataReader
    {
    }
}

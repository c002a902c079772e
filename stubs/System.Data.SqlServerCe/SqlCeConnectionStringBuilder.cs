// Stand-in for SQL Server Compact (embedded database engine): a small working replacement that stores through SQLite.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Builds a SQL Server Compact connection string; the sizes are in megabytes.
    /// </summary>
    public class SqlCeConnectionStringBuilder : DbConnectionStringBuilder
    {
        public string DataSource
        {
            get { return (string)this["Data Source"]; }
            set { this["Data Source"] = value; }
        }

        public int MaxDatabaseSize
        {
            get { return Convert.ToInt32(this["Max Database Size"]); }
            set { this["Max Database Size"] = value; }
        }

        public int TempFileMaxSize
        {
            get { return Convert.ToInt32(this["Temp File Max Size"]); }
            set { this["Temp File Max Size"] = value; }
        }
    }
}

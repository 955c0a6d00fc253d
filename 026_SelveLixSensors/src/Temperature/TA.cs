using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlServerCe;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// The readings database (ta.sdf) on a SQL Server Compact connection; a bare file name is
    /// taken as its Data Source.
    /// </summary>
    public class TA : DataContext
    {
        public TA(string connection)
            : base(new SqlCeConnection(connection.Contains("=") ? connection : "Data Source=" + connection))
        {
        }

        public Table<Log> Logs { get { return GetTable<Log>(); } }
    }

    [Table(Name = "Logs")]
    public class Log
    {
        [Column(IsPrimaryKey = true)]
        public System.DateTime ReadingDate { get; set; }

        [Column]
        public decimal Temperature { get; set; }

        [Column(DbType = "VarBinary(8000)")]
        public Binary Raw { get; set; }

        [Column]
        public decimal Offset { get; set; }
    }
}

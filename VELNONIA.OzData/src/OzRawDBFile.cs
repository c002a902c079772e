/*
 * Maps the three tables of the raw-data file to LINQ to SQL entity classes whose attributes carry
 * the column types, so reads and writes go through the Table properties and take effect on
 * SubmitChanges. Real columns match the float properties, and Image columns hold byte blobs as
 * Binary. The caller supplies the connection.
 */
using System;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace VELNONIA.OzData
{
    /// <summary>
    /// The raw-data file (a SQL Server Compact database): the device row with its compute
    /// parameters, the raw records and an optional sailing row.
    /// </summary>
    public class OzRawDBFile : DataContext
    {
        public OzRawDBFile(IDbConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// GetTable hands back the same Table for a type within one context, so reading these
        /// properties repeatedly is cheap.
        /// </summary>
        public Table<Oz_dev> Oz_dev
        {
            get { return GetTable<Oz_dev>(); }
        }

        public Table<Oz_raw> Oz_raw
        {
            get { return GetTable<Oz_raw>(); }
        }

        public Table<Oz_sailing> Oz_sailing
        {
            get { return GetTable<Oz_sailing>(); }
        }
    }

    [Table(Name = "Oz_dev")]
    public class Oz_dev
    {
        /// <summary>
        /// DevID is the key; a second device row with the same Guid is rejected.
        /// </summary>
        [Column(IsPrimaryKey = true, DbType = "UniqueIdentifier NOT NULL")]
        public Guid DevID { get; set; }

        /// <summary>The OzComputeParam as XML.</summary>
        [Column(DbType = "NText")]
        public string ComputingParam { get; set; }

        /// <summary>
        /// The column limits the name to 100 characters.
        /// </summary>
        [Column(DbType = "NVarChar(100)")]
        public string DevName { get; set; }

        [Column(DbType = "NText")]
        public string Comment { get; set; }
    }

    [Table(Name = "Oz_raw")]
    public class Oz_raw
    {
        /// <summary>
        /// One row per acquisition time: two records stamped alike cannot both be stored, and the
        /// datetime column rounds to about 1/300 s, so times that close also collide.
        /// </summary>
        [Column(IsPrimaryKey = true, DbType = "DateTime NOT NULL")]
        public DateTime AcquiredAt { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int Acc_count { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Resolution { get; set; }

        /// <summary>Channel signals, each a float[] as its little-endian bytes.</summary>
        [Column(DbType = "Image")]
        public Binary Ch_266 { get; set; }

        [Column(DbType = "Image")]
        public Binary Ch_289 { get; set; }

        [Column(DbType = "Image")]
        public Binary Ch_316 { get; set; }

        /// <summary>
        /// Image columns allow null, and ToFloatArray on a null Binary throws, so readers check
        /// each channel first.
        /// </summary>
        [Column(DbType = "Image")]
        public Binary Photon_266 { get; set; }

        [Column(DbType = "Image")]
        public Binary Photon_289 { get; set; }

        [Column(DbType = "Image")]
        public Binary Photon_316 { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Energy_266 { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Energy_289 { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Energy_316 { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Temperature { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Baro { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Humidity { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float DevTemperature { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float DevHumidity { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Ws { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Wd { get; set; }

        /// <summary>
        /// Each record carries its own position, apart from any sailing row.
        /// </summary>
        [Column(DbType = "Real NOT NULL")]
        public float Longitude { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Latitude { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Altitude { get; set; }
    }

    [Table(Name = "Oz_sailing")]
    public class Oz_sailing
    {
        /// <summary>
        /// Keyed on StartAt, so two runs starting together cannot both be stored; nothing here
        /// requires EndAt to follow StartAt.
        /// </summary>
        [Column(IsPrimaryKey = true, DbType = "DateTime NOT NULL")]
        public DateTime StartAt { get; set; }

        [Column(DbType = "DateTime NOT NULL")]
        public DateTime EndAt { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Longitude { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Latitude { get; set; }

        [Column(DbType = "Real NOT NULL")]
        public float Altitude { get; set; }
    }
}

// Replacement for the maker's catalogue database access (Structure.DBA), called members only. The
// catalogue file (.dxb) is an SQLite database here (schema: stubs/Catalogue/SampleCatalogue.sql);
// a password, where one is given, is not needed. Every value reaches SQLite as a parameter.
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.Sqlite;

namespace Structure
{
    public partial class DBA
    {
        public enum CacheStrategy
        {
            Priority
        }

        private readonly string _path;
        private SqliteConnection _connection;

        public DBA(string path)
        {
            _path = path;
        }

        /// <summary>Cache settings of the catalogue reader; this replacement reads without a cache.</summary>
        public bool UseCatalogueCache { get; set; }
        public int ArticleCacheLimit { get; set; }
        public CacheStrategy ArticleCacheStrategy { get; set; }
        public int ItemCacheLimit { get; set; }
        public CacheStrategy ItemCacheStrategy { get; set; }

        public void OpenDBConnection()
        {
            if (_connection != null)
                return;
            if (!System.IO.File.Exists(_path))
                throw new System.IO.FileNotFoundException("Catalogue not found", _path);
            _connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = _path, Pooling = false }.ToString());
            _connection.Open();
        }

        public void CloseDBConnection()
        {
            _connection?.Dispose();
            _connection = null;
        }

        private SqliteCommand Command(string sql, IDictionary<string, object> parameters)
        {
            if (_connection == null)
                throw new InvalidOperationException("The catalogue connection is not open.");
            var command = _connection.CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
                foreach (var parameter in parameters)
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            return command;
        }

        /// <summary>Runs a query and returns its rows.</summary>
        public DataTable ExecuteQuery(string sql, IDictionary<string, object> parameters = null)
        {
            using (var command = Command(sql, parameters))
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable();
                for (var i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(reader.GetName(i), typeof(object));
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
                return table;
            }
        }

        /// <summary>Runs a statement and returns the number of rows it changed.</summary>
        public int ExecuteNonQuery(string sql, IDictionary<string, object> parameters = null)
        {
            using (var command = Command(sql, parameters))
                return command.ExecuteNonQuery();
        }
    }
}

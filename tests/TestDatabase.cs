using System;
using System.Configuration;
using System.Data.SQLite;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ORMTests
{
    /// <summary>
    /// The SQLite file of the back-ends and the one that the SQL Server stand-in writes to (the
    /// test command starts it on PerformanceMonitor.db here), both made anew from the schema.
    /// </summary>
    static class TestDatabase
    {
        static readonly string _connectionString = ConfigurationManager.ConnectionStrings["ORMDataServices.DataFactories.EntityFramework.ORMDatabase"].ConnectionString;
        public const string PerformanceMonitor = "Data Source=PerformanceMonitor.db";

        public static void Create()
        {
            Execute(_connectionString, File.ReadAllText("ORMDatabase.sql"));
            Execute(PerformanceMonitor, File.ReadAllText("ORMDatabase.sql"));
        }

        public static object Execute(string sql)
        {
            return Execute(_connectionString, sql);
        }

        public static object Execute(string connectionString, string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                return new SQLiteCommand(sql, connection).ExecuteScalar();
            }
        }

        /// <summary>
        /// Runs the action in a new application domain whose config file is this one with the
        /// given app settings, as the library reads its settings from the config file alone. The
        /// domain is not unloaded: unloading it crashes Mono 6.8 at times.
        /// </summary>
        public static void WithAppSettings(string logResponseTime, string logResponseTimeWarning, CrossAppDomainDelegate action)
        {
            string configuration = File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            configuration = Regex.Replace(configuration, "(\"LogResponseTime\" value=\")[^\"]*", "${1}" + logResponseTime);
            configuration = Regex.Replace(configuration, "(\"LogResponseTimeWarning\" value=\")[^\"]*", "${1}" + logResponseTimeWarning);
            File.WriteAllText("AppSettings.config", configuration);
            AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = Path.GetFullPath("AppSettings.config") };
            AppDomain.CreateDomain("AppSettings", null, setup).DoCallBack(action);
        }
    }

    /// <summary>
    /// System.Data.SQLite, which Entity Framework and NHibernate use here, is served with a
    /// native library for x86_64 only.
    /// </summary>
    class SqliteFactAttribute : FactAttribute
    {
        public static readonly string SkipReason = RuntimeInformation.OSArchitecture == Architecture.X64 ? null : "System.Data.SQLite has a native library for x86_64 only";

        public SqliteFactAttribute()
        {
            Skip = SkipReason;
        }
    }

    class SqliteTheoryAttribute : TheoryAttribute
    {
        public SqliteTheoryAttribute()
        {
            Skip = SqliteFactAttribute.SkipReason;
        }
    }
}

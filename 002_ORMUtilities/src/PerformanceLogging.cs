/*
 * Times named operations and writes the slow ones as rows in a PERFORMANCE_MONITOR table. The
 * constructor reads the on/off switch, the cutoff, the DataFactory value and the ORMDatabase
 * connection string from application configuration. StartLogging stores a start tick under a
 * method name, and a matching EndLogging with the same name removes it, computes elapsed
 * milliseconds and inserts a row. The calls must pair by name, and EndLogging without a recorded
 * start does nothing.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Web;
using ORMDataModel;
using System.Data;
using System.Data.SqlClient;

namespace ORMUtilities
{
    public class PerformanceLogging
    {
        string _connectionString;
        /// <summary>
        /// Maps method name to start tick; created on the first StartLogging, and holds one pending
        /// start per name.
        /// </summary>
        Hashtable _responseTimeHash;
        bool _logResponseTimeYesNo;
        /// <summary>
        /// Milliseconds; zero means every completed timing is written.
        /// </summary>
        int _responseTimeCutoff;
        /// <summary>
        /// Sent as the parameters text by the one-argument EndLogging.
        /// </summary>
        string _framework;
        
        public PerformanceLogging()
        {
            string logTime = ConfigurationManager.AppSettings["LogResponseTime"];
            // Convert.ToInt32 turns a missing setting into 0, which makes every timing get logged.
            _responseTimeCutoff = Convert.ToInt32(ConfigurationManager.AppSettings["LogResponseTimeWarning"]);
            // Any value other than "yes", in any letter case, leaves logging off, so both Start
            // and End return early.
            if (logTime.ToLower() == "yes")
                _logResponseTimeYesNo = true;
            else
                _logResponseTimeYesNo = false;

            _framework = ConfigurationManager.AppSettings["DataFactory"].ToString();

            _connectionString = ConfigurationManager.ConnectionStrings["ORMDatabase"].ToString();
        }

        public void StartLogging(string methodName)
        {
            if (!_logResponseTimeYesNo)
                return;

            if (_responseTimeHash == null)
                _responseTimeHash = new Hashtable();

            // A second start for the same name replaces the first, so overlapping calls under one
            // name time only the latest.
            if (_responseTimeHash.Contains(methodName))
                _responseTimeHash.Remove(methodName);

            _responseTimeHash.Add(methodName, System.Environment.TickCount);
        }

        public void EndLogging(string methodName)
        {
            EndLogging(methodName, _framework);
        }

        public void EndLogging(string methodName, string parameters)
        {
            long startTick;

            if (!_logResponseTimeYesNo)
                return;

            if (_responseTimeHash == null)
                return;

            // The entry is removed so each start is matched once; a repeated EndLogging finds
            // nothing and returns.
            if (_responseTimeHash.Contains(methodName))
            {
                startTick = Convert.ToInt64(_responseTimeHash[methodName]);
                _responseTimeHash.Remove(methodName);
            }
            else
                return;

            long endTick = System.Environment.TickCount;
            // Example: start 1000, end 1350 gives 350 ms, written when the cutoff is 0 or below
            // 350.
            long diffTick = endTick - startTick;


            if (_responseTimeCutoff == 0 || diffTick > _responseTimeCutoff) 
                LogResponseTime(methodName, diffTick, parameters);
        }

        void LogResponseTime(string methodName, long diffTick, string parameters)
        {
            try
            {
                // Values go in as SQL parameters; DateCreated uses local time.
                using (SqlConnection con = new SqlConnection())
                {
                    StringBuilder strSql = new StringBuilder();
                    strSql.Append(" INSERT INTO PERFORMANCE_MONITOR (");
                    strSql.Append(" FunctionName, ElapsedTime, Parameters, DateCreated )");
                    strSql.Append(" VALUES (");
                    strSql.Append(" @FunctionName, @ElapsedTime, @Parameters, @DateCreated )");
                    
                    con.ConnectionString = _connectionString;
                    con.Open();

                    SqlCommand cmd = new SqlCommand();
                    cmd.CommandText = strSql.ToString();
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add(new SqlParameter("@FunctionName", methodName));
                    cmd.Parameters.Add(new SqlParameter("@ElapsedTime", diffTick));
                    cmd.Parameters.Add(new SqlParameter("@Parameters", parameters));
                    cmd.Parameters.Add(new SqlParameter("@DateCreated", DateTime.Now));
                    cmd.ExecuteNonQuery();

                    con.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure to connect or insert is swallowed here, so logging never raises to
                // the caller.
                string exmsg = ex.Message;
            }
        }
    }
}

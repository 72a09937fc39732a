/*
 * Parses command-line switches into connection settings, then installs or removes the
 * MobileProfile schema on a SQL Server. After construction, ManageMobileProfileFeature validates
 * the parsed fields and takes one of two paths. Install connects to master, refuses an existing
 * database and runs the install script. Removal connects to the target database and runs the
 * removal script. Both scripts come from resources, have their {mobileprofile} token replaced by
 * the database name and are sent batch by batch over one connection. Failures are reported on the
 * console rather than thrown to the caller.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text;

namespace LorbeRo.Mobile.Profile.Sql
{
    internal sealed class SqlServices
    {
        private string strServer;
        private string strDatabase;
        private string strUserId;
        private string strPwd;
        private bool useEnterpriseCred;
        /// <summary>
        /// Only the -R switch clears this flag, and the flag selects the catalog, the script and
        /// the message wording.
        /// </summary>
        private bool isInstall = true;

        /// <summary>
        /// Switch names are case-insensitive. "-S", "-D", "-U" and "-P" read the next argument as
        /// their value; given last, with no value, they leave it unset. Tokens that match no
        /// switch, including those values, are skipped. The database name defaults to
        /// "mobileprofile".
        /// </summary>
        internal SqlServices(string[] args)
        {
            strDatabase = "mobileprofile";
            for (int currArg = 0; currArg < args.Length; currArg++)
            {
                switch (args[currArg].ToUpper())
                {
                    case "-S":
                        strServer = (currArg + 1 < args.Length) ? args[currArg + 1] : null;
                        continue;
                    case "-D":
                        strDatabase = (currArg + 1 < args.Length) ? args[currArg + 1] : null;
                        continue;
                    // -E takes no value; when it is set, the connection uses Windows
                    // authentication and -U or -P values are neither required nor used.
                    case "-E":
                        useEnterpriseCred = true;
                        continue;
                    case "-U":
                        strUserId = (currArg + 1 < args.Length) ? args[currArg + 1] : null;
                        continue;
                    case "-P":
                        strPwd = (currArg + 1 < args.Length) ? args[currArg + 1] : null;
                        continue;
                    case "-R":
                        isInstall = false;
                        continue;
                }
            }
        }

        /// <summary>
        /// Install connects to master because the target database must not exist yet; removal
        /// connects to the target database itself. Pooling is off, so disposing the connection
        /// closes the physical link. An exception raised while setting builder properties is
        /// rethrown wrapped, with the original as its inner exception.
        /// </summary>
        string BuildSQLConnectionString()
        {
            SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder();
            try
            {
                connBuilder.DataSource = strServer;
                connBuilder.InitialCatalog = (isInstall) ? "master" : strDatabase;
                if (useEnterpriseCred)
                {
                    connBuilder.IntegratedSecurity = true;
                }
                else
                {
                    connBuilder.UserID = strUserId;
                    connBuilder.Password = strPwd;
                }
                connBuilder.PersistSecurityInfo = true;
                connBuilder.Pooling = false;
            }
            catch (Exception ex)
            {
                throw new Exception("Invlaid arguments passed", ex);
            }
            return connBuilder.ConnectionString;
        }

        /// <summary>
        /// Validation failures print the usage text and return without contacting the server.
        /// </summary>
        internal void ManageMobileProfileFeature()
        {
            try
            {
                // A server and a database name are required. Credentials are checked only when
                // Windows authentication is not requested.
                if (string.IsNullOrEmpty(strServer) || string.IsNullOrEmpty(strDatabase))
                {
                    Console.WriteLine("Insufficient arguments specified");
                    Console.WriteLine(Resources.UTILITY_INFO);
                    return;
                }
                if (!useEnterpriseCred)
                {
                    if (string.IsNullOrEmpty(strUserId) || string.IsNullOrEmpty(strPwd))
                    {
                        Console.WriteLine("No user credentials specified to connect to the database");
                        Console.WriteLine(Resources.UTILITY_INFO);
                        return;
                    }
                }

                if (isInstall)
                {
                    Console.WriteLine(string.Format("Installing MobileProfile schema to database {0}", strDatabase));
                    InstallMobileProfile();
                    Console.WriteLine("\nMobileProfile installation completed.");
                }
                else
                {
                    Console.WriteLine(string.Format("Removing MobileProfile schema from database {0}", strDatabase));
                    UnInstallMobileProfile();
                    Console.WriteLine("\nMobileProfile removed successfully.");
                }
            }
            catch (Exception ex)
            {
                // Only the outer message is printed, so a wrapped exception from
                // BuildSQLConnectionString shows its wrapper text. For example, removing database
                // Shop gives: Failed to uninstall the MobileProfile from the database Shop on the
                // specified Server.
                string errorMessage = string.Format(
                  "Failed to {0} the MobileProfile {1} the database {2} on the specified Server. The actual error is \"{3}\"",
                  (isInstall) ? "install" : "uninstall",
                  (isInstall) ? "into" : "from",
                  strDatabase,
                  ex.Message);
                Console.WriteLine(errorMessage);
            }
        }

        /// <summary>
        /// The existence check runs before the script, so an existing database stops installation
        /// with an exception before any batch executes. Each dot written to the console marks a
        /// progress step.
        /// </summary>
        private void InstallMobileProfile()
        {
            string connString = BuildSQLConnectionString();
            using (SqlConnection cnnSetup = new SqlConnection(connString))
            {
                Console.Write(".");
                cnnSetup.Open();
                CheckIsDbExists(cnnSetup);
                Console.Write(".");
                ExecuteCreateDatabaseScript(cnnSetup);
            }
        }

        /// <summary>
        /// ExecuteScalar returns null when the query yields no row, so any non-null result means
        /// sysdatabases lists a database with that exact name. The name is passed as a parameter; a
        /// null name becomes DBNull, which matches no row.
        /// </summary>
        private void CheckIsDbExists(SqlConnection cnnSetup)
        {
            SqlCommand cmd = cnnSetup.CreateCommand();
            cmd.CommandText = "SELECT name FROM master.dbo.sysdatabases WHERE name = @name";
            cmd.Parameters.AddWithValue("@name", (object)strDatabase ?? DBNull.Value);
            object exists = cmd.ExecuteScalar();
            if (exists != null)
            {
                throw new Exception(string.Format("Database with the name '{0}' already exists", strDatabase));
            }
        }

        /// <summary>
        /// Splits the script into batches on lines that equal --GO exactly, with no trimming before
        /// the comparison, and runs each batch on the open connection. For example, lines A, B,
        /// --GO, C, --GO give two commands: A and B together, then C. Lines after the final --GO
        /// are collected but not executed.
        /// </summary>
        private void ExecuteCreateDatabaseScript(SqlConnection sqlConnection)
        {
            string strSql = Resources.InstallMobileProfileScript;
            strSql = strSql.Replace("{mobileprofile}", strDatabase);
            StringReader sr = new StringReader(strSql);
            StringBuilder sb = new StringBuilder();
            string str = sr.ReadLine();
            while (str != null)
            {
                switch (str)
                {
                    case "--GO":
                        using (SqlCommand objCmd = new SqlCommand(sb.ToString(), sqlConnection))
                        {
                            Console.Write(".");
                            objCmd.ExecuteNonQuery();
                        }
                        // Clearing the buffer keeps each batch separate from the one before it.
                        sb.Length = 0;
                        break;
                    default:
                        sb.AppendLine (str.Trim());
                        break;
                }
                str = sr.ReadLine();
            }
        }

        /// <summary>
        /// No existence check is made here. The connection opens on the target database itself, so
        /// opening fails if that database does not exist.
        /// </summary>
        private void UnInstallMobileProfile()
        {
            try
            {
                string connString = BuildSQLConnectionString();
                using (SqlConnection cnnUnSetup = new SqlConnection(connString))
                {
                    Console.Write(".");
                    cnnUnSetup.Open();
                    Console.Write(".");
                    ExecuteRemoveDatabaseScript(cnnUnSetup);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same batching as the install path, except that the separator line is GO rather
        /// than --GO, so the two resource scripts must use different separators.
        /// </summary>
        private void ExecuteRemoveDatabaseScript(SqlConnection sqlConnection)
        {
            //Replace {mobileprofile} token with actual database name
            string strSql = Resources.UnInstallMobileProfileScript;
            strSql = strSql.Replace("{mobileprofile}", strDatabase);
            StringReader sr = new StringReader(strSql);

            try
            {
                StringBuilder sb = new StringBuilder();
                string str = sr.ReadLine();
                while (str != null)
                {
                    switch (str)
                    {
                        case "GO":
                            using (SqlCommand objCmd = new SqlCommand(sb.ToString(), sqlConnection))
                            {
                                Console.Write(".");
                                objCmd.ExecuteNonQuery();
                            }
                            sb.Length = 0;
                            break;
                        default:
                            sb.AppendLine(str.Trim());
                            break;
                    }
                    str = sr.ReadLine();
                }
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }
    }
}

using ZalviRo.Data.SqlServer;

using System.Data.SqlClient;

using System;
using System.Linq;

namespace ZalviRo.Data.SqlServer
	{
	public static class Extensions
		{
		/// <summary>
		/// Whether the exception contains a problem with the given error number
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="number"></param>
		/// <returns></returns>
		public static bool ContainsSpecificErrorNumber( this SqlException ex, int number )
			{
			// A SqlException may carry several errors; any matching number counts.
			return ex.Errors.OfType<SqlError>().Any(se => se.Number == number);
			}

		/// <summary>
		/// Whether the exception contains a problem with the given error number
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="number"></param>
		/// <returns></returns>
		public static bool ContainsSpecificErrorNumber(this SqlException ex, ErrorNumber number)
			{
			return ex.ContainsSpecificErrorNumber( (int)number );
			}

		/// <summary>
		/// Whether the exception is or contains a SqlException which contains a problem with the given error number
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="number"></param>
		/// <param name="allowAggregateException"></param>
		/// <param name="allowInnerException"></param>
		/// <returns></returns>
		public static bool IsOrContainsSqlExceptionAndSpecificErrorNumber( this Exception ex, int number, bool allowAggregateException = true, bool allowInnerException = true )
		{
			if ( ex == null )  
				return false;

			SqlException sqlException = null;
			// Only one path is searched: the exception itself, else the aggregate's children, else
			// the direct inner exception.
			if (ex is SqlException)
				sqlException = ex as SqlException;
			else if (allowAggregateException && ex is AggregateException)
				foreach (var innerException in ( ex as AggregateException )
					.InnerExceptions
					.Where(data=>data is SqlException)
					.Select(data=>data as SqlException)
					.ToList())
					{
					if ( innerException.ContainsSpecificErrorNumber( number ) )
						{
						sqlException = innerException;
						break;
						}
					}
			else if(allowInnerException && ex?.InnerException is SqlException)
				sqlException = ex.InnerException as SqlException;

			// Inner exceptions of the found SqlException are searched recursively with both
			// options at their defaults.
			return sqlException != null
			    ? ( sqlException.ContainsSpecificErrorNumber(number) || 
				( allowInnerException && sqlException.InnerException!=null && sqlException.InnerException.IsOrContainsSqlExceptionAndSpecificErrorNumber(number) )
				)
			    : false;
		}

		/// <summary>
		/// Whether the exception is or contains a SqlException which contains a problem with the given error number
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="number"></param>
		/// <param name="allowAggregateException"></param>
		/// <returns></returns>
		public static bool IsOrContainsSqlExceptionAndSpecificErrorNumber( this Exception ex, ErrorNumber number, bool allowAggregateException = true )
			{
			// allowInnerException is not passed, so it keeps its default of true.
			return ex.IsOrContainsSqlExceptionAndSpecificErrorNumber( (int)number, allowAggregateException );
			}

		/// <summary>
		/// Open the connection if it isn't open.
		/// </summary>
		/// <param name="cnx"></param>
		/// <returns></returns>
		public static bool OpenIfRequired( this SqlConnection cnx )
			{
			bool isOpen = false;
			// Connecting or executing states are left alone and return false.
			if( cnx.State == System.Data.ConnectionState.Open )
				isOpen = true;
			else if( cnx.State == System.Data.ConnectionState.Broken || cnx.State == System.Data.ConnectionState.Closed )
				{
				cnx.Open();
				isOpen = true;
				}
			return isOpen;
			}

        /// <summary>
		/// Get the DB engine edition.
		/// </summary>
        /// <param name="cnx">The connection to the database.</param>
        /// <returns>The edition of server engine.</returns>
        public static EngineEdition GetEngineEdition( this SqlConnection cnx)
            {
			using (SqlCommand cmd = cnx.CreateCommand())
				{
				cmd.CommandText = "SELECT ServerProperty('EngineEdition')";
				// ServerProperty returns a sql_variant, so it is parsed from its text form before
				// the enum cast.
				int engineEditionAsInt=Int32.Parse( cmd.ExecuteScalar().ToString() );
                return (EngineEdition)engineEditionAsInt;
                }
            }

        /// <summary>
        /// Check if the master server is on the same machine as the client.
        /// </summary>
        /// <param name="hostName">The host name from the server.(to check it with .NET "hostnames")</param>
        /// <param name="serverMachineName">The server machine name.(to check it wilth .NET "hostnames")</param>
        /// <returns>true if the maaster server and the client are on the same machine.</returns>
        public static bool IsLocal(this SqlConnection cnx, out string hostName, out string serverMachineName)
            {
            using (SqlCommand cmd = cnx.CreateCommand())
                {
                cmd.CommandText = @"SELECT HOST_NAME() HostName, SERVERPROPERTY('MachineName') ServerMachineName, Case when HOST_NAME()=SERVERPROPERTY('MachineName') then 1 else 0 end IsLocal";
                using (SqlDataReader rdr = cmd.ExecuteReader())
                    if (rdr.Read())
                        {
                        hostName = ObjectToString( rdr[0]);
						serverMachineName = ObjectToString( rdr[1]);
                        // The CASE yields an int, so the unboxing cast to int matches.
                        return (int)rdr[2] != 0;
                        }
                    else
                        {
                        hostName = null;
                        serverMachineName = null;
                        return false;
                        }
                }
            }


        /// <summary>
        /// Convert a database value to a string.
        /// </summary>
        /// <returns>null if the value is null or DBNull, else the value as string.</returns>
        private static string ObjectToString( object obj)
            {
            if( obj == null || obj == DBNull.Value)
                return null;
            // A non-string value throws here instead of being converted.
            return (string)obj;
            }

        /// <summary>
        /// Check if the master server is on the same machine as the client.
        /// </summary>
        /// <returns>true if the maaster server and the client are on the same machine.</returns>
        public static bool IsLocal( this SqlConnection cnx)
                {
                string hostName, serverMachineName;
                return IsLocal( cnx, out hostName, out serverMachineName );
                }
        }
    }

// Stand-in for the host framework's Sage.Data.CRE and Sage.Data.CRE.Connect namespaces: a
// session with a company, connected to that company's PostgreSQL database.
using System;
using Npgsql;

namespace Sage.Data.CRE
{
    public class CRESession
    {
        public string Company
        {
            get;
            set;
        }

        /// <summary>
        /// The company database's connection string, set by EstablishCompanyConnections.
        /// </summary>
        internal string ConnectionString
        {
            get;
            set;
        }
    }
}

namespace Sage.Data.CRE.Connect
{
    using Sage.Data.CRE;

    public static class ConnectionProvider
    {
        /// <summary>
        /// The environment variable that names the database server; this machine by default.
        /// </summary>
        private const string HostVariable = "COMPANY_DB_HOST";

        /// <summary>
        /// Connects the session to the database named by its company.
        /// </summary>
        public static void EstablishCompanyConnections(CRESession session)
        {
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
            builder.Host = Environment.GetEnvironmentVariable(HostVariable) ?? "localhost";
            builder.Database = session.Company;
            builder.Username = "postgres";
            builder.Password = "postgres";
            session.ConnectionString = builder.ConnectionString;
        }
    }
}

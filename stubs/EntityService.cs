// Stand-in for the host framework's Sage.Business.AOF namespace: the entity service, which reads
// and writes the tables of the session's company database through Npgsql.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using Sage.Data.CRE;

namespace Sage.Business.AOF
{
    public interface IEntityService
    {
        bool IsInTransaction
        {
            get;
        }

        DataSet GetEntity(string entity, string command, Hashtable param);

        void UpdateEntity(DataSet set);

        void BeginTransaction();

        void CommitTransaction();

        void RollbackTransaction();
    }

    public static class EntityServiceFactory
    {
        public static IEntityService Create(CRESession session)
        {
            return new EntityService(session.ConnectionString);
        }
    }

    /// <summary>
    /// Opens a connection for each call, or one for a whole transaction, and closes it after.
    /// </summary>
    internal class EntityService : IEntityService
    {
        private readonly string _connectionString;
        private NpgsqlTransaction _transaction;

        public EntityService(string connectionString)
        {
            _connectionString = connectionString;
        }

        public bool IsInTransaction
        {
            get { return _transaction != null; }
        }

        /// <summary>
        /// Reads the rows of the table named by entity that match every parameter, where the
        /// parameter @Column names the column Column. The command name is not needed for that.
        /// </summary>
        public DataSet GetEntity(string entity, string command, Hashtable param)
        {
            List<string> conditions = new List<string>();
            using (NpgsqlCommand select = new NpgsqlCommand())
            {
                foreach (DictionaryEntry entry in param)
                {
                    string name = ((string)entry.Key).TrimStart('@');
                    conditions.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} = @{1}", Quote(name), name));
                    select.Parameters.AddWithValue(name, entry.Value);
                }
                select.CommandText = "SELECT * FROM " + Quote(entity);
                if (conditions.Count > 0)
                {
                    select.CommandText += " WHERE " + string.Join(" AND ", conditions);
                }

                DataSet set = new DataSet();
                Run(select, delegate(NpgsqlDataAdapter adapter)
                {
                    adapter.Fill(set, entity);
                });
                return set;
            }
        }

        /// <summary>
        /// Writes the added, changed and deleted rows of the first table back to the table whose
        /// name it carries.
        /// </summary>
        public void UpdateEntity(DataSet set)
        {
            DataTable table = set.Tables[0];
            using (NpgsqlCommand select = new NpgsqlCommand("SELECT * FROM " + Quote(table.TableName)))
            {
                Run(select, delegate(NpgsqlDataAdapter adapter)
                {
                    using (NpgsqlCommandBuilder builder = new NpgsqlCommandBuilder(adapter))
                    {
                        adapter.Update(table);
                    }
                });
            }
        }

        public void BeginTransaction()
        {
            NpgsqlConnection connection = new NpgsqlConnection(_connectionString);
            connection.Open();
            _transaction = connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            _transaction.Commit();
            EndTransaction();
        }

        public void RollbackTransaction()
        {
            _transaction.Rollback();
            EndTransaction();
        }

        private void EndTransaction()
        {
            NpgsqlConnection connection = _transaction.Connection;
            _transaction.Dispose();
            _transaction = null;
            connection.Dispose();
        }

        /// <summary>
        /// Runs work on an adapter over the select command, on the transaction's connection or on
        /// a connection of its own.
        /// </summary>
        private void Run(NpgsqlCommand select, Action<NpgsqlDataAdapter> work)
        {
            using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(select))
            {
                if (_transaction != null)
                {
                    select.Connection = _transaction.Connection;
                    select.Transaction = _transaction;
                    work(adapter);
                    return;
                }
                using (NpgsqlConnection connection = new NpgsqlConnection(_connectionString))
                {
                    select.Connection = connection;
                    connection.Open();
                    work(adapter);
                }
            }
        }

        private static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }
    }
}

/*
 * Reads, inserts and deletes attachment rows through stored procedures on the connection named
 * "CoreConnection", one procedure per operation. Each public method creates and opens a
 * connection, builds a stored-procedure command from positional values, runs it, and stores the
 * outcome in the inherited Result as a FluxResult that carries the class name and, on failure, the
 * caught exception. No exception escapes these methods. Reads return null on failure, InsertOne
 * returns null and the deletes return false. Because each call overwrites Result, callers should
 * check the return value and read Result before making another call on the same instance.
 */
namespace MIROLIX.SGR.DataAccess
{
    using MIROLIX.Core;
    using MIROLIX.Flux.Result;
    using MIROLIX.SGR.Entities;
    using System;
    using System.Data;
    using System.Data.Common;

    public class Attachment : CommonDataAccess
    {
        /// <summary>
        /// Each method sends exactly one of these names, and nothing else maps an operation to a
        /// procedure, so a name here must match the database exactly.
        /// </summary>
        private const string spSelectAll = "spsgr_Attachment_SelectAll";
        private const string spSelectOne = "spsgr_Attachment_SelectOne";
        private const string spInsertOne = "spsgr_Attachment_InsertOne";
        private const string spDeleteOne = "spsgr_Attachment_DeleteOne";
        private const string spSelectIdTicket = "spsgr_Attachment_SelectByTicket";
        private const string spDeleteByTicket = "spsgr_Attachment_DeleteByTicket";
        /// <summary>
        /// Tags every FluxResult this class records. It is protected, so a subclass can reassign
        /// it.
        /// </summary>
        protected string className;

        public Attachment() : base("CoreConnection")
        {
            // GetType() returns the runtime type, so for this class the value is
            // "MIROLIX.SGR.DataAccess.Attachment", and a subclass would get its own namespace and
            // name.
            this.className = string.Format("{0}.{1}", base.GetType().Namespace, base.GetType().Name);
        }

        /// <summary>
        /// Loads every row the select-all procedure returns into a new DataTable. An empty result
        /// set gives an empty table, not null; null means failure, with the exception kept in
        /// Result.
        /// </summary>
        public DataTable SelectAll()
        {
            DataTable table = null;
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    DbCommand storedProcCommand = null;
                    IDataReader reader = null;
                    // This inner try covers only building and executing the command, so those
                    // failures return null before any table is created.
                    try
                    {
                        storedProcCommand = this.wdba.Database.GetStoredProcCommand(spSelectAll);
                        reader = this.wdba.Database.ExecuteReader(storedProcCommand);
                    }
                    catch (Exception exception)
                    {
                        base.Result = new FluxResult(this.className, exception);
                        return null;
                    }
                    table = new DataTable();
                    try
                    {
                        table.Load(reader);
                    }
                    finally
                    {
                        // Runs whether or not Load succeeds, so the reader is closed before a Load
                        // exception reaches the outer catch, which records it and returns null.
                        reader.Close();
                    }
                    // Success is recorded only after the table is fully loaded and the reader
                    // closed.
                    base.Result = new FluxResult(this.className);
                }
            }
            catch (Exception exception)
            {
                // Handles what the inner catch does not: failing to create or open the connection,
                // a Load failure, or a failing Close.
                base.Result = new FluxResult(this.className, exception);
                return null;
            }
            return table;
        }

        /// <summary>
        /// Follows SelectAll exactly, with id sent as the procedure's only value.
        /// </summary>
        public DataTable SelectOne(long id)
        {
            DataTable table = null;
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    DbCommand storedProcCommand = null;
                    IDataReader reader = null;
                    try
                    {
                        storedProcCommand = this.wdba.Database.GetStoredProcCommand(spSelectOne, id);
                        reader = this.wdba.Database.ExecuteReader(storedProcCommand);
                    }
                    catch (Exception exception)
                    {
                        base.Result = new FluxResult(this.className, exception);
                        return null;
                    }
                    table = new DataTable();
                    try
                    {
                        table.Load(reader);
                    }
                    finally
                    {
                        reader.Close();
                    }
                    base.Result = new FluxResult(this.className);
                }
            }
            catch (Exception exception)
            {
                base.Result = new FluxResult(this.className, exception);
                return null;
            }
            return table;
        }

        /// <summary>
        /// Follows SelectAll, sending idTicket to the by-ticket procedure instead.
        /// </summary>
        public DataTable SelectByIdTicket(long idTicket)
        {
            DataTable table = null;
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    DbCommand storedProcCommand = null;
                    IDataReader reader = null;
                    try
                    {
                        storedProcCommand = this.wdba.Database.GetStoredProcCommand(spSelectIdTicket, idTicket);
                        reader = this.wdba.Database.ExecuteReader(storedProcCommand);
                    }
                    catch (Exception exception)
                    {
                        base.Result = new FluxResult(this.className, exception);
                        return null;
                    }
                    table = new DataTable();
                    try
                    {
                        table.Load(reader);
                    }
                    finally
                    {
                        reader.Close();
                    }
                    base.Result = new FluxResult(this.className);
                }
            }
            catch (Exception exception)
            {
                base.Result = new FluxResult(this.className, exception);
                return null;
            }
            return table;
        }

        /// <summary>
        /// Sends eleven positional values whose order must match the procedure's parameters, then
        /// copies the procedure's IdAttachment parameter back into entity and returns that same
        /// instance. A null entity throws while the command is built, outside the inner try, and
        /// the outer catch returns null.
        /// </summary>
        public PritadorAttachment InsertOne(PritadorAttachment entity)
        {
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    // Each nullable reference is cast to object so ?? can fall back to
                    // DBNull.Value, the ADO.NET value for SQL NULL. FileSize reaches the same
                    // result through HasValue.
                    DbCommand storedProcCommand = this.wdba.Database.GetStoredProcCommand(spInsertOne, entity.IdAttachment, entity.IdTicket, entity.ContainerName, (object) entity.FileName ?? DBNull.Value, (object) entity.FileContent ?? DBNull.Value, (object) entity.URLBlod ?? DBNull.Value, (object) entity.ContentType ?? DBNull.Value, (entity.FileSize.HasValue ? ((object) entity.FileSize.Value) : DBNull.Value), (object) entity.Description ?? DBNull.Value, entity.CreatedAt, (object) entity.UserUpload ?? DBNull.Value);
                    try
                    {
                        this.wdba.Database.ExecuteNonQuery(storedProcCommand);
                        // Read only after execution. If the parameter comes back as DBNull,
                        // Convert.ToInt64 throws InvalidCastException and the inner catch returns
                        // null even though the insert already ran.
                        entity.IdAttachment = Convert.ToInt64(this.wdba.Database.GetParameterValue(storedProcCommand, "IdAttachment"));
                        base.Result = new FluxResult(this.className);
                    }
                    catch (Exception exception)
                    {
                        base.Result = new FluxResult(this.className, exception);
                        return null;
                    }
                }
            }
            catch (Exception exception)
            {
                base.Result = new FluxResult(this.className, exception);
                return null;
            }
            return entity;
        }

        /// <summary>
        /// Returns true whenever the procedure runs without throwing. The row count from
        /// ExecuteNonQuery is discarded, so an id that matches nothing still returns true.
        /// </summary>
        public bool DeleteOne(long id)
        {
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    try
                    {
                        DbCommand storedProcCommand = this.wdba.Database.GetStoredProcCommand(spDeleteOne, id);
                        this.wdba.Database.ExecuteNonQuery(storedProcCommand);
                        base.Result = new FluxResult(this.className);
                    }
                    catch (Exception exception)
                    {
                        base.Result = new FluxResult(this.className, exception);
                        return false;
                    }
                }
            }
            catch (Exception exception)
            {
                base.Result = new FluxResult(this.className, exception);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes by ticket rather than by attachment id and follows DeleteOne's pattern,
        /// including true on no match.
        /// </summary>
        public bool DeleteByTicket(long idTicket)
        {
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    try
                    {
                        DbCommand storedProcCommand = this.wdba.Database.GetStoredProcCommand(spDeleteByTicket, idTicket);
                        this.wdba.Database.ExecuteNonQuery(storedProcCommand);
                        base.Result = new FluxResult(this.className);
                    }
                    catch (Exception exception)
                    {
                        base.Result = new FluxResult(this.className, exception);
                        return false;
                    }
                }
            }
            catch (Exception exception)
            {
                base.Result = new FluxResult(this.className, exception);
                return false;
            }
            return true;
        }
    }
}

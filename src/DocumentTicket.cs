/*
 * Reads and writes document-ticket rows through stored procedures on the connection named
 * "DefaultConnection", using the same connect, build, execute and record pattern as the other
 * data-access classes here. Reads return a DataTable, or null on failure, and writes return true
 * or false. Before sending, InsertOne and UpdateOne turn every absent value into DBNull.Value and
 * strip "$" and "," from the text amounts, so formatted currency strings reach the database as
 * plain digits. Every call overwrites the inherited Result with a FluxResult, which carries the
 * exception when the operation failed.
 */
namespace MIROLIX.SGR.DataAccess
{
    using MIROLIX.Core;
    using MIROLIX.Flux.Result;
    using MIROLIX.SGR.Entities;
    using System;
    using System.Data;
    using System.Data.Common;

    public class DocumentTicket : CommonDataAccess
    {
        /// <summary>
        /// Each operation sends exactly one of these procedure names.
        /// </summary>
        private const string spSelectAll = "spangm_DocumentTicket_SelectAll";
        private const string spSelectOne = "spangm_DocumentTicket_SelectOne";
        private const string spUpdateOne = "spangm_DocumentTicket_UpdateOne";
        private const string spInsertOne = "spangm_DocumentTicket_InsertOne";
        private const string spDeleteOne = "spangm_DocumentTicket_DeleteOne";
        private const string spDeleteByIdTicket = "spangm_DocumentTicket_DeleteByTicketId";
        private const string spSelectByTicket = "spangm_DocumentTicket_SelectByTicket";
        protected string className;

        /// <summary>
        /// Unlike Attachment and Supplier, this class passes "DefaultConnection" to the base
        /// constructor, so its procedures run on that configured connection.
        /// </summary>
        public DocumentTicket() : base("DefaultConnection")
        {
            // For this class the value is "MIROLIX.SGR.DataAccess.DocumentTicket".
            this.className = string.Format("{0}.{1}", base.GetType().Namespace, base.GetType().Name);
        }

        /// <summary>
        /// The inner catch handles failures while building or executing the command. The outer
        /// catch handles failures opening the connection or during Load or Close. Both record the
        /// exception and return null, while an empty result set gives an empty table.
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
                        // Closing in finally means a Load exception does not leave the reader
                        // open.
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
        /// Same flow as SelectAll with one key value. The capitalised parameter name does not
        /// matter, because only the value is sent, positionally.
        /// </summary>
        public DataTable SelectOne(long IdDocumentTicket)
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
                        storedProcCommand = this.wdba.Database.GetStoredProcCommand(spSelectOne, IdDocumentTicket);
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
        /// Same flow as SelectOne, keyed by ticket id instead of document-ticket id.
        /// </summary>
        public DataTable SelectByTicket(long idTicket)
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
                        storedProcCommand = this.wdba.Database.GetStoredProcCommand(spSelectByTicket, idTicket);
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
        /// Sends nineteen positional values that must line up with the insert procedure's
        /// parameters. Returns true only when opening, building and executing all succeed. A null
        /// enti throws while the arguments are evaluated and returns false. Nothing is read back,
        /// so enti.IdDocumentTicket keeps whatever the caller set.
        /// </summary>
        public bool InsertOne(PritadorDocumentTicket enti)
        {
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    // Unset dates and null texts become DBNull.Value. For each amount, ?. keeps a
                    // null string null so ?? can turn it into DBNull.Value; otherwise every "$"
                    // and "," is removed, so "$1,234,567" becomes "1234567" and "$1,234.50"
                    // becomes "1234.50". An empty string, or a lone "$", is sent as an empty
                    // string, not DBNull.Value.
                    this.wdba.Database.ExecuteNonQuery(this.wdba.Database.GetStoredProcCommand(spInsertOne,
                        enti.IdDocumentTicket, 
                        enti.IdTicket, 
                        enti.IdDocumentType, 
                        enti.Number, 
                        (object) enti.InvoicingType ?? DBNull.Value, 
                        (object) enti.Description ?? DBNull.Value, 
                        (object) enti.NDocument ?? DBNull.Value, 
                        enti.FechaOC.HasValue ? (object) enti.FechaOC.Value : DBNull.Value, 
                        enti.FechaEntrega.HasValue ? (object) enti.FechaEntrega.Value : DBNull.Value, 
                        (object) enti.MontoOC?.Replace("$", "").Replace(",", "") ?? DBNull.Value, 
                        (object) enti.MontoRecepcionado?.Replace("$", "").Replace(",", "") ?? DBNull.Value, 
                        enti.FechaRecepcion.HasValue ? (object) enti.FechaRecepcion.Value : DBNull.Value, 
                        enti.FechaEmision.HasValue ? (object) enti.FechaEmision.Value : DBNull.Value, 
                        enti.FechaVencimiento.HasValue ? (object) enti.FechaVencimiento.Value : DBNull.Value, 
                        (object) enti.MontoAfecto?.Replace("$", "").Replace(",", "") ?? DBNull.Value, 
                        (object) enti.MontoExento?.Replace("$", "").Replace(",", "") ?? DBNull.Value, 
                        (object) enti.IVA?.Replace("$", "").Replace(",", "") ?? DBNull.Value, 
                        (object) enti.OtrosImpuestos?.Replace("$", "").Replace(",", "") ?? DBNull.Value, 
                        (object) enti.MontoTotal?.Replace("$", "").Replace(",", "") ?? DBNull.Value));
                    // Reached only after ExecuteNonQuery returns, and the affected-row count it
                    // returns is discarded.
                    base.Result = new FluxResult(this.className);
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
        /// Sends the same nineteen values, in the same order and with the same conversions, as
        /// InsertOne, so the two argument lists must be changed together. Returns true whenever
        /// execution does not throw, however many rows the procedure changed.
        /// </summary>
        public bool UpdateOne(PritadorDocumentTicket enti)
        {
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    // Amounts lose "$" and "," before sending, as in InsertOne.
                    this.wdba.Database.ExecuteNonQuery(this.wdba.Database.GetStoredProcCommand(spUpdateOne,
                        enti.IdDocumentTicket, 
                        enti.IdTicket, 
                        enti.IdDocumentType, 
                        enti.Number, 
                        (object) enti.InvoicingType ?? DBNull.Value, 
                        (object) enti.Description ?? DBNull.Value, 
                        (object) enti.NDocument ?? DBNull.Value, 
                        enti.FechaOC.HasValue ? (object) enti.FechaOC.Value : DBNull.Value, 
                        enti.FechaEntrega.HasValue ? (object) enti.FechaEntrega.Value : DBNull.Value, 
                        (object) enti.MontoOC?.Replace("$", "").Replace(",", "") ?? DBNull.Value, 
                        (object) enti.MontoRecepcionado?.Replace("$", "").Replace(",", "") ?? DBNull.Value, 
                        enti.FechaRecepcion.HasValue ? (object) enti.FechaRecepcion.Value : DBNull.Value, 
                        enti.FechaEmision.HasValue ? (object) enti.FechaEmision.Value : DBNull.Value, 
                        enti.FechaVencimiento.HasValue ? (object) enti.FechaVencimiento.Value : DBNull.Value, 
                        (object) enti.MontoAfecto?.Replace("$", "").Replace(",", "") ?? DBNull.Value, 
                        (object) enti.MontoExento?.Replace("$", "").Replace(",", "") ?? DBNull.Value, 
                        (object) enti.IVA?.Replace("$", "").Replace(",", "") ?? DBNull.Value, 
                        (object) enti.OtrosImpuestos?.Replace("$", "").Replace(",", "") ?? DBNull.Value, 
                        (object) enti.MontoTotal?.Replace("$", "").Replace(",", "") ?? DBNull.Value));
                    // Nothing checks whether the update touched any row; success here only means
                    // no exception was raised.
                    base.Result = new FluxResult(this.className);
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
        /// A single try covers opening, building and executing, so any failure returns false. A
        /// delete that matches no row still returns true, because the row count is discarded.
        /// </summary>
        public bool DeleteOne(long id)
        {
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    // The command is built and executed in one expression, with the id as its only
                    // value.
                    this.wdba.Database.ExecuteNonQuery(this.wdba.Database.GetStoredProcCommand(spDeleteOne, id));
                    base.Result = new FluxResult(this.className);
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
        /// Deletes every row the procedure links to the ticket, through a separate procedure, with
        /// the same true-unless-exception rule as DeleteOne.
        /// </summary>
        public bool DeleteByIdTicket(long IdTicket)
        {
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    this.wdba.Database.ExecuteNonQuery(this.wdba.Database.GetStoredProcCommand(spDeleteByIdTicket, IdTicket));
                    base.Result = new FluxResult(this.className);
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

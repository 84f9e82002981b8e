/*
 * Wraps the ticket stored procedures in methods that each open a connection, build a command from
 * a procedure name plus positional values, run it, and turn the outcome into a return value and
 * the inherited Result. Read methods load the reader into a new DataTable and return null on
 * failure. Write methods return true or false, and InsertOne returns the new id or 0. Exceptions
 * from the database calls are caught and stored in Result as a FluxResult tagged with className,
 * so callers check Result after a null, false or 0 return. Calls are independent; the only state
 * they share is the last Result written.
 */
using MIROLIX.Core;
using MIROLIX.Flux.Result;
using MIROLIX.SGR.Entities;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using wdba = Microsoft.Practices.EnterpriseLibrary.Data;

namespace MIROLIX.SGR.DataAccess
{
    public class Ticket : CommonDataAccess
    {
        /// <summary>
        /// GetStoredProcCommand matches the values given at each call site to these procedures'
        /// parameters by position, so a procedure's parameter list and its call's argument order
        /// must change together.
        /// </summary>
        private const string spSelectAll = "spangm_Ticket_SelectAll";
        private const string spSelectOne = "spangm_Ticket_SelectOne";
        private const string spSelectPaginated = "spangm_Ticket_Select_Paginated";
        private const string spUpdateOne = "spangm_Ticket_UpdateOne";
        private const string spInsertOne = "spangm_Ticket_InsertOne";
        private const string spDeleteOne = "spangm_Ticket_DeleteOne";
        private const string spUpdatedChangeStatus = "spangm_Ticket_ChangeStatus";
        private const string spSelectStatus = "spangm_Status_SelectAll";
        private const string spSelectPriority = "spangm_Priority_SelectAll";
        private const string spSelectTicketSelected = "spangm_Ticket_SelectSelected";
        /// <summary>
        /// Set once in the constructor and attached to every FluxResult, so a recorded outcome
        /// shows which data-access class produced it.
        /// </summary>
        protected string className;


        /// <summary>
        /// Hands the connection name DefaultConnection to the base constructor.
        /// </summary>
        public Ticket() : base("DefaultConnection")
        {
            // GetType() returns the runtime type, so a derived class records its own namespace and
            // name here rather than Ticket's.
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }
        /// <summary>
        /// Returns every row from the select-all procedure, or null with the exception in Result.
        /// The innermost catch covers building and executing the command. The middle one covers
        /// opening the connection and loading rows. The outer one covers creating and disposing the
        /// connection. Each records the error and returns null, and the using block still disposes
        /// the connection on those early returns. A result set with no rows gives an empty table,
        /// not null.
        /// </summary>
        public DataTable SelectAll()
        {
            DataTable dt = null;
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        dbConn.Open();
                        DbCommand dbCmdSelect;
                        IDataReader idrSelect;
                        try
                        {
                            dbCmdSelect = wdba.Database.GetStoredProcCommand(spSelectAll);
                            idrSelect = wdba.Database.ExecuteReader(dbCmdSelect);
                            
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }
                        dt = new DataTable();
                        try
                        {
                            // If Load throws, the finally still closes the reader, and the middle
                            // catch turns the exception into a null return.
                            dt.Load(idrSelect);
                        }
                        finally
                        {
                            idrSelect.Close();
                        }
                        // Success is recorded only after all rows are loaded, so a failure at any
                        // earlier step leaves Result holding the error.
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                    finally
                    { }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Same pattern as SelectAll, with idTicket as the procedure's only value. A procedure that
        /// returns no rows gives an empty table, while null always means an exception was caught.
        /// </summary>
        public DataTable SelectOne(long idTicket)
        {
            DataTable dt = null;
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        dbConn.Open();
                        DbCommand dbCmdSelectOne;
                        IDataReader idrSelectOne;
                        try
                        {
                            dbCmdSelectOne = wdba.Database.GetStoredProcCommand(spSelectOne, idTicket);
                            idrSelectOne = wdba.Database.ExecuteReader(dbCmdSelectOne);

                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }
                        dt = new DataTable();
                        try
                        {
                            dt.Load(idrSelectOne);
                        }
                        finally
                        {
                            idrSelectOne.Close();
                        }
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                    finally
                    { }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Returns one page of tickets as a DataTable, or null on error. Every filter is passed
        /// through unchanged as a string. The exceptions are the integers and the two dates, which
        /// are first reduced to a string or null.
        /// </summary>
        public DataTable SelectPaginated(int draw, int Start, int length, string orderdir, string orderColumn, string search, string Contain, string IdTicket, string IdUser, string IdStatus, string IdDocumentType, string IdPriority, string SupplierRut, DateTime? fechaDesde, DateTime? fechaHasta, string idCompany)
        {

            DataTable dt = null;
            // A missing date and the day 11/11/1111 both become null. Only Day, Month and Year are
            // compared, so that day at any time of day also matches. Any other date is sent as
            // DateTime.ToString(), whose format follows the current culture.
            var FechaDesde = !fechaDesde.HasValue || (fechaDesde.Value.Day == 11 && fechaDesde.Value.Month == 11 && fechaDesde.Value.Year == 1111) ? null : fechaDesde.ToString();
            // Same rule as the line above, applied to fechaHasta.
            var FechaHasta = !fechaHasta.HasValue || (fechaHasta.Value.Day == 11 && fechaHasta.Value.Month == 11 && fechaHasta.Value.Year == 1111) ? null : fechaHasta.ToString();
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        dbConn.Open();
                        DbCommand dbCmdSelectOne;
                        IDataReader idrSelectOne;
                        try
                        {
                            // This order differs from the method signature: SupplierRut comes
                            // before Contain, IdPriority after it, and a trailing null fills the
                            // last parameter. Reordering either list without the other sends
                            // values into the wrong parameters without any error here.
                            dbCmdSelectOne = wdba.Database.GetStoredProcCommand(spSelectPaginated, draw, Start, length, orderdir, orderColumn, search, IdTicket, IdUser, IdStatus, IdDocumentType, SupplierRut, Contain, IdPriority, FechaDesde, FechaHasta, idCompany, null);
                            idrSelectOne = wdba.Database.ExecuteReader(dbCmdSelectOne);

                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }
                        dt = new DataTable();
                        try
                        {
                            dt.Load(idrSelectOne);
                        }
                        finally
                        {
                            idrSelectOne.Close();
                        }
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                    finally
                    { }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Passes idTickets to the procedure as one string and returns the matching rows, or null
        /// on error. The string is neither split nor checked here.
        /// </summary>
        public DataTable SelectTicketSeleted(string idTickets)
        {
            DataTable dt = null;
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        dbConn.Open();
                        DbCommand dbCmdSelectOne;
                        IDataReader idrSelectOne;
                        try
                        {
                            dbCmdSelectOne = wdba.Database.GetStoredProcCommand(spSelectTicketSelected, idTickets);
                            idrSelectOne = wdba.Database.ExecuteReader(dbCmdSelectOne);

                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }
                        dt = new DataTable();
                        try
                        {
                            dt.Load(idrSelectOne);
                        }
                        finally
                        {
                            idrSelectOne.Close();
                        }
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                    finally
                    { }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Inserts a ticket and returns the id read back from the IdTicket parameter, or 0 on
        /// error. A single catch covers opening, executing and reading the id, so a failure at any
        /// of these steps ends in the same 0 return.
        /// </summary>
        public long InsertOne(AngmTicket enti)
        {
            long id = 0;
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    dbConn.Open();
                    // The fifth value is always null rather than a field of enti. The order must
                    // follow the insert procedure's parameters.
                    DbCommand dbCmdInsert = wdba.Database.GetStoredProcCommand(spInsertOne, enti.IdTicket, enti.IdSupplier, enti.IdStatus, enti.IdUser, null, enti.UpdatedAt, enti.IdPriority, enti.Description, enti.IdCompany);
                    wdba.Database.ExecuteNonQuery(dbCmdInsert);
                    
                    Result = new FluxResult(className);
                    // Runs after ExecuteNonQuery, so it sees what the procedure wrote back.
                    // Convert.ToInt64 turns null into 0, while a DBNull value throws; the catch
                    // then returns 0 and overwrites the success Result set just above.
                    id = Convert.ToInt64(wdba.Database.GetParameterValue(dbCmdInsert, "IdTicket"));
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return 0;
            }
            return id;
        }

        /// <summary>
        /// Sends the editable ticket fields and returns true, or false with the exception in
        /// Result. UpdatedAt is not passed, unlike in InsertOne. ExecuteNonQuery's affected-row
        /// count is not read, so an update that touches no rows still returns true unless the
        /// procedure raises an error.
        /// </summary>
        public bool UpdateOne(AngmTicket enti)
        {
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    dbConn.Open();
                    DbCommand dbCmdUpdate = wdba.Database.GetStoredProcCommand(spUpdateOne, enti.IdTicket, enti.IdSupplier, enti.IdStatus, enti.IdUser, enti.IdPriority, enti.Description, enti.IdCompany);
                    wdba.Database.ExecuteNonQuery(dbCmdUpdate);
                    
                    Result = new FluxResult(className);
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true unless an exception occurs. As in UpdateOne, the affected-row count is not
        /// checked.
        /// </summary>
        public bool DeleteOne(long id)
        {
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    dbConn.Open();
                    DbCommand dbCmdDelete = wdba.Database.GetStoredProcCommand(spDeleteOne, id);
                    wdba.Database.ExecuteNonQuery(dbCmdDelete);

                    Result = new FluxResult(className);
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends idTicket and idStatus to the status-change procedure and returns true, or false
        /// with the error stored. It keeps the three nested catch blocks of the read methods, with
        /// the inner one covering building and executing the command.
        /// </summary>
        public bool ChangesStatus(long idTicket, int idStatus)
        {
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        dbConn.Open();
                        DbCommand dbCmdUpdate;
                        try
                        {
                            dbCmdUpdate = wdba.Database.GetStoredProcCommand(spUpdatedChangeStatus, idTicket, idStatus);
                            wdba.Database.ExecuteNonQuery(dbCmdUpdate);
                            Result = new FluxResult(className);
                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return false;
                        }
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return false;
                    }
                    finally
                    { }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes no arguments and returns all rows of the status procedure, with the same
        /// null-on-error contract as SelectAll.
        /// </summary>
        public DataTable SelectStatus()
        {
            DataTable dt = null;
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        dbConn.Open();
                        DbCommand dbCmdSelect;
                        IDataReader idrSelect;
                        try
                        {
                            dbCmdSelect = wdba.Database.GetStoredProcCommand(spSelectStatus);
                            idrSelect = wdba.Database.ExecuteReader(dbCmdSelect);

                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }
                        dt = new DataTable();
                        try
                        {
                            dt.Load(idrSelect);
                        }
                        finally
                        {
                            idrSelect.Close();
                        }
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                    finally
                    { }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Same as SelectStatus, for the priority procedure.
        /// </summary>
        public DataTable SelectPriority()
        {
            DataTable dt = null;
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    try
                    {
                        dbConn.Open();
                        DbCommand dbCmdSelect;
                        IDataReader idrSelect;
                        try
                        {
                            dbCmdSelect = wdba.Database.GetStoredProcCommand(spSelectPriority);
                            idrSelect = wdba.Database.ExecuteReader(dbCmdSelect);

                        }
                        catch (Exception ex)
                        {
                            Result = new FluxResult(className, ex);
                            return null;
                        }
                        dt = new DataTable();
                        try
                        {
                            dt.Load(idrSelect);
                        }
                        finally
                        {
                            idrSelect.Close();
                        }
                        Result = new FluxResult(className);
                    }
                    catch (Exception ex)
                    {
                        Result = new FluxResult(className, ex);
                        return null;
                    }
                    finally
                    { }
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return dt;
        }
    }
}

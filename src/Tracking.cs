/*
 * Wraps the tracking stored procedures with the same contract as the ticket data access. Each
 * method opens its own connection, binds values to a procedure by position and runs it. Read
 * methods return a DataTable or null, and write methods return true or false. Every caught
 * exception is stored in the inherited Result as a FluxResult tagged with className, and success
 * is recorded the same way, so Result always reflects the most recent call.
 */
using MIROLIX.Core;
using MIROLIX.Flux.Result;
using MIROLIX.SGR.Entities;
using System;
using System.Data;
using System.Data.Common;
using wdba = Microsoft.Practices.EnterpriseLibrary.Data;

namespace MIROLIX.SGR.DataAccess
{
    public class Tracking : CommonDataAccess
    {
        /// <summary>
        /// Each call site's argument order must match the parameter order of the procedure named
        /// here, because values are bound by position.
        /// </summary>
        private const string spSelectAll = "spangm_Tracking_SelectAll";
        private const string spSelectOne = "spangm_Tracking_SelectOne";
        private const string spUpdateOne = "spangm_Tracking_UpdateOne";
        private const string spInsertOne = "spangm_Tracking_InsertOne";
        private const string spDeleteOne = "spangm_Tracking_DeleteOne";
        private const string spSelectByTicket = "spangm_Tracking_SelectByTicket";
        protected string className;


        /// <summary>
        /// Hands the connection name DefaultConnection to the base constructor. className comes
        /// from the runtime type, so a derived class reports its own name.
        /// </summary>
        public Tracking() : base("DefaultConnection")
        {
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }
        /// <summary>
        /// Returns all tracking rows, or null on error. The three nested catches cover, from inner
        /// to outer, command execution, opening and loading, and creating and disposing the
        /// connection. The reader is closed in a finally even when Load throws.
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
        /// Same pattern with idTraking as the only value. An empty table means no rows came back,
        /// and null means an exception was caught.
        /// </summary>
        public DataTable SelectOne(long idTraking)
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
                            dbCmdSelectOne = wdba.Database.GetStoredProcCommand(spSelectOne, idTraking);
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
        /// Returns the tracking rows the procedure yields for idTicket, or null on error. A ticket
        /// with no entries gives an empty table rather than null.
        /// </summary>
        public DataTable SelectByTicket(long idTicket)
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
                            dbCmdSelectOne = wdba.Database.GetStoredProcCommand(spSelectByTicket, idTicket);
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
        /// Inserts one entry and returns true, or false with the error in Result. No generated id
        /// is read back, unlike the ticket insert.
        /// </summary>
        public bool InsertOne(AngmTracking enti)
        {
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    dbConn.Open();
                    // The last value is always null here. UpdateOne sends enti.CreatedAt in the
                    // same position.
                    DbCommand dbCmdInsert = wdba.Database.GetStoredProcCommand(spInsertOne, enti.IdTracking, enti.IdTicket, enti.Message, enti.IdStatus, enti.IdUser, null);
                    wdba.Database.ExecuteNonQuery(dbCmdInsert);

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
        /// Sends all tracking fields, including CreatedAt, and returns true unless an exception
        /// occurs. The affected-row count is not checked.
        /// </summary>
        public bool UpdateOne(AngmTracking enti)
        {
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    dbConn.Open();
                    // Order follows the update procedure's parameters: IdTracking, IdTicket,
                    // Message, IdStatus, IdUser, CreatedAt.
                    DbCommand dbCmdUpdate = wdba.Database.GetStoredProcCommand(spUpdateOne, enti.IdTracking, enti.IdTicket, enti.Message, enti.IdStatus, enti.IdUser, enti.CreatedAt);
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
        /// Returns true unless the delete procedure raises an error, so an id that matches nothing
        /// also returns true.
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
    }
}

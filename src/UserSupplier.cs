/*
 * Wraps the stored procedures for user–supplier links on the CoreConnection connection. The links
 * are keyed by the pair of idUser and idSupplier strings. Each method opens its own connection,
 * binds values to a procedure by position and runs it. Results come back as a DataTable, the
 * inserted entity or a bool. Each method uses a single catch, so any exception becomes a null or
 * false return, with the error stored in the inherited Result.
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
    public class UserSupplier : CommonDataAccess
    {
        private const string spInsertOne = "spangm_UserSupplier_InsertOne";
        private const string spDeleteOne = "spangm_UserSupplier_DeleteOne";
        private const string spSelectAll = "spangm_UserSupplier_SelectAll";
        private const string spSelectOne = "spangm_UserSupplier_SelectOne";
        private const string spSelectBySupplier = "spangm_UserSupplier_SelectBySupplier";
        private const string spSelectByUser = "spangm_UserSupplier_SelectByUser";

        private string className;

        /// <summary>
        /// Uses CoreConnection rather than the DefaultConnection used by the ticket and tracking
        /// classes. className is declared private here, so derived classes cannot read it.
        /// </summary>
        public UserSupplier() : base("CoreConnection")
        {
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
        }

        /// <summary>
        /// Returns all link rows, or null on error. One catch covers every step: opening,
        /// executing, loading and disposing. The inner finally still closes the reader if Load
        /// throws before the exception reaches that catch.
        /// </summary>
        public DataTable SelectAll()
        {
            DataTable dt = null;
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    dbConn.Open();
                    DbCommand dbCmdSelect = wdba.Database.GetStoredProcCommand(spSelectAll);
                    IDataReader idrSelect = wdba.Database.ExecuteReader(dbCmdSelect);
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
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Passes idUser then idSupplier, in that order, and returns the rows for that pair. An
        /// empty table means none were returned.
        /// </summary>
        public DataTable SelectOne(string idUser, string idSupplier)
        {
            DataTable dt = null;
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    dbConn.Open();
                    DbCommand dbCmdSelectOne = wdba.Database.GetStoredProcCommand(spSelectOne, idUser, idSupplier);
                    IDataReader idrSelectOne = wdba.Database.ExecuteReader(dbCmdSelectOne);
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
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Returns the links for one user, or null on error.
        /// </summary>
        public DataTable SelectByUser(string idUser)
        {
            DataTable dt = null;
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    dbConn.Open();
                    DbCommand dbCmdSelect = wdba.Database.GetStoredProcCommand(spSelectByUser, idUser);
                    IDataReader idrSelect = wdba.Database.ExecuteReader(dbCmdSelect);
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
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Returns the links for one supplier, or null on error.
        /// </summary>
        public DataTable SelectBySupplier(string idSupplier)
        {
            DataTable dt = null;
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    dbConn.Open();
                    DbCommand dbCmdSelect = wdba.Database.GetStoredProcCommand(spSelectBySupplier, idSupplier);
                    IDataReader idrSelect = wdba.Database.ExecuteReader(dbCmdSelect);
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
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Returns the same entity instance it was given, unchanged, when the insert succeeds, and
        /// null when an exception is caught. Nothing is read back from the procedure.
        /// </summary>
        public Angm_UserSupplier InsertOne(Angm_UserSupplier entity)
        {
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    dbConn.Open();
                    DbCommand dbCmdInsert = wdba.Database.GetStoredProcCommand(spInsertOne, entity.IdUser, entity.IdSupplier);

                    wdba.Database.ExecuteNonQuery(dbCmdInsert);

                    Result = new FluxResult(className);
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return entity;
        }

        /// <summary>
        /// Deletes the link for the idUser and idSupplier pair and returns true unless an exception
        /// occurs. The affected-row count is not checked, so a pair that does not exist also
        /// returns true.
        /// </summary>
        public bool DeleteOne(string idUser, string idSupplier)
        {
            try
            {
                using (DbConnection dbConn = wdba.Database.CreateConnection())
                {
                    dbConn.Open();
                    DbCommand dbCmdDelete = wdba.Database.GetStoredProcCommand(spDeleteOne, idUser, idSupplier);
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

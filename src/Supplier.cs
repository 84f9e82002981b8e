/*
 * Looks up suppliers through stored procedures on the connection named "CoreConnection": by user,
 * by search term with or without a user, by id, and as filtered pages. Each method creates and
 * opens a connection, builds a command from positional values, loads the reader into a new
 * DataTable and stores a FluxResult in the inherited Result. Unlike the other classes here, there
 * is no inner try around building and executing the command, so every failure goes to the method's
 * single outer catch, which records the exception and returns null. An empty result set gives an
 * empty table rather than null.
 */
namespace MIROLIX.SGR.DataAccess
{
    using MIROLIX.Core;
    using MIROLIX.Flux.Result;
    using System;
    using System.Data;
    using System.Data.Common;

    public class Supplier : CommonDataAccess
    {
        /// <summary>
        /// Each method sends exactly one of these names, which mix the spangm_ and spsgr_ prefixes.
        /// </summary>
        private const string spFindByUser = "spangm_ccSupplier_Find_ByUser";
        private const string spFindSelect2 = "spangm_ccSupplier_Find_Select2";
        private const string spFindSelect2ByUser = "spangm_ccSupplier_Find_Select2_ByUser";
        private const string spFind_Paginated = "spsgr_Supplier_Find_Paginated";
        private const string spFind_IdPaginated = "spsgr_Supplier_Find_IdPaginated";
        private const string spSelectByIdUser = "spangm_ccSupplier_SelectByIdUser";
        private const string spSelectOne = "spsgr_Supplier_SelectOne";
        /// <summary>
        /// Private here, unlike the protected field in Attachment and DocumentTicket, so a subclass
        /// cannot reassign it.
        /// </summary>
        private string className;

        public Supplier() : base("CoreConnection")
        {
            // For this class the value is "MIROLIX.SGR.DataAccess.Supplier".
            this.className = string.Format("{0}.{1}", base.GetType().Namespace, base.GetType().Name);
        }

        /// <summary>
        /// Sends idUser as the only value. Returns a possibly empty table, or null on any failure.
        /// </summary>
        public DataTable FindByIdUser(string idUser)
        {
            DataTable table = null;
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    // The reader owns its own connection; the finally below closes both even when
                    // Load throws.
                    DbCommand storedProcCommand = this.wdba.Database.GetStoredProcCommand(spFindByUser, idUser);
                    // If ExecuteReader throws, reader is never assigned and control skips the
                    // try/finally below, so there is no reader to close and the outer catch
                    // returns null.
                    IDataReader reader = this.wdba.Database.ExecuteReader(storedProcCommand);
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
                // With no inner catch, this one handler covers failures in opening the connection,
                // building the command, executing it, Load and Close alike.
                base.Result = new FluxResult(this.className, exception);
                return null;
            }
            return table;
        }

        /// <summary>
        /// Single-argument overload that sends only term, to the procedure without a user filter.
        /// </summary>
        public DataTable FindSelect2(string term)
        {
            DataTable table = null;
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    DbCommand storedProcCommand = this.wdba.Database.GetStoredProcCommand(spFindSelect2, term);
                    IDataReader reader = this.wdba.Database.ExecuteReader(storedProcCommand);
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
        /// This overload adds idUser and switches to a different procedure. term is sent first and
        /// idUser second, and that positional order must match the procedure.
        /// </summary>
        public DataTable FindSelect2(string term, string idUser)
        {
            DataTable table = null;
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    DbCommand storedProcCommand = this.wdba.Database.GetStoredProcCommand(spFindSelect2ByUser, term, idUser);
                    IDataReader reader = this.wdba.Database.ExecuteReader(storedProcCommand);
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
        /// Takes the key as a string, unlike the long keys in Attachment and DocumentTicket, and
        /// sends it unchanged.
        /// </summary>
        public DataTable SelectOne(string id)
        {
            DataTable table = null;
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    DbCommand storedProcCommand = this.wdba.Database.GetStoredProcCommand(spSelectOne, id);
                    IDataReader reader = this.wdba.Database.ExecuteReader(storedProcCommand);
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
        /// Sends thirteen positional values: the twelve parameters in declaration order, then a
        /// literal null. Only values are sent, so renaming a C# parameter changes nothing, but
        /// reordering the parameters changes what each procedure parameter receives.
        /// </summary>
        public DataTable FindPaginated(int draw, int Start, int length, string orderdir, string orderColumn, string search, string idSupplier, string idCompanySize, string idNacionality, string idPersonality, string idCompany, int idStatus)
        {
            DataTable table = null;
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    DbCommand storedProcCommand = this.wdba.Database.GetStoredProcCommand(spFind_Paginated, draw, Start, length, orderdir, orderColumn, search, idSupplier, idCompanySize, idNacionality, idPersonality, idCompany, idStatus, null);
                    IDataReader reader = this.wdba.Database.ExecuteReader(storedProcCommand);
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
        /// Sends the same six filters, in the same order, as the end of FindPaginated's list,
        /// followed by the same trailing null, for seven values in all. draw, Start, length,
        /// orderdir, orderColumn and search are not sent.
        /// </summary>
        public DataTable FindIdPaginated(string idSupplier, string idCompanySize, string idNacionality, string idPersonality, string idCompany, int idStatus)
        {
            DataTable table = null;
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    DbCommand storedProcCommand = this.wdba.Database.GetStoredProcCommand(spFind_IdPaginated, idSupplier, idCompanySize, idNacionality, idPersonality, idCompany, idStatus, null);
                    IDataReader reader = this.wdba.Database.ExecuteReader(storedProcCommand);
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
        /// Same flow and error handling as FindByIdUser, sending idUser to the select-by-user
        /// procedure instead of the find-by-user one.
        /// </summary>
        public DataTable SelectbyIdUser(string idUser)
        {
            DataTable table = null;
            try
            {
                using (DbConnection connection = this.wdba.Database.CreateConnection())
                {
                    connection.Open();
                    DbCommand storedProcCommand = this.wdba.Database.GetStoredProcCommand(spSelectByIdUser, idUser);
                    IDataReader reader = this.wdba.Database.ExecuteReader(storedProcCommand);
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
    }
}

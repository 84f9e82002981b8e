/*
 * Inserts the ticket first, because the id it returns is what the status change, tracking entry
 * and document all use, and what each read takes. Report adds the class name and error message
 * only when that call's Result holds an exception. Print reports the read's Result, then writes
 * each row's columns that hold values on one line.
 */
using MIROLIX.Flux.Result;
using MIROLIX.SGR.DataAccess;
using MIROLIX.SGR.Entities;
using System;
using System.Data;

// Creates a ticket, changes its status, adds a tracking entry and a document, and prints what it
// reads back, with each class's Result.
var ticket = new Ticket();
var tracking = new Tracking();
var documents = new DocumentTicket();

long id = ticket.InsertOne(new AngmTicket { IdSupplier = "76543210-K", IdStatus = 1, IdUser = "user1", IdPriority = 2, Description = "Factura impaga", IdCompany = "1" });
Report("Ticket.InsertOne -> " + id, ticket.Result);
// The call sits in the first argument, which C# evaluates before the second, so ticket.Result is
// read after ChangesStatus has run.
Report("Ticket.ChangesStatus -> " + ticket.ChangesStatus(id, 2), ticket.Result);
Report("Tracking.InsertOne -> " + tracking.InsertOne(new AngmTracking { IdTicket = id, Message = "En revisión", IdStatus = 2, IdUser = "user1" }), tracking.Result);
Report("DocumentTicket.InsertOne -> " + documents.InsertOne(new PritadorDocumentTicket { IdTicket = id, IdDocumentType = 33, Number = 1, NDocument = "F-1001", MontoTotal = "$1,250,000", FechaEmision = DateTime.Today }), documents.Result);

Print("Ticket", ticket.SelectOne(id), ticket.Result);
Print("Tracking", tracking.SelectByTicket(id), tracking.Result);
Print("Documents", documents.SelectByTicket(id), documents.Result);

static void Report(string line, FluxResult result)
{
    Console.WriteLine(line + (result.Exception == null ? "" : " (" + result.ClassName + ": " + result.Exception.Message + ")"));
}

static void Print(string title, DataTable table, FluxResult result)
{
    Report(title + ":", result);
    if (table == null)
        return;
    foreach (DataRow row in table.Rows)
    {
        foreach (DataColumn column in table.Columns)
        {
            // DBNull columns are skipped, so a row prints only the columns that hold values.
            if (row[column] != DBNull.Value)
                Console.Write("  " + column.ColumnName + "=" + row[column]);
        }
        Console.WriteLine();
    }
}

/*
 * Checks tickets, tracking, documents and failure reporting with xUnit facts, each run on a new
 * instance with its own company and Ticket. NewTicket inserts into that company with a fixed
 * supplier, user and priority. Search fixes every SelectPaginated argument except paging,
 * direction, text, status, document type and dates. Ids turns a column into longs in row order, so
 * the assertions check order too. The tests read Result right after the call they check.
 */
using MIROLIX.SGR.DataAccess;
using MIROLIX.SGR.Entities;
using System;
using System.Data;
using System.Linq;
using Xunit;

/// <summary>
/// Tickets, tracking, documents and the failure report against the DefaultConnection database.
/// Each test works in a company id of its own, so the rows of other tests and runs never count.
/// </summary>
public class DefaultConnectionTests
{
    /// <summary>
    /// Passed as both bounds, this date still finds the ticket, so the search takes it as no bound.
    /// </summary>
    private static readonly DateTime NoDate = new DateTime(1111, 11, 11);
    private readonly string company = Guid.NewGuid().ToString("N").Substring(0, 20);
    private readonly Ticket ticket = new Ticket();

    private long NewTicket(int idStatus = 1, string description = "Factura impaga")
    {
        return ticket.InsertOne(new AngmTicket { IdSupplier = "76543210-K", IdStatus = idStatus, IdUser = "user1", IdPriority = 2, Description = description, IdCompany = company });
    }

    private DataTable Search(int start = 0, int length = 10, string orderdir = "asc", string contain = null, string idStatus = null, string idDocumentType = null, DateTime? desde = null, DateTime? hasta = null)
    {
        // The IdTicket sort column and the company id stay fixed, so results hold only this test's
        // tickets, ordered by id.
        return ticket.SelectPaginated(1, start, length, orderdir, "IdTicket", "", contain, null, null, idStatus, idDocumentType, null, null, desde, hasta, company);
    }

    private static long[] Ids(DataTable dt, string column = "IdTicket")
    {
        return dt.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r[column])).ToArray();
    }

    [Fact]
    public void Tickets_InsertSelectUpdateDelete()
    {
        long id = NewTicket();
        Assert.True(id > 0);
        Assert.Null(ticket.Result.Exception);
        Assert.Equal("Factura impaga", ticket.SelectOne(id).Rows[0]["Description"]);

        // UpdateOne rewrites the supplier, status, user, priority and description of the ticket
        // named by IdTicket.
        Assert.True(ticket.UpdateOne(new AngmTicket { IdTicket = id, IdSupplier = "11111111-1", IdStatus = 2, IdUser = "user2", IdPriority = 3, Description = "Nota de crédito", IdCompany = company }));
        DataRow row = ticket.SelectOne(id).Rows[0];
        Assert.Equal(("Nota de crédito", "11111111-1", 3), ((string)row["Description"], (string)row["IdSupplier"], (int)row["IdPriority"]));
        Assert.Contains(id, Ids(ticket.SelectAll()));

        Assert.True(ticket.DeleteOne(id));
        Assert.Empty(ticket.SelectOne(id).Rows);
    }

    [Fact]
    public void TicketSearch_FindsByFiltersAndByIdList()
    {
        long a = NewTicket(), b = NewTicket(), other = NewTicket();
        Assert.Equal(new[] { a, b, other }, Ids(Search()));
        // Each row carries RecordsFiltered, the count of matching tickets, 3 here.
        Assert.Equal(3, Convert.ToInt32(Search().Rows[0]["RecordsFiltered"]));
        // SelectTicketSeleted takes ids joined by commas, e.g. "101,102", and returns just those
        // tickets.
        Assert.Equal(new[] { a, b }, Ids(ticket.SelectTicketSeleted(a + "," + b)));
    }

    [Fact]
    public void TicketSearch_MissingAnd11_11_1111DatesAreNoBound_RealDatesBound()
    {
        long id = NewTicket();
        Assert.Equal(new[] { id }, Ids(Search(desde: NoDate, hasta: NoDate)));
        Assert.Equal(new[] { id }, Ids(Search(desde: DateTime.Today.AddDays(-1), hasta: DateTime.Today.AddDays(1))));
        // A lower bound of tomorrow drops today's ticket, and an upper bound of yesterday does
        // too.
        Assert.Empty(Search(desde: DateTime.Today.AddDays(1)).Rows);
        Assert.Empty(Search(hasta: DateTime.Today.AddDays(-1)).Rows);
    }

    [Fact]
    public void TicketSearch_FiltersNarrow()
    {
        long open = NewTicket(1), closed = NewTicket(3, "Orden de compra atrasada");
        // The document gives the closed ticket type 33 and number F-98765, which the type and text
        // filters below look for.
        new DocumentTicket().InsertOne(new PritadorDocumentTicket { IdTicket = closed, IdDocumentType = 33, NDocument = "F-98765" });

        Assert.Equal(new[] { closed }, Ids(Search(idStatus: "3")));
        Assert.Equal(new[] { closed }, Ids(Search(idDocumentType: "33")));
        Assert.Equal(new[] { closed }, Ids(Search(contain: "987")));
        Assert.Empty(Search(contain: "111").Rows);
        // The sixth argument finds the closed ticket, whose description holds "atrasada".
        Assert.Equal(new[] { closed }, Ids(ticket.SelectPaginated(1, 0, 10, "asc", "IdTicket", "atrasada", null, null, null, null, null, null, null, null, null, company)));
        Assert.Equal(new[] { open }, Ids(Search(idStatus: "1")));
    }

    [Fact]
    public void TicketSearch_PagesInOrder()
    {
        long a = NewTicket(), b = NewTicket(), c = NewTicket();
        // Three tickets, two to a page by IdTicket: descending gives c and b, then a from start 2;
        // ascending gives a and b.
        Assert.Equal(new[] { c, b }, Ids(Search(0, 2, "desc")));
        Assert.Equal(new[] { a }, Ids(Search(2, 2, "desc")));
        Assert.Equal(new[] { a, b }, Ids(Search(0, 2, "asc")));
    }

    [Fact]
    public void TicketStatus_ChangesAndLists()
    {
        long id = NewTicket(1);
        Assert.True(ticket.ChangesStatus(id, 2));
        Assert.Equal(2, ticket.SelectOne(id).Rows[0]["IdStatus"]);
        // The status and priority lookups are expected to hold three rows each.
        Assert.Equal(3, ticket.SelectStatus().Rows.Count);
        Assert.Equal(3, ticket.SelectPriority().Rows.Count);
    }

    [Fact]
    public void Tracking_History()
    {
        long id = NewTicket();
        var tracking = new Tracking();
        Assert.True(tracking.InsertOne(new AngmTracking { IdTicket = id, Message = "Recibido", IdStatus = 1, IdUser = "user1" }));
        DataRow row = tracking.SelectByTicket(id).Rows[0];
        long idTracking = Convert.ToInt64(row["IdTracking"]);
        // CreatedAt was left unset, yet it comes back as today, so the stored time does not come
        // from the entity.
        Assert.Equal(DateTime.Today, ((DateTime)row["CreatedAt"]).Date);

        Assert.True(tracking.UpdateOne(new AngmTracking { IdTracking = idTracking, IdTicket = id, Message = "Revisado", IdStatus = 2, IdUser = "user1", CreatedAt = new DateTime(2026, 1, 2) }));
        row = tracking.SelectOne(idTracking).Rows[0];
        // UpdateOne does write CreatedAt.
        Assert.Equal(("Revisado", new DateTime(2026, 1, 2)), ((string)row["Message"], (DateTime)row["CreatedAt"]));
        Assert.Contains(idTracking, Ids(tracking.SelectAll(), "IdTracking"));

        Assert.True(tracking.DeleteOne(idTracking));
        Assert.Empty(tracking.SelectByTicket(id).Rows);
    }

    [Fact]
    public void Documents_AmountsStoredAsNumbersOnInsertAndUpdate()
    {
        long id = NewTicket();
        var documents = new DocumentTicket();
        var document = new PritadorDocumentTicket { IdTicket = id, IdDocumentType = 33, Number = 1, NDocument = "F-1", MontoTotal = "$1,250,000", IVA = "$199,580", FechaEmision = new DateTime(2026, 3, 1) };
        Assert.True(documents.InsertOne(document));
        DataRow row = documents.SelectByTicket(id).Rows[0];
        // Amounts go in as strings with $ and commas and come back as decimals: "$1,250,000" is
        // stored as 1250000.
        Assert.Equal((1250000m, 199580m), ((decimal)row["MontoTotal"], (decimal)row["IVA"]));

        document.IdDocumentTicket = Convert.ToInt64(row["IdDocumentTicket"]);
        document.MontoTotal = "$2,500,000.50";
        Assert.True(documents.UpdateOne(document), documents.Result.Exception?.Message);
        // The decimal point is kept: "$2,500,000.50" is stored as 2500000.50.
        Assert.Equal(2500000.50m, documents.SelectOne(document.IdDocumentTicket).Rows[0]["MontoTotal"]);
        Assert.Contains(document.IdDocumentTicket, Ids(documents.SelectAll(), "IdDocumentTicket"));

        Assert.True(documents.DeleteOne(document.IdDocumentTicket));
        Assert.Empty(documents.SelectByTicket(id).Rows);
        documents.InsertOne(document);
        documents.InsertOne(document);
        // DeleteByIdTicket removes both copies inserted just before.
        Assert.True(documents.DeleteByIdTicket(id));
        Assert.Empty(documents.SelectByTicket(id).Rows);
    }

    [Fact]
    public void RefusedCallsReturnNullFalseOrZero_AndResultNamesClassAndError()
    {
        // Status 99 is refused by a foreign key, so InsertOne returns 0 and Result names the class
        // and holds the error.
        Assert.Equal(0, NewTicket(idStatus: 99));
        Assert.Equal("MIROLIX.SGR.DataAccess.Ticket", ticket.Result.ClassName);
        Assert.Contains("foreign key", ticket.Result.Exception.Message);

        long id = NewTicket();
        Assert.False(ticket.ChangesStatus(id, 99));
        Assert.NotNull(ticket.Result.Exception);
        // An order direction of "descending" makes SelectPaginated return null, with an exception
        // in Result.
        Assert.Null(Search(orderdir: "descending"));
        Assert.NotNull(ticket.Result.Exception);
        Assert.NotNull(ticket.SelectOne(id));
        // A later call that works sets Result's Exception back to null, so Result tells only of
        // the last call.
        Assert.Null(ticket.Result.Exception);
    }
}

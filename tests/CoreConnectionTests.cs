/*
 * Checks attachments, supplier search and user-supplier links with xUnit facts. Each fact runs on
 * a new instance, so key, supplier and links are new for every test. The key serves as user id,
 * company id and suffix of every supplier name, and the searches pass it back so that they see
 * only those rows. NewSupplier writes supplier rows with plain SQL before the searches run. Column
 * flattens a result column into strings, and Page fixes every FindPaginated argument except
 * paging, sort direction, company size and status.
 */
using MIROLIX.SGR.DataAccess;
using MIROLIX.SGR.Entities;
using MySqlConnector;
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using Xunit;

/// <summary>
/// Attachments, supplier search and user-supplier links against the CoreConnection database. Each
/// test works with a user, company and suppliers of its own, so the rows of other tests and runs
/// never count.
/// </summary>
public class CoreConnectionTests
{
    private readonly string key = Guid.NewGuid().ToString("N").Substring(0, 12);
    private readonly Supplier supplier = new Supplier();
    private readonly UserSupplier links = new UserSupplier();

    /// <summary>No class writes suppliers, so the tests insert their own rows.</summary>
    private string NewSupplier(string name, int idCompanySize, int idStatus)
    {
        // The id is the key, a dash, then the name length, size and status: "Ferretería", 1, 1
        // gives key-1011. Two suppliers in one test must differ in that triple.
        string id = key + "-" + name.Length + idCompanySize + idStatus;
        using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["CoreConnection"].ConnectionString))
        using (var command = new MySqlCommand("INSERT INTO Supplier (IdSupplier, Name, IdCompanySize, IdNacionality, IdPersonality, IdCompany, IdStatus) VALUES (@id, @name, @size, 1, 1, @company, @status)", connection))
        {
            connection.Open();
            command.Parameters.AddWithValue("@id", id);
            // The key suffix lets a search for the key find just this test's suppliers.
            command.Parameters.AddWithValue("@name", name + " " + key);
            command.Parameters.AddWithValue("@size", idCompanySize);
            command.Parameters.AddWithValue("@company", key);
            command.Parameters.AddWithValue("@status", idStatus);
            command.ExecuteNonQuery();
        }
        return id;
    }

    private static string[] Column(DataTable dt, string column)
    {
        // Row order is kept, so the assertions check order as well as content.
        return dt.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[column])).ToArray();
    }

    private DataTable Page(int start, int length, string orderdir, string idCompanySize = null, int idStatus = 0)
    {
        // Sorts by Name within company key. An idStatus of 0 sets no status filter, since the
        // tests find suppliers of status 1 and 2 with it.
        return supplier.FindPaginated(1, start, length, orderdir, "Name", null, null, idCompanySize, null, null, key, idStatus);
    }

    [Fact]
    public void Attachments_InsertSelectDelete()
    {
        // Clock ticks give each run a ticket id of its own; no ticket row is made for it.
        long idTicket = DateTime.Now.Ticks;
        var attachments = new Attachment();
        var content = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x00, 0xFF };
        PritadorAttachment inserted = attachments.InsertOne(new PritadorAttachment { IdTicket = idTicket, ContainerName = "tickets", FileName = "factura.pdf", FileContent = content, ContentType = "application/pdf", CreatedAt = new DateTime(2026, 5, 4), UserUpload = "user1" });
        Assert.True(inserted.IdAttachment > 0, attachments.Result.Exception?.Message);

        DataRow row = attachments.SelectOne(inserted.IdAttachment).Rows[0];
        Assert.Equal(content, (byte[])row["FileContent"]);
        // FileSize was left unset, so it comes back as DBNull.
        Assert.Equal(DBNull.Value, row["FileSize"]);
        Assert.Contains(inserted.IdAttachment.ToString(), Column(attachments.SelectAll(), "IdAttachment"));
        Assert.Single(attachments.SelectByIdTicket(idTicket).Rows);

        Assert.True(attachments.DeleteOne(inserted.IdAttachment));
        Assert.Empty(attachments.SelectOne(inserted.IdAttachment).Rows);
        inserted.FileSize = 6;
        // The same object inserted twice gives two rows, so attachments are not refused as
        // duplicates, and DeleteByTicket must remove both.
        attachments.InsertOne(inserted);
        attachments.InsertOne(inserted);
        Assert.Equal(2, attachments.SelectByIdTicket(idTicket).Rows.Count);
        Assert.True(attachments.DeleteByTicket(idTicket));
        Assert.Empty(attachments.SelectByIdTicket(idTicket).Rows);
    }

    [Fact]
    public void SupplierSearch()
    {
        string mine = NewSupplier("Ferretería", 1, 1), other = NewSupplier("Papelería", 2, 1);
        links.InsertOne(new Angm_UserSupplier { IdUser = key, IdSupplier = mine });

        Assert.Equal(new[] { mine }, Column(supplier.FindByIdUser(key), "IdSupplier"));
        Assert.Equal(new[] { mine }, Column(supplier.SelectbyIdUser(key), "IdSupplier"));
        // FindSelect2 matches both suppliers through the key and builds text as id, " - ", then
        // the name.
        Assert.Equal(new[] { mine + " - Ferretería " + key, other + " - Papelería " + key }, Column(supplier.FindSelect2(key), "text"));
        Assert.Equal(new[] { other }, Column(supplier.FindSelect2("Papelería " + key), "id"));
        Assert.Equal("Papelería " + key, supplier.SelectOne(other).Rows[0]["Name"]);
        Assert.Equal(new[] { mine, other }, Column(Page(0, 10, "asc"), "IdSupplier"));
        // A last argument of 0 sets no status filter here either.
        Assert.Equal(new[] { mine, other }, Column(supplier.FindIdPaginated(null, null, null, null, key, 0), "IdSupplier"));
    }

    [Fact]
    public void SupplierSearch_ByUserOnlyThatUsers()
    {
        string mine = NewSupplier("Ferretería", 1, 1), other = NewSupplier("Papelería", 2, 1);
        links.InsertOne(new Angm_UserSupplier { IdUser = key, IdSupplier = mine });
        links.InsertOne(new Angm_UserSupplier { IdUser = key + "x", IdSupplier = other });

        Assert.Equal(new[] { mine }, Column(supplier.FindSelect2(key, key), "id"));
        // "Papelería" matches other by name, but other is linked to a different user, so the user
        // argument leaves no row.
        Assert.Empty(supplier.FindSelect2("Papelería", key).Rows);
    }

    [Fact]
    public void SupplierSearch_FiltersNarrowAndPages()
    {
        string a = NewSupplier("Alfa", 1, 1), b = NewSupplier("Beta", 2, 1), c = NewSupplier("Gamma", 2, 2);

        Assert.Equal(new[] { b, c }, Column(Page(0, 10, "asc", idCompanySize: "2"), "IdSupplier"));
        Assert.Equal(new[] { b }, Column(Page(0, 10, "asc", idCompanySize: "2", idStatus: 1), "IdSupplier"));
        Assert.Equal(new[] { b, c }, Column(supplier.FindIdPaginated(null, "2", null, null, key, 0), "IdSupplier"));
        // Status 2 leaves only Gamma's row.
        Assert.Equal(new[] { c }, Column(supplier.FindIdPaginated(null, null, null, null, key, 2), "IdSupplier"));

        // Descending by name, two to a page: Gamma and Beta, then Alfa alone from start 2.
        Assert.Equal(new[] { c, b }, Column(Page(0, 2, "desc"), "IdSupplier"));
        Assert.Equal(new[] { a }, Column(Page(2, 2, "desc"), "IdSupplier"));
        // RecordsFiltered counts every match, 3, not the one row on the page.
        Assert.Equal(3, Convert.ToInt32(Page(2, 2, "desc").Rows[0]["RecordsFiltered"]));
    }

    [Fact]
    public void UserSupplierLinks_AndTheSamePairTwiceRefused()
    {
        // No Supplier row is inserted for this id, yet the link is still stored.
        var link = new Angm_UserSupplier { IdUser = key, IdSupplier = "S" + key };
        Assert.Same(link, links.InsertOne(link));
        Assert.Single(links.SelectOne(key, "S" + key).Rows);
        Assert.Equal(new[] { "S" + key }, Column(links.SelectByUser(key), "IdSupplier"));
        Assert.Equal(new[] { key }, Column(links.SelectBySupplier("S" + key), "IdUser"));
        Assert.Contains(key, Column(links.SelectAll(), "IdUser"));

        // A second insert of the pair returns null, and Result holds the class's full name and the
        // server's duplicate-entry error.
        Assert.Null(links.InsertOne(link));
        Assert.Equal("MIROLIX.SGR.DataAccess.UserSupplier", links.Result.ClassName);
        Assert.Contains("Duplicate entry", links.Result.Exception.Message);

        Assert.True(links.DeleteOne(key, "S" + key));
        Assert.Empty(links.SelectOne(key, "S" + key).Rows);
    }
}

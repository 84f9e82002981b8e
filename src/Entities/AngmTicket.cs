/*
 * Holds one ticket's fields for Ticket's insert and update; UpdatedAt is nullable, so a new ticket
 * can leave it unset.
 */
using System;

namespace MIROLIX.SGR.Entities
{
    public class AngmTicket
    {
        public long IdTicket { get; set; }
        public string IdSupplier { get; set; }
        public int IdStatus { get; set; }
        public string IdUser { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public int IdPriority { get; set; }
        public string Description { get; set; }
        public string IdCompany { get; set; }
    }
}

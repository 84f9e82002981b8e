/*
 * A ticket's tracking entry, linked by IdTicket; the tests leave CreatedAt unset on insert and set
 * it on update.
 */
using System;

namespace MIROLIX.SGR.Entities
{
    public class AngmTracking
    {
        public long IdTracking { get; set; }
        public long IdTicket { get; set; }
        public string Message { get; set; }
        public int IdStatus { get; set; }
        public string IdUser { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}

/*
 * A document tied to a ticket by IdTicket. Its amounts are strings that may carry a currency sign
 * and thousands separators, such as "$1,250,000", and the tests read them back as decimals, such
 * as 1250000. Its dates are nullable, and the tests leave most of them unset.
 */
using System;

namespace MIROLIX.SGR.Entities
{
    public class PritadorDocumentTicket
    {
        public long IdDocumentTicket { get; set; }
        public long IdTicket { get; set; }
        public int IdDocumentType { get; set; }
        public int Number { get; set; }
        public string InvoicingType { get; set; }
        public string Description { get; set; }
        public string NDocument { get; set; }
        public DateTime? FechaOC { get; set; }
        public DateTime? FechaEntrega { get; set; }
        public string MontoOC { get; set; }
        public string MontoRecepcionado { get; set; }
        public DateTime? FechaRecepcion { get; set; }
        public DateTime? FechaEmision { get; set; }
        public DateTime? FechaVencimiento { get; set; }
        public string MontoAfecto { get; set; }
        public string MontoExento { get; set; }
        public string IVA { get; set; }
        public string OtrosImpuestos { get; set; }
        public string MontoTotal { get; set; }
    }
}

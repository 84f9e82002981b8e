/*
 * An attachment of a ticket, with the file's bytes in FileContent. InsertOne returns it with
 * IdAttachment set, and FileSize left unset reads back as DBNull.
 */
using System;

namespace MIROLIX.SGR.Entities
{
    public class PritadorAttachment
    {
        public long IdAttachment { get; set; }
        public long IdTicket { get; set; }
        public string ContainerName { get; set; }
        public string FileName { get; set; }
        public byte[] FileContent { get; set; }
        public string URLBlod { get; set; }
        public string ContentType { get; set; }
        public long? FileSize { get; set; }
        public string Description { get; set; }
        public DateTime CreatedAt { get; set; }
        public string UserUpload { get; set; }
    }
}

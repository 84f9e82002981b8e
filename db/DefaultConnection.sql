-- DefaultConnection: tickets, their statuses and priorities, tracking history and documents.
-- Procedure parameters share their names with columns, so columns are always named with their
-- table's alias.

CREATE TABLE IF NOT EXISTS Status (
    IdStatus INT PRIMARY KEY,
    Name VARCHAR(50) NOT NULL
);
INSERT IGNORE INTO Status (IdStatus, Name) VALUES (1, 'Abierto'), (2, 'En revisión'), (3, 'Cerrado');

CREATE TABLE IF NOT EXISTS Priority (
    IdPriority INT PRIMARY KEY,
    Name VARCHAR(50) NOT NULL
);
INSERT IGNORE INTO Priority (IdPriority, Name) VALUES (1, 'Baja'), (2, 'Media'), (3, 'Alta');

CREATE TABLE IF NOT EXISTS Ticket (
    IdTicket BIGINT AUTO_INCREMENT PRIMARY KEY,
    IdSupplier VARCHAR(20),
    IdStatus INT NOT NULL REFERENCES Status (IdStatus),
    IdUser VARCHAR(128),
    CreatedAt DATETIME NOT NULL,
    UpdatedAt DATETIME NULL,
    IdPriority INT NOT NULL REFERENCES Priority (IdPriority),
    Description VARCHAR(4000),
    IdCompany VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS Tracking (
    IdTracking BIGINT AUTO_INCREMENT PRIMARY KEY,
    IdTicket BIGINT NOT NULL,
    Message VARCHAR(4000),
    IdStatus INT,
    IdUser VARCHAR(128),
    CreatedAt DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS DocumentTicket (
    IdDocumentTicket BIGINT AUTO_INCREMENT PRIMARY KEY,
    IdTicket BIGINT NOT NULL,
    IdDocumentType INT,
    Number INT,
    InvoicingType VARCHAR(50),
    Description VARCHAR(4000),
    NDocument VARCHAR(50),
    FechaOC DATETIME,
    FechaEntrega DATETIME,
    MontoOC DECIMAL(18, 2),
    MontoRecepcionado DECIMAL(18, 2),
    FechaRecepcion DATETIME,
    FechaEmision DATETIME,
    FechaVencimiento DATETIME,
    MontoAfecto DECIMAL(18, 2),
    MontoExento DECIMAL(18, 2),
    IVA DECIMAL(18, 2),
    OtrosImpuestos DECIMAL(18, 2),
    MontoTotal DECIMAL(18, 2)
);

DELIMITER //

-- Tickets

CREATE OR REPLACE PROCEDURE spangm_Ticket_SelectAll()
BEGIN
    SELECT t.* FROM Ticket t ORDER BY t.IdTicket;
END//

CREATE OR REPLACE PROCEDURE spangm_Ticket_SelectOne(IN IdTicket BIGINT)
BEGIN
    SELECT t.* FROM Ticket t WHERE t.IdTicket = IdTicket;
END//

-- idTickets: the ids separated by commas, such as '4,7,9'.
CREATE OR REPLACE PROCEDURE spangm_Ticket_SelectSelected(IN idTickets VARCHAR(4000))
BEGIN
    SELECT t.* FROM Ticket t WHERE FIND_IN_SET(t.IdTicket, REPLACE(idTickets, ' ', '')) > 0 ORDER BY t.IdTicket;
END//

CREATE OR REPLACE PROCEDURE spangm_Ticket_InsertOne(
    INOUT IdTicket BIGINT, IN IdSupplier VARCHAR(20), IN IdStatus INT, IN IdUser VARCHAR(128),
    IN CreatedAt DATETIME, IN UpdatedAt DATETIME, IN IdPriority INT, IN Description VARCHAR(4000),
    IN IdCompany VARCHAR(20))
BEGIN
    INSERT INTO Ticket (IdSupplier, IdStatus, IdUser, CreatedAt, UpdatedAt, IdPriority, Description, IdCompany)
    VALUES (IdSupplier, IdStatus, IdUser, COALESCE(CreatedAt, NOW()), UpdatedAt, IdPriority, Description, IdCompany);
    SET IdTicket = LAST_INSERT_ID();
END//

CREATE OR REPLACE PROCEDURE spangm_Ticket_UpdateOne(
    IN IdTicket BIGINT, IN IdSupplier VARCHAR(20), IN IdStatus INT, IN IdUser VARCHAR(128),
    IN IdPriority INT, IN Description VARCHAR(4000), IN IdCompany VARCHAR(20))
BEGIN
    UPDATE Ticket t
    SET t.IdSupplier = IdSupplier, t.IdStatus = IdStatus, t.IdUser = IdUser, t.IdPriority = IdPriority,
        t.Description = Description, t.IdCompany = IdCompany, t.UpdatedAt = NOW()
    WHERE t.IdTicket = IdTicket;
END//

CREATE OR REPLACE PROCEDURE spangm_Ticket_DeleteOne(IN IdTicket BIGINT)
BEGIN
    DELETE t FROM Ticket t WHERE t.IdTicket = IdTicket;
END//

CREATE OR REPLACE PROCEDURE spangm_Ticket_ChangeStatus(IN IdTicket BIGINT, IN IdStatus INT)
BEGIN
    UPDATE Ticket t SET t.IdStatus = IdStatus, t.UpdatedAt = NOW() WHERE t.IdTicket = IdTicket;
END//

-- One page of the tickets that match every filter given (null or '' applies none). Start is a row
-- offset. FechaDesde and FechaHasta come as MM/dd/yyyy HH:mm:ss text and bound CreatedAt.
-- RecordsFiltered counts all the matching rows, for the pager.
CREATE OR REPLACE PROCEDURE spangm_Ticket_Select_Paginated(
    IN draw INT, IN Start INT, IN length INT, IN orderdir VARCHAR(4), IN orderColumn VARCHAR(50),
    IN search VARCHAR(200), IN IdTicket VARCHAR(20), IN IdUser VARCHAR(128), IN IdStatus VARCHAR(20),
    IN IdDocumentType VARCHAR(20), IN SupplierRut VARCHAR(20), IN Contain VARCHAR(50),
    IN IdPriority VARCHAR(20), IN FechaDesde VARCHAR(30), IN FechaHasta VARCHAR(30),
    IN idCompany VARCHAR(20), IN Reserved VARCHAR(50))
BEGIN
    SELECT t.*, COUNT(*) OVER () AS RecordsFiltered
    FROM Ticket t
    WHERE (NULLIF(search, '') IS NULL OR t.Description LIKE CONCAT('%', search, '%'))
      AND (NULLIF(IdTicket, '') IS NULL OR t.IdTicket = IdTicket)
      AND (NULLIF(IdUser, '') IS NULL OR t.IdUser = IdUser)
      AND (NULLIF(IdStatus, '') IS NULL OR t.IdStatus = IdStatus)
      AND (NULLIF(IdPriority, '') IS NULL OR t.IdPriority = IdPriority)
      AND (NULLIF(SupplierRut, '') IS NULL OR t.IdSupplier = SupplierRut)
      AND (NULLIF(idCompany, '') IS NULL OR t.IdCompany = idCompany)
      AND (NULLIF(FechaDesde, '') IS NULL OR t.CreatedAt >= STR_TO_DATE(FechaDesde, '%m/%d/%Y %H:%i:%s'))
      AND (NULLIF(FechaHasta, '') IS NULL OR t.CreatedAt <= STR_TO_DATE(FechaHasta, '%m/%d/%Y %H:%i:%s'))
      AND ((NULLIF(IdDocumentType, '') IS NULL AND NULLIF(Contain, '') IS NULL) OR EXISTS (
          SELECT 1 FROM DocumentTicket d
          WHERE d.IdTicket = t.IdTicket
            AND (NULLIF(IdDocumentType, '') IS NULL OR d.IdDocumentType = IdDocumentType)
            AND (NULLIF(Contain, '') IS NULL OR d.NDocument LIKE CONCAT('%', Contain, '%'))))
    ORDER BY
        CASE WHEN orderdir = 'desc' THEN NULL WHEN orderColumn IN ('IdTicket', 'IdStatus', 'IdPriority')
            THEN CASE orderColumn WHEN 'IdTicket' THEN t.IdTicket WHEN 'IdStatus' THEN t.IdStatus ELSE t.IdPriority END END ASC,
        CASE WHEN orderdir = 'desc' AND orderColumn IN ('IdTicket', 'IdStatus', 'IdPriority')
            THEN CASE orderColumn WHEN 'IdTicket' THEN t.IdTicket WHEN 'IdStatus' THEN t.IdStatus ELSE t.IdPriority END END DESC,
        CASE WHEN orderdir = 'desc' THEN NULL
            ELSE CASE orderColumn WHEN 'IdSupplier' THEN t.IdSupplier WHEN 'IdUser' THEN t.IdUser WHEN 'Description' THEN t.Description
            WHEN 'IdCompany' THEN t.IdCompany WHEN 'CreatedAt' THEN DATE_FORMAT(t.CreatedAt, '%Y%m%d%H%i%s') END END ASC,
        CASE WHEN orderdir = 'desc'
            THEN CASE orderColumn WHEN 'IdSupplier' THEN t.IdSupplier WHEN 'IdUser' THEN t.IdUser WHEN 'Description' THEN t.Description
            WHEN 'IdCompany' THEN t.IdCompany WHEN 'CreatedAt' THEN DATE_FORMAT(t.CreatedAt, '%Y%m%d%H%i%s') END END DESC,
        t.IdTicket
    LIMIT Start, length;
END//

CREATE OR REPLACE PROCEDURE spangm_Status_SelectAll()
BEGIN
    SELECT s.* FROM Status s ORDER BY s.IdStatus;
END//

CREATE OR REPLACE PROCEDURE spangm_Priority_SelectAll()
BEGIN
    SELECT p.* FROM Priority p ORDER BY p.IdPriority;
END//

-- Tracking

CREATE OR REPLACE PROCEDURE spangm_Tracking_SelectAll()
BEGIN
    SELECT k.* FROM Tracking k ORDER BY k.IdTracking;
END//

CREATE OR REPLACE PROCEDURE spangm_Tracking_SelectOne(IN IdTracking BIGINT)
BEGIN
    SELECT k.* FROM Tracking k WHERE k.IdTracking = IdTracking;
END//

CREATE OR REPLACE PROCEDURE spangm_Tracking_SelectByTicket(IN IdTicket BIGINT)
BEGIN
    SELECT k.* FROM Tracking k WHERE k.IdTicket = IdTicket ORDER BY k.CreatedAt, k.IdTracking;
END//

-- IdTracking is given by the table; a null CreatedAt is now.
CREATE OR REPLACE PROCEDURE spangm_Tracking_InsertOne(
    IN IdTracking BIGINT, IN IdTicket BIGINT, IN Message VARCHAR(4000), IN IdStatus INT,
    IN IdUser VARCHAR(128), IN CreatedAt DATETIME)
BEGIN
    INSERT INTO Tracking (IdTicket, Message, IdStatus, IdUser, CreatedAt)
    VALUES (IdTicket, Message, IdStatus, IdUser, COALESCE(CreatedAt, NOW()));
END//

CREATE OR REPLACE PROCEDURE spangm_Tracking_UpdateOne(
    IN IdTracking BIGINT, IN IdTicket BIGINT, IN Message VARCHAR(4000), IN IdStatus INT,
    IN IdUser VARCHAR(128), IN CreatedAt DATETIME)
BEGIN
    UPDATE Tracking k
    SET k.IdTicket = IdTicket, k.Message = Message, k.IdStatus = IdStatus, k.IdUser = IdUser, k.CreatedAt = CreatedAt
    WHERE k.IdTracking = IdTracking;
END//

CREATE OR REPLACE PROCEDURE spangm_Tracking_DeleteOne(IN IdTracking BIGINT)
BEGIN
    DELETE k FROM Tracking k WHERE k.IdTracking = IdTracking;
END//

-- Ticket documents

CREATE OR REPLACE PROCEDURE spangm_DocumentTicket_SelectAll()
BEGIN
    SELECT d.* FROM DocumentTicket d ORDER BY d.IdDocumentTicket;
END//

CREATE OR REPLACE PROCEDURE spangm_DocumentTicket_SelectOne(IN IdDocumentTicket BIGINT)
BEGIN
    SELECT d.* FROM DocumentTicket d WHERE d.IdDocumentTicket = IdDocumentTicket;
END//

CREATE OR REPLACE PROCEDURE spangm_DocumentTicket_SelectByTicket(IN IdTicket BIGINT)
BEGIN
    SELECT d.* FROM DocumentTicket d WHERE d.IdTicket = IdTicket ORDER BY d.IdDocumentTicket;
END//

-- IdDocumentTicket is given by the table.
CREATE OR REPLACE PROCEDURE spangm_DocumentTicket_InsertOne(
    IN IdDocumentTicket BIGINT, IN IdTicket BIGINT, IN IdDocumentType INT, IN Number INT,
    IN InvoicingType VARCHAR(50), IN Description VARCHAR(4000), IN NDocument VARCHAR(50),
    IN FechaOC DATETIME, IN FechaEntrega DATETIME, IN MontoOC DECIMAL(18, 2), IN MontoRecepcionado DECIMAL(18, 2),
    IN FechaRecepcion DATETIME, IN FechaEmision DATETIME, IN FechaVencimiento DATETIME,
    IN MontoAfecto DECIMAL(18, 2), IN MontoExento DECIMAL(18, 2), IN IVA DECIMAL(18, 2),
    IN OtrosImpuestos DECIMAL(18, 2), IN MontoTotal DECIMAL(18, 2))
BEGIN
    INSERT INTO DocumentTicket (IdTicket, IdDocumentType, Number, InvoicingType, Description, NDocument,
        FechaOC, FechaEntrega, MontoOC, MontoRecepcionado, FechaRecepcion, FechaEmision, FechaVencimiento,
        MontoAfecto, MontoExento, IVA, OtrosImpuestos, MontoTotal)
    VALUES (IdTicket, IdDocumentType, Number, InvoicingType, Description, NDocument,
        FechaOC, FechaEntrega, MontoOC, MontoRecepcionado, FechaRecepcion, FechaEmision, FechaVencimiento,
        MontoAfecto, MontoExento, IVA, OtrosImpuestos, MontoTotal);
END//

CREATE OR REPLACE PROCEDURE spangm_DocumentTicket_UpdateOne(
    IN IdDocumentTicket BIGINT, IN IdTicket BIGINT, IN IdDocumentType INT, IN Number INT,
    IN InvoicingType VARCHAR(50), IN Description VARCHAR(4000), IN NDocument VARCHAR(50),
    IN FechaOC DATETIME, IN FechaEntrega DATETIME, IN MontoOC DECIMAL(18, 2), IN MontoRecepcionado DECIMAL(18, 2),
    IN FechaRecepcion DATETIME, IN FechaEmision DATETIME, IN FechaVencimiento DATETIME,
    IN MontoAfecto DECIMAL(18, 2), IN MontoExento DECIMAL(18, 2), IN IVA DECIMAL(18, 2),
    IN OtrosImpuestos DECIMAL(18, 2), IN MontoTotal DECIMAL(18, 2))
BEGIN
    UPDATE DocumentTicket d
    SET d.IdTicket = IdTicket, d.IdDocumentType = IdDocumentType, d.Number = Number,
        d.InvoicingType = InvoicingType, d.Description = Description, d.NDocument = NDocument,
        d.FechaOC = FechaOC, d.FechaEntrega = FechaEntrega, d.MontoOC = MontoOC,
        d.MontoRecepcionado = MontoRecepcionado, d.FechaRecepcion = FechaRecepcion,
        d.FechaEmision = FechaEmision, d.FechaVencimiento = FechaVencimiento, d.MontoAfecto = MontoAfecto,
        d.MontoExento = MontoExento, d.IVA = IVA, d.OtrosImpuestos = OtrosImpuestos, d.MontoTotal = MontoTotal
    WHERE d.IdDocumentTicket = IdDocumentTicket;
END//

CREATE OR REPLACE PROCEDURE spangm_DocumentTicket_DeleteOne(IN IdDocumentTicket BIGINT)
BEGIN
    DELETE d FROM DocumentTicket d WHERE d.IdDocumentTicket = IdDocumentTicket;
END//

CREATE OR REPLACE PROCEDURE spangm_DocumentTicket_DeleteByTicketId(IN IdTicket BIGINT)
BEGIN
    DELETE d FROM DocumentTicket d WHERE d.IdTicket = IdTicket;
END//

DELIMITER ;

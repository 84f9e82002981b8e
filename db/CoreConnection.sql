-- CoreConnection: ticket attachments, suppliers and the links between users and suppliers.
-- Suppliers come from outside this library: no procedure here writes them.
-- Procedure parameters share their names with columns, so columns are always named with their
-- table's alias.

CREATE TABLE IF NOT EXISTS Attachment (
    IdAttachment BIGINT AUTO_INCREMENT PRIMARY KEY,
    IdTicket BIGINT NOT NULL,
    ContainerName VARCHAR(100),
    FileName VARCHAR(255),
    FileContent LONGBLOB,
    URLBlod VARCHAR(1000),
    ContentType VARCHAR(100),
    FileSize BIGINT NULL,
    Description VARCHAR(1000),
    CreatedAt DATETIME,
    UserUpload VARCHAR(128)
);

CREATE TABLE IF NOT EXISTS Supplier (
    IdSupplier VARCHAR(20) PRIMARY KEY,
    Name VARCHAR(200) NOT NULL,
    IdCompanySize INT,
    IdNacionality INT,
    IdPersonality INT,
    IdCompany VARCHAR(20),
    IdStatus INT
);

CREATE TABLE IF NOT EXISTS UserSupplier (
    IdUser VARCHAR(128) NOT NULL,
    IdSupplier VARCHAR(20) NOT NULL,
    PRIMARY KEY (IdUser, IdSupplier)
);

DELIMITER //

-- Attachments

CREATE OR REPLACE PROCEDURE spsgr_Attachment_SelectAll()
BEGIN
    SELECT a.* FROM Attachment a ORDER BY a.IdAttachment;
END//

CREATE OR REPLACE PROCEDURE spsgr_Attachment_SelectOne(IN IdAttachment BIGINT)
BEGIN
    SELECT a.* FROM Attachment a WHERE a.IdAttachment = IdAttachment;
END//

CREATE OR REPLACE PROCEDURE spsgr_Attachment_SelectByTicket(IN IdTicket BIGINT)
BEGIN
    SELECT a.* FROM Attachment a WHERE a.IdTicket = IdTicket ORDER BY a.IdAttachment;
END//

CREATE OR REPLACE PROCEDURE spsgr_Attachment_InsertOne(
    INOUT IdAttachment BIGINT, IN IdTicket BIGINT, IN ContainerName VARCHAR(100), IN FileName VARCHAR(255),
    IN FileContent LONGBLOB, IN URLBlod VARCHAR(1000), IN ContentType VARCHAR(100), IN FileSize BIGINT,
    IN Description VARCHAR(1000), IN CreatedAt DATETIME, IN UserUpload VARCHAR(128))
BEGIN
    INSERT INTO Attachment (IdTicket, ContainerName, FileName, FileContent, URLBlod, ContentType, FileSize,
        Description, CreatedAt, UserUpload)
    VALUES (IdTicket, ContainerName, FileName, FileContent, URLBlod, ContentType, FileSize,
        Description, CreatedAt, UserUpload);
    SET IdAttachment = LAST_INSERT_ID();
END//

CREATE OR REPLACE PROCEDURE spsgr_Attachment_DeleteOne(IN IdAttachment BIGINT)
BEGIN
    DELETE a FROM Attachment a WHERE a.IdAttachment = IdAttachment;
END//

CREATE OR REPLACE PROCEDURE spsgr_Attachment_DeleteByTicket(IN IdTicket BIGINT)
BEGIN
    DELETE a FROM Attachment a WHERE a.IdTicket = IdTicket;
END//

-- Suppliers

CREATE OR REPLACE PROCEDURE spangm_ccSupplier_Find_ByUser(IN idUser VARCHAR(128))
BEGIN
    SELECT s.* FROM Supplier s JOIN UserSupplier us ON us.IdSupplier = s.IdSupplier
    WHERE us.IdUser = idUser ORDER BY s.Name;
END//

CREATE OR REPLACE PROCEDURE spangm_ccSupplier_SelectByIdUser(IN idUser VARCHAR(128))
BEGIN
    CALL spangm_ccSupplier_Find_ByUser(idUser);
END//

-- id and text of the suppliers whose id or name holds the term, for a selection list.
CREATE OR REPLACE PROCEDURE spangm_ccSupplier_Find_Select2(IN term VARCHAR(200))
BEGIN
    SELECT s.IdSupplier AS id, CONCAT(s.IdSupplier, ' - ', s.Name) AS text FROM Supplier s
    WHERE s.IdSupplier LIKE CONCAT('%', COALESCE(term, ''), '%') OR s.Name LIKE CONCAT('%', COALESCE(term, ''), '%')
    ORDER BY s.Name;
END//

CREATE OR REPLACE PROCEDURE spangm_ccSupplier_Find_Select2_ByUser(IN term VARCHAR(200), IN idUser VARCHAR(128))
BEGIN
    SELECT s.IdSupplier AS id, CONCAT(s.IdSupplier, ' - ', s.Name) AS text
    FROM Supplier s JOIN UserSupplier us ON us.IdSupplier = s.IdSupplier AND us.IdUser = idUser
    WHERE s.IdSupplier LIKE CONCAT('%', COALESCE(term, ''), '%') OR s.Name LIKE CONCAT('%', COALESCE(term, ''), '%')
    ORDER BY s.Name;
END//

CREATE OR REPLACE PROCEDURE spsgr_Supplier_SelectOne(IN id VARCHAR(20))
BEGIN
    SELECT s.* FROM Supplier s WHERE s.IdSupplier = id;
END//

-- The suppliers that match every filter given (null or '' applies none; idStatus 0 applies none).
CREATE OR REPLACE FUNCTION fnsgr_Supplier_Matches(
    IdSupplier VARCHAR(20), IdCompanySize INT, IdNacionality INT, IdPersonality INT, IdCompany VARCHAR(20),
    IdStatus INT, idSupplierFilter VARCHAR(20), idCompanySizeFilter VARCHAR(20), idNacionalityFilter VARCHAR(20),
    idPersonalityFilter VARCHAR(20), idCompanyFilter VARCHAR(20), idStatusFilter INT) RETURNS BOOLEAN DETERMINISTIC
RETURN (NULLIF(idSupplierFilter, '') IS NULL OR IdSupplier = idSupplierFilter)
    AND (NULLIF(idCompanySizeFilter, '') IS NULL OR IdCompanySize = idCompanySizeFilter)
    AND (NULLIF(idNacionalityFilter, '') IS NULL OR IdNacionality = idNacionalityFilter)
    AND (NULLIF(idPersonalityFilter, '') IS NULL OR IdPersonality = idPersonalityFilter)
    AND (NULLIF(idCompanyFilter, '') IS NULL OR IdCompany = idCompanyFilter)
    AND (COALESCE(idStatusFilter, 0) = 0 OR IdStatus = idStatusFilter)//

-- One page of the matching suppliers whose id or name holds search; Start is a row offset.
-- RecordsFiltered counts all the matching rows, for the pager.
CREATE OR REPLACE PROCEDURE spsgr_Supplier_Find_Paginated(
    IN draw INT, IN Start INT, IN length INT, IN orderdir VARCHAR(4), IN orderColumn VARCHAR(50),
    IN search VARCHAR(200), IN idSupplier VARCHAR(20), IN idCompanySize VARCHAR(20), IN idNacionality VARCHAR(20),
    IN idPersonality VARCHAR(20), IN idCompany VARCHAR(20), IN idStatus INT, IN Reserved VARCHAR(50))
BEGIN
    SELECT s.*, COUNT(*) OVER () AS RecordsFiltered
    FROM Supplier s
    WHERE fnsgr_Supplier_Matches(s.IdSupplier, s.IdCompanySize, s.IdNacionality, s.IdPersonality, s.IdCompany,
            s.IdStatus, idSupplier, idCompanySize, idNacionality, idPersonality, idCompany, idStatus)
      AND (NULLIF(search, '') IS NULL OR s.IdSupplier LIKE CONCAT('%', search, '%') OR s.Name LIKE CONCAT('%', search, '%'))
    ORDER BY
        CASE WHEN orderdir = 'desc' THEN NULL
            ELSE CASE orderColumn WHEN 'IdSupplier' THEN s.IdSupplier WHEN 'Name' THEN s.Name WHEN 'IdCompany' THEN s.IdCompany END END ASC,
        CASE WHEN orderdir = 'desc'
            THEN CASE orderColumn WHEN 'IdSupplier' THEN s.IdSupplier WHEN 'Name' THEN s.Name WHEN 'IdCompany' THEN s.IdCompany END END DESC,
        CASE WHEN orderdir = 'desc' THEN NULL
            ELSE CASE orderColumn WHEN 'IdCompanySize' THEN s.IdCompanySize WHEN 'IdNacionality' THEN s.IdNacionality
            WHEN 'IdPersonality' THEN s.IdPersonality WHEN 'IdStatus' THEN s.IdStatus END END ASC,
        CASE WHEN orderdir = 'desc'
            THEN CASE orderColumn WHEN 'IdCompanySize' THEN s.IdCompanySize WHEN 'IdNacionality' THEN s.IdNacionality
            WHEN 'IdPersonality' THEN s.IdPersonality WHEN 'IdStatus' THEN s.IdStatus END END DESC,
        s.IdSupplier
    LIMIT Start, length;
END//

-- The ids of all the suppliers the same filters match.
CREATE OR REPLACE PROCEDURE spsgr_Supplier_Find_IdPaginated(
    IN idSupplier VARCHAR(20), IN idCompanySize VARCHAR(20), IN idNacionality VARCHAR(20),
    IN idPersonality VARCHAR(20), IN idCompany VARCHAR(20), IN idStatus INT, IN Reserved VARCHAR(50))
BEGIN
    SELECT s.IdSupplier FROM Supplier s
    WHERE fnsgr_Supplier_Matches(s.IdSupplier, s.IdCompanySize, s.IdNacionality, s.IdPersonality, s.IdCompany,
            s.IdStatus, idSupplier, idCompanySize, idNacionality, idPersonality, idCompany, idStatus)
    ORDER BY s.IdSupplier;
END//

-- User-supplier links; the pair is the key, so linking it twice is refused.

CREATE OR REPLACE PROCEDURE spangm_UserSupplier_InsertOne(IN IdUser VARCHAR(128), IN IdSupplier VARCHAR(20))
BEGIN
    INSERT INTO UserSupplier (IdUser, IdSupplier) VALUES (IdUser, IdSupplier);
END//

CREATE OR REPLACE PROCEDURE spangm_UserSupplier_DeleteOne(IN IdUser VARCHAR(128), IN IdSupplier VARCHAR(20))
BEGIN
    DELETE us FROM UserSupplier us WHERE us.IdUser = IdUser AND us.IdSupplier = IdSupplier;
END//

CREATE OR REPLACE PROCEDURE spangm_UserSupplier_SelectAll()
BEGIN
    SELECT us.* FROM UserSupplier us ORDER BY us.IdUser, us.IdSupplier;
END//

CREATE OR REPLACE PROCEDURE spangm_UserSupplier_SelectOne(IN IdUser VARCHAR(128), IN IdSupplier VARCHAR(20))
BEGIN
    SELECT us.* FROM UserSupplier us WHERE us.IdUser = IdUser AND us.IdSupplier = IdSupplier;
END//

CREATE OR REPLACE PROCEDURE spangm_UserSupplier_SelectByUser(IN IdUser VARCHAR(128))
BEGIN
    SELECT us.* FROM UserSupplier us WHERE us.IdUser = IdUser ORDER BY us.IdSupplier;
END//

CREATE OR REPLACE PROCEDURE spangm_UserSupplier_SelectBySupplier(IN IdSupplier VARCHAR(20))
BEGIN
    SELECT us.* FROM UserSupplier us WHERE us.IdSupplier = IdSupplier ORDER BY us.IdUser;
END//

DELIMITER ;

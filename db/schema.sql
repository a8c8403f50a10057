CREATE DATABASE IF NOT EXISTS PaymentGateway;
CREATE USER IF NOT EXISTS 'pguser'@'localhost' IDENTIFIED BY 'pgpass';
GRANT ALL ON PaymentGateway.* TO 'pguser'@'localhost';
USE PaymentGateway;

-- sRequestQuery: the pipe-separated request; field 14 (from 0) is the client's bank account, field 15 the PayU salt
CREATE TABLE IF NOT EXISTS FundTransferRequest (
    sOrderId VARCHAR(50) PRIMARY KEY,
    sRequestQuery TEXT NOT NULL,
    sPaymentMode VARCHAR(20),
    sStatus VARCHAR(50),
    sResponseQuery TEXT,
    IsResponseProcess BOOLEAN NOT NULL DEFAULT 0
);

DELIMITER //
CREATE OR REPLACE PROCEDURE stp_PGGetFundTransferRequest(IN p_sOrderId VARCHAR(50))
BEGIN
    IF EXISTS (SELECT 1 FROM FundTransferRequest WHERE sOrderId = p_sOrderId) THEN
        SELECT sRequestQuery, IsResponseProcess FROM FundTransferRequest WHERE sOrderId = p_sOrderId;
    ELSE
        SELECT -1 AS Error;
    END IF;
END //

CREATE OR REPLACE PROCEDURE stp_PGUpdateFundTransferResponse(IN p_sOrderId VARCHAR(50), IN p_sPaymentMode VARCHAR(20),
    IN p_sStatus VARCHAR(50), IN p_sResponseQuery TEXT)
BEGIN
    UPDATE FundTransferRequest
    SET sPaymentMode = p_sPaymentMode, sStatus = p_sStatus, sResponseQuery = p_sResponseQuery, IsResponseProcess = 1
    WHERE sOrderId = p_sOrderId;
END //
DELIMITER ;

-- Sample data for the settings' database (wins.xml's DNM): one active STH mapping of company
-- WS to its own database, HOTELDB, on the SQL Server stand-in.
INSERT INTO YYINTM0100 (COMPANY_ID, CM_ID, A_IND, SR_N, DB_N, US_ID, US_PS, INT_HOTEL_ID, WIN_PROP_ID)
VALUES ('WS', 'STH', 1, '127.0.0.1,14330', 'HOTELDB', 'sa', 'staah', 'H100', 'C1');

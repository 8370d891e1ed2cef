-- Sample data for the mapping's database (HOTELDB): the account of location 5001 and the RS
-- fetch URL of the channel manager stand-in. No earlier booking reference, so the first pass
-- sends FetchLastBooking.
INSERT INTO YYINTM0105 (COMPANY_ID, INT_HOTEL_ID, CM_ID, G_USR, G_PWD, A_ID, OFF_STATUS, RES_IND)
VALUES ('C1', 'H100', 'STH', 'hotel5001', 'secret5001', '5001', NULL, 1);
INSERT INTO YYINTM0102 (COMPANY_ID, INT_HOTEL_ID, CM_ID, I_METH, I_URL, A_IND)
VALUES ('C1', 'H100', 'STH', 'RS', 'http://127.0.0.1:18081/', 1);

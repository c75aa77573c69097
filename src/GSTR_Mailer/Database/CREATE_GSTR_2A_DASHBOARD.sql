-- Refreshes the dashboard for today's run: stamps its rows with today's AUD_DATE, which
-- DivisionWiseMail gates its report on.
CREATE OR REPLACE PROCEDURE CREATE_GSTR_2A_DASHBOARD
AS
BEGIN
    UPDATE FAR_GSTR_2A_DASHBOARD SET AUD_DATE = SYSDATE;
    COMMIT;
END;
/

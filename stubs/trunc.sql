-- Stand-in for Oracle's built-in TRUNC(date), which MariaDB lacks: the date at midnight.
CREATE OR REPLACE FUNCTION TRUNC(d DATE) RETURN DATE
AS
BEGIN
    RETURN CAST(d AS DATE);
END;
/

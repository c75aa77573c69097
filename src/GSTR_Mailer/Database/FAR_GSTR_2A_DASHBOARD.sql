-- GSTR-2A reconciliation dashboard that Form1 mails: one row per match remark, SR being its
-- order and group (A, B, C matched; I and J left out of the report), with the count, amount and
-- share of each division: CRPO, SCS, Freight (FRT), Seaways (SEAW), CCS and CON.
CREATE TABLE FAR_GSTR_2A_DASHBOARD
(
    SR            VARCHAR2(2),
    MATCH_REMARKS VARCHAR2(500),
    COUNT_CRPO    NUMBER(10),
    AMOUNT_CRPO   NUMBER(18,2),
    PREC_CRPO     NUMBER(6,2),
    COUNT_SCS     NUMBER(10),
    AMOUNT_SCS    NUMBER(18,2),
    PREC_SCS      NUMBER(6,2),
    COUNT_FRT     NUMBER(10),
    AMOUNT_FRT    NUMBER(18,2),
    PREC_FRT      NUMBER(6,2),
    COUNT_SEAW    NUMBER(10),
    AMOUNT_SEAW   NUMBER(18,2),
    PREC_SEAW     NUMBER(6,2),
    COUNT_CCS     NUMBER(10),
    AMOUNT_CCS    NUMBER(18,2),
    PREC_CCS      NUMBER(6,2),
    COUNT_CON     NUMBER(10),
    AMOUNT_CON    NUMBER(18,2),
    PREC_CON      NUMBER(6,2),
    AUD_DATE      DATE,
    AUD_USER      VARCHAR2(30)
)
/

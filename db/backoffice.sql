-- Back-office schema (MariaDB). It stands in for the SQL Server back office that the service
-- reads through the "Con" connection (served by stubs/SqlServer). Only the tables and columns
-- that the queries in src/ use are here. scripts/db.sh creates the empty `backoffice` database,
-- loads this file, then the sample data (tests/data/backoffice.sql).
--
-- Codes are text; dates are DATE; amounts, units and NAVs are DECIMAL.
-- The SQL Server stand-in matches table names case-insensitively, so the queries' `Purchase`
-- and `purchase` both reach `purchase`.

-- Logins of the back office. A group is every login whose grp_lead or userid equals bid + cid;
-- a login's client id (cid in the transaction tables) is the last 8 characters of its userid.
CREATE TABLE login (
  userid   VARCHAR(20) NOT NULL,
  grp_lead VARCHAR(20) NULL,
  PRIMARY KEY (userid),
  KEY ix_login_grp_lead (grp_lead)
);

-- Scheme master: fund code + scheme code, the scheme's NAV code (exlcode) and its objective,
-- whose text ('Equity:', 'Hybrid:', anything else = debt) classes the scheme.
CREATE TABLE schmst (
  fcode     VARCHAR(10)  NOT NULL,
  scode     VARCHAR(10)  NOT NULL,
  exlcode   VARCHAR(20)  NOT NULL,
  objective VARCHAR(200) NULL,
  PRIMARY KEY (fcode, scode),
  KEY ix_schmst_exlcode (exlcode)
);

-- Purchases. cancelled holds the transaction kind: NOR, SIP, PRP, NEW, RVS, SRV, BON (purchase),
-- SWI, STI, STP (switch in), DRI, DIR (dividend reinvestment).
CREATE TABLE purchase (
  bid       VARCHAR(10)   NOT NULL,
  cid       VARCHAR(20)   NOT NULL,
  fcode     VARCHAR(10)   NOT NULL,
  scode     VARCHAR(10)   NOT NULL,
  foliono   VARCHAR(20)   NOT NULL,
  navdt     DATE          NOT NULL,
  amount    DECIMAL(18,2) NOT NULL DEFAULT 0,
  units     DECIMAL(18,4) NULL,
  cancelled VARCHAR(3)    NOT NULL,
  KEY ix_purchase_bid_cid (bid, cid),
  KEY ix_purchase_folio (bid, fcode, scode, foliono)
);

-- Sells. cancelled: SWO, STO, SWI, STP (switch out), NOR, RVP, SWP (redemption).
CREATE TABLE sell (
  bid       VARCHAR(10)   NOT NULL,
  cid       VARCHAR(20)   NOT NULL,
  fcode     VARCHAR(10)   NOT NULL,
  scode     VARCHAR(10)   NOT NULL,
  foliono   VARCHAR(20)   NOT NULL,
  navdt     DATE          NOT NULL,
  amount    DECIMAL(18,2) NOT NULL DEFAULT 0,
  units     DECIMAL(18,4) NULL,
  cancelled VARCHAR(3)    NOT NULL,
  KEY ix_sell_bid_cid (bid, cid),
  KEY ix_sell_folio (bid, fcode, scode, foliono)
);

-- NAV history per NAV code.
CREATE TABLE navexlc (
  exlcode VARCHAR(20)   NOT NULL,
  navdate DATE          NOT NULL,
  nav     DECIMAL(18,4) NOT NULL,
  PRIMARY KEY (exlcode, navdate)
);

-- Latest NAV per NAV code (what the closing balance uses when valuing as of yesterday). Same
-- shape as the navexlc projection (exlcode, navdate, nav) that replaces it for other dates.
CREATE TABLE navexl (
  exlcode VARCHAR(20)   NOT NULL,
  navdate DATE          NOT NULL,
  nav     DECIMAL(18,4) NOT NULL,
  PRIMARY KEY (exlcode)
);

-- Dividends paid out (AllocationYTD).
CREATE TABLE DivPayOut (
  bid         VARCHAR(10)   NOT NULL,
  cid         VARCHAR(20)   NOT NULL,
  fund_code   VARCHAR(10)   NOT NULL,
  scheme_code VARCHAR(10)   NOT NULL,
  folio_no    VARCHAR(20)   NOT NULL,
  payout_date DATE          NOT NULL,
  div_amount  DECIMAL(18,2) NOT NULL DEFAULT 0,
  KEY ix_divpayout_bid_cid (bid, cid)
);

-- Dividends paid out as the web reports them (AllocationSinceInception's cash flows).
CREATE TABLE WebDivPayOut (
  bid         VARCHAR(10)   NOT NULL,
  cid         VARCHAR(20)   NOT NULL,
  fund_code   VARCHAR(10)   NOT NULL,
  scheme_code VARCHAR(10)   NOT NULL,
  folio_no    VARCHAR(20)   NOT NULL,
  payout_date DATE          NOT NULL,
  div_amount  DECIMAL(18,2) NOT NULL DEFAULT 0,
  KEY ix_webdivpayout_bid_cid (bid, cid)
);

-- Scheme marking for the Green / Yellow / Red slides: schType 'G', 'Y' or 'R'. exlcode holds
-- the scheme id the mint database knows (schemes.schid), numeric text.
CREATE TABLE schMarking (
  exlcode VARCHAR(20) NOT NULL,
  schType CHAR(1)     NOT NULL,
  PRIMARY KEY (exlcode, schType)
);

-- A folio's cost: the net amount invested in it, purchases less sells (redemptions), for one
-- bid / fund / scheme / folio. The closing balance falls back on it where the NAV is 0.
DELIMITER //
CREATE FUNCTION fsfcost(p_bid VARCHAR(10), p_fcode VARCHAR(10), p_scode VARCHAR(10), p_foliono VARCHAR(20))
RETURNS DECIMAL(18,2)
READS SQL DATA
BEGIN
  DECLARE bought DECIMAL(18,2);
  DECLARE sold DECIMAL(18,2);
  SELECT IFNULL(SUM(amount), 0) INTO bought FROM purchase
   WHERE bid = p_bid AND fcode = p_fcode AND scode = p_scode AND foliono = p_foliono;
  SELECT IFNULL(SUM(amount), 0) INTO sold FROM sell
   WHERE bid = p_bid AND fcode = p_fcode AND scode = p_scode AND foliono = p_foliono;
  RETURN bought - sold;
END //
DELIMITER ;

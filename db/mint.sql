-- The `mint` schema (MariaDB), as the slide queries in src/ read it through the "MySql"
-- connection. Only the tables and columns those queries use are here. scripts/db.sh creates the
-- empty database, loads this file, then the sample data (tests/data/mint.sql).
--
-- Ids and codes are INT; dates are DATE; units, NAVs, amounts and percentages are DECIMAL, so
-- sums such as the allocation slide's puchasecost / marketvalue come back as decimal.
-- Many queries name columns without a table prefix over joins of several of these tables, so
-- some columns may live in one table only: navDate, nav, units, amount, txnType, adjNav and
-- adjustAmount (transactions and NAV tables only), schid (folios, not the transaction tables),
-- balanceUnits and appname (folios), accountNo, ifsc and nom1Name (folioDetails), AUMObjective
-- (objectives), the percent and cap columns (schemeDetails, factSheets).

-- Clients. A group is every client whose uid is the level100 of a reportingHierarchies row
-- under the group head's uid (level98). appid is used as a truth value in the joins
-- (`AND fh.appid`), so it must be a non-zero number.
CREATE TABLE clients (
  uid   INT          NOT NULL,
  appid INT          NOT NULL,
  bid   INT          NOT NULL,
  name  VARCHAR(100) NOT NULL,
  PRIMARY KEY (uid),
  UNIQUE KEY ux_clients_appid (appid)
);

CREATE TABLE clientDetails (
  appid INT  NOT NULL,
  dob   DATE NULL,
  PRIMARY KEY (appid)
);

CREATE TABLE reportingHierarchies (
  level98  INT NOT NULL,
  level100 INT NOT NULL,
  PRIMARY KEY (level98, level100),
  KEY ix_rh_level100 (level100)
);

-- Scheme masters.
CREATE TABLE objectives (
  objectiveid  INT         NOT NULL,
  AUMObjective VARCHAR(20) NOT NULL,
  PRIMARY KEY (objectiveid)
);

CREATE TABLE funds (
  fundid INT          NOT NULL,
  name   VARCHAR(100) NOT NULL,
  PRIMARY KEY (fundid)
);

CREATE TABLE factSheets (
  fsid     INT          NOT NULL,
  largeCap DECIMAL(5,2) NOT NULL DEFAULT 0,
  midCap   DECIMAL(5,2) NOT NULL DEFAULT 0,
  smallCap DECIMAL(5,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (fsid)
);

CREATE TABLE schemes (
  schid       INT          NOT NULL,
  name        VARCHAR(150) NOT NULL,
  fundid      INT          NOT NULL,
  objectiveid INT          NOT NULL,
  fsid        INT          NOT NULL,
  PRIMARY KEY (schid)
);

CREATE TABLE schemeDetails (
  schid         INT          NOT NULL,
  equityPercent DECIMAL(5,2) NOT NULL DEFAULT 0,
  debtPercent   DECIMAL(5,2) NOT NULL DEFAULT 0,
  goldPercent   DECIMAL(5,2) NOT NULL DEFAULT 0,
  otherPercent  DECIMAL(5,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (schid)
);

CREATE TABLE schemeHolding (
  fsid     INT          NOT NULL,
  holdings VARCHAR(150) NOT NULL,
  netAsset DECIMAL(5,2) NOT NULL,
  KEY ix_schemeHolding_fsid (fsid)
);

CREATE TABLE schemeSectorRating (
  fsid         INT          NOT NULL,
  sectorRating VARCHAR(100) NOT NULL,
  netAsset     DECIMAL(5,2) NOT NULL,
  KEY ix_schemeSectorRating_fsid (fsid)
);

-- NAVs: one per scheme and day, and the latest one per scheme.
CREATE TABLE navHistory (
  schid   INT           NOT NULL,
  navDate DATE          NOT NULL,
  nav     DECIMAL(12,4) NOT NULL,
  PRIMARY KEY (schid, navDate)
);

CREATE TABLE navLast (
  schid   INT           NOT NULL,
  navDate DATE          NOT NULL,
  nav     DECIMAL(12,4) NOT NULL,
  PRIMARY KEY (schid)
);

-- Folios: one client's holding in one scheme under one bid. balanceUnits is the current unit
-- balance; appname is the applicant name printed on the folio.
CREATE TABLE folios (
  folioid      INT           NOT NULL,
  bid          INT           NOT NULL,
  appid        INT           NOT NULL,
  schid        INT           NOT NULL,
  folioNo      VARCHAR(30)   NOT NULL,
  appname      VARCHAR(100)  NOT NULL,
  balanceUnits DECIMAL(14,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (folioid),
  KEY ix_folios_appid (appid)
);

CREATE TABLE folioDetails (
  folioid   INT          NOT NULL,
  bankName  VARCHAR(100) NULL,
  accountNo VARCHAR(30)  NULL,
  ifsc      VARCHAR(11)  NULL,
  nom1Name  VARCHAR(100) NULL,
  PRIMARY KEY (folioid)
);

-- Transactions. txnType: purchases NRP, DIR, SIP, BON (purchase) or SWI, STI (switch in); sells
-- NRS, SWP (redemption) or SWO, STO (switch out). adjustAmount = 1 values a purchase lot by its
-- units left after FIFO strikes (and adds 0.005 % in the cash-flow purchase figure).
CREATE TABLE purchaseTxns (
  purchaseid   INT           NOT NULL,
  folioid      INT           NOT NULL,
  txnType      VARCHAR(3)    NOT NULL,
  navDate      DATE          NOT NULL,
  units        DECIMAL(14,4) NOT NULL,
  nav          DECIMAL(12,4) NOT NULL,
  adjNav       DECIMAL(12,4) NULL,
  amount       DECIMAL(14,2) NOT NULL,
  adjustAmount TINYINT       NOT NULL DEFAULT 0,
  PRIMARY KEY (purchaseid),
  KEY ix_purchaseTxns_folioid (folioid)
);

CREATE TABLE sellTxns (
  sellid  INT           NOT NULL,
  folioid INT           NOT NULL,
  txnType VARCHAR(3)    NOT NULL,
  navDate DATE          NOT NULL,
  units   DECIMAL(14,4) NOT NULL,
  nav     DECIMAL(12,4) NOT NULL,
  amount  DECIMAL(14,2) NOT NULL,
  PRIMARY KEY (sellid),
  KEY ix_sellTxns_folioid (folioid)
);

-- Which purchase lots a sell struck, and how many units of each.
CREATE TABLE fifo (
  sellid       INT           NOT NULL,
  purchaseid   INT           NOT NULL,
  strikedUnits DECIMAL(14,4) NOT NULL,
  PRIMARY KEY (sellid, purchaseid)
);

CREATE TABLE divPayout (
  folioid INT           NOT NULL,
  navDate DATE          NOT NULL,
  amount  DECIMAL(14,2) NOT NULL,
  KEY ix_divPayout_folioid (folioid)
);

-- SIP registrations (the goal slide's monthly SIP amount).
CREATE TABLE sipTxns (
  folioid   INT           NOT NULL,
  txnType   VARCHAR(3)    NOT NULL,
  amount    DECIMAL(14,2) NOT NULL,
  regDate   DATE          NULL,
  startDate DATE          NOT NULL,
  endDate   DATE          NOT NULL,
  ceaseDate DATE          NULL,
  cancelled TINYINT       NULL,
  KEY ix_sipTxns_folioid (folioid)
);

-- Goals.
CREATE TABLE goalCategories (
  categoryid INT          NOT NULL,
  name       VARCHAR(100) NOT NULL,
  imagePath  VARCHAR(200) NOT NULL,
  PRIMARY KEY (categoryid)
);

CREATE TABLE investmentGoals (
  goalid                INT           NOT NULL,
  appid                 INT           NOT NULL,
  categoryid            INT           NOT NULL,
  name                  VARCHAR(100)  NOT NULL,
  annualExpense         DECIMAL(14,2) NULL,
  amountReqTodayVal     DECIMAL(14,2) NULL,
  amountReqFutureVal    DECIMAL(14,2) NOT NULL,
  startDate             DATE          NOT NULL,
  requirementDate       DATE          NOT NULL,
  expectedReturn        DECIMAL(5,2)  NOT NULL,
  inflationRate         DECIMAL(5,2)  NOT NULL,
  lifeExpectancy        INT           NULL,
  startAge              INT           NULL,
  retirementAge         INT           NULL,
  monthlyExpenses       DECIMAL(14,2) NULL,
  monthlyExpensesFuture DECIMAL(14,2) NULL,
  currentSavings        DECIMAL(14,2) NULL,
  savingsPerMonth       DECIMAL(14,2) NULL,
  preRetirementReturn   DECIMAL(5,2)  NULL,
  postRetirementReturn  DECIMAL(5,2)  NULL,
  PRIMARY KEY (goalid),
  KEY ix_investmentGoals_appid (appid)
);

-- What funds a goal: id is a folioid (assetType 'M'), shareAndBondTxns.snbid ('S'),
-- assetHead.assetid ('A'), insurance.id ('I') or fixedAssetTxns.fixedAssetTxnid ('F');
-- folioAllocation is the percentage of it given to the goal.
CREATE TABLE goalsFolios (
  goalid          INT          NOT NULL,
  assetType       CHAR(1)      NOT NULL,
  id              INT          NOT NULL,
  folioAllocation DECIMAL(5,2) NOT NULL,
  PRIMARY KEY (goalid, assetType, id)
);

CREATE TABLE shareAndBondTxns (
  snbid INT           NOT NULL,
  schid INT           NOT NULL,
  units DECIMAL(14,4) NOT NULL,
  PRIMARY KEY (snbid)
);

CREATE TABLE assetHead (
  assetid INT NOT NULL,
  PRIMARY KEY (assetid)
);

CREATE TABLE assetPrice (
  assetid   INT           NOT NULL,
  priceDate DATE          NOT NULL,
  price     DECIMAL(14,2) NOT NULL,
  PRIMARY KEY (assetid, priceDate)
);

CREATE TABLE insurance (
  id           INT           NOT NULL,
  currentValue DECIMAL(14,2) NOT NULL,
  PRIMARY KEY (id)
);

CREATE TABLE fixedAssetTxns (
  fixedAssetTxnid   INT           NOT NULL,
  amount            DECIMAL(14,2) NOT NULL,
  rateOfInterest    DECIMAL(5,2)  NULL,
  compoundingPeriod INT           NULL,
  startDate         DATE          NOT NULL,
  endDate           DATE          NOT NULL,
  PRIMARY KEY (fixedAssetTxnid)
);

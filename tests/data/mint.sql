-- Sample data for the `mint` database: one family group under bid 103139, valued as of
-- yesterday. Every date is relative to CURDATE(), so the deck is full whatever day it runs.
-- Day numbers: day d is CURDATE() - INTERVAL (1001 - d) DAY, so day 0 is the first purchase and
-- day 1000 is yesterday (the date the deck values everything at).
--
-- Requests: Bid 103139; appid 5001 (the group head) for the group deck; appid 5002 with
-- appCategory "A" for one applicant's own deck.

-- Clients (every slide): head Alex Morgan (uid 1, appid 5001) with applicants Jamie (5002),
-- Riley (5003) and Casey (5004, no holdings) reporting to him. Group slides filter on the head's
-- appid (fh.appid), category "A" on the applicant's own (c.appid).
INSERT INTO clients (uid, appid, bid, name) VALUES
  (1, 5001, 103139, 'Alex Morgan'),
  (2, 5002, 103139, 'Jamie Morgan'),
  (3, 5003, 103139, 'Riley Morgan'),
  (4, 5004, 103139, 'Casey Morgan');
INSERT INTO reportingHierarchies (level98, level100) VALUES (1, 2), (1, 3), (1, 4);

-- Value pyramid: 60th birthdays 120 (5001), 180 (5002) and 240 (5003) months away.
INSERT INTO clientDetails (appid, dob) VALUES
  (5001, CURDATE() - INTERVAL 50 YEAR),
  (5002, CURDATE() - INTERVAL 45 YEAR),
  (5003, CURDATE() - INTERVAL 40 YEAR);

-- Scheme masters. Objectives class the cash-flow slides (Equity / Hybrid / other = debt);
-- funds feed the AMC slide; factSheets the cap split; schemeDetails the asset pie;
-- schemeHolding the top stocks; schemeSectorRating the top sectors.
INSERT INTO objectives (objectiveid, AUMObjective) VALUES (1, 'Equity'), (2, 'Hybrid'), (3, 'Debt');
INSERT INTO funds (fundid, name) VALUES
  (1, 'Alpha Mutual Fund'), (2, 'Beta Mutual Fund'), (3, 'Gamma Mutual Fund');
INSERT INTO factSheets (fsid, largeCap, midCap, smallCap) VALUES
  (1, 80, 15, 5), (2, 20, 60, 20), (3, 50, 10, 0), (4, 0, 0, 0);
INSERT INTO schemes (schid, name, fundid, objectiveid, fsid) VALUES
  (101, 'Alpha Bluechip Fund - Growth',          1, 1, 1),
  (102, 'Alpha Midcap Fund - Growth',            1, 1, 2),
  (103, 'Beta Balanced Advantage Fund - Growth', 2, 2, 3),
  (104, 'Gamma Short Term Debt Fund - Growth',   3, 3, 4);
INSERT INTO schemeDetails (schid, equityPercent, debtPercent, goldPercent, otherPercent) VALUES
  (101, 95, 5, 0, 0), (102, 90, 0, 0, 10), (103, 60, 30, 10, 0), (104, 0, 100, 0, 0);
INSERT INTO schemeHolding (fsid, holdings, netAsset) VALUES
  (1, 'Contoso Bank', 10), (1, 'Northwind Energy', 9), (1, 'Fabrikam Technologies', 6),
  (2, 'Fabrikam Technologies', 5), (2, 'Tailspin Motors', 4),
  (3, 'Contoso Bank', 5), (3, 'Litware Pharma', 4);
INSERT INTO schemeSectorRating (fsid, sectorRating, netAsset) VALUES
  (1, 'Financials', 40), (1, 'Energy', 28), (1, 'Information Technology', 25),
  (2, 'Information Technology', 35), (2, 'Automobile', 30), (2, 'Consumer', 25),
  (3, 'Financials', 30), (3, 'Healthcare', 20), (3, 'Sovereign', 30),
  (4, 'Sovereign', 60), (4, 'AAA', 40);

-- NAVs (journey chart, opening/closing balances, every valuation): one a day from day 0 to
-- day 1000. 101: 10 + d/100 (10 -> 20); 102: flat 50; 103: 15 + d/200 (15 -> 20);
-- 104: 100 + d/100 (100 -> 110). navLast is day 1000 (yesterday): 20, 50, 20, 110.
INSERT INTO navHistory (schid, navDate, nav)
SELECT s.schid, CURDATE() - INTERVAL (1001 - q.seq) DAY,
       CASE s.schid WHEN 101 THEN 10 + q.seq * 0.01 WHEN 102 THEN 50
                    WHEN 103 THEN 15 + q.seq * 0.005 ELSE 100 + q.seq * 0.01 END
FROM seq_0_to_1000 q JOIN schemes s;
INSERT INTO navLast (schid, navDate, nav)
SELECT schid, navDate, nav FROM navHistory WHERE navDate = CURDATE() - INTERVAL 1 DAY;

-- Folios (all holdings slides; folio slide with folioDetails). balanceUnits = purchases - sells.
-- Values at yesterday's NAV: 10000, 22000, 12100, 10000 | 10000, 11000 (group 75100).
INSERT INTO folios (folioid, bid, appid, schid, folioNo, appname, balanceUnits) VALUES
  (1, 103139, 5002, 101, 'F1001', 'Jamie Morgan', 500),
  (2, 103139, 5002, 103, 'F1002', 'Jamie Morgan', 1100),
  (3, 103139, 5002, 104, 'F1003', 'Jamie Morgan', 110),
  (4, 103139, 5002, 102, 'F1004', 'Jamie Morgan', 200),
  (5, 103139, 5003, 102, 'F2001', 'Riley Morgan', 200),
  (6, 103139, 5003, 104, 'F2002', 'Riley Morgan', 100);
INSERT INTO folioDetails (folioid, bankName, accountNo, ifsc, nom1Name) VALUES
  (1, 'Contoso Bank', '100200300401', 'CNTB0000101', 'Riley Morgan'),
  (2, 'Contoso Bank', '100200300401', 'CNTB0000101', 'Riley Morgan'),
  (3, 'Contoso Bank', '100200300401', 'CNTB0000101', 'Riley Morgan'),
  (4, 'Contoso Bank', '100200300401', 'CNTB0000101', 'Riley Morgan'),
  (5, 'Woodgrove Bank', '900800700602', 'WDGB0000202', 'Jamie Morgan'),
  (6, 'Woodgrove Bank', '900800700602', 'WDGB0000202', 'Jamie Morgan');

-- Purchases (cash flows, journey, CAGR and scheme slides; SIP slide reads the SIP rows of the
-- previous calendar month: 5000 each for Jamie and Riley). Each nav is that day's NAV and
-- amount = units * nav. Lot 1 is partly redeemed, so it alone has adjustAmount = 1.
-- Day 636 is 365 days ago (last April-March year); day 1000 (yesterday) is in the current one.
INSERT INTO purchaseTxns (purchaseid, folioid, txnType, navDate, units, nav, adjNav, amount, adjustAmount) VALUES
  (1,  1, 'NRP', CURDATE() - INTERVAL 1001 DAY, 1000, 10,    10,    10000, 1),
  (2,  2, 'NRP', CURDATE() - INTERVAL 801 DAY,  1000, 16,    16,    16000, 0),
  (3,  2, 'NRP', CURDATE() - INTERVAL 365 DAY,  100,  18.18, 18.18, 1818,  0),
  (4,  3, 'NRP', CURDATE() - INTERVAL 501 DAY,  100,  105,   105,   10500, 0),
  (5,  3, 'NRP', CURDATE() - INTERVAL 1 DAY,    10,   110,   110,   1100,  0),
  (6,  4, 'SIP', CURDATE() - INTERVAL 101 DAY,  100,  50,    50,    5000,  0),
  (7,  4, 'SIP', DATE_FORMAT(CURDATE() - INTERVAL 1 MONTH, '%Y-%m-01'), 100, 50, 50, 5000, 0),
  (8,  5, 'SIP', CURDATE() - INTERVAL 101 DAY,  100,  50,    50,    5000,  0),
  (9,  5, 'SIP', DATE_FORMAT(CURDATE() - INTERVAL 1 MONTH, '%Y-%m-01'), 100, 50, 50, 5000, 0),
  (10, 6, 'NRP', CURDATE() - INTERVAL 601 DAY,  100,  104,   104,   10400, 0);

-- Redemption (cash flows, journey) and its FIFO strike on lot 1 (CAGR and scheme slides):
-- 500 of lot 1's 1000 units sold on day 600 at 16.
INSERT INTO sellTxns (sellid, folioid, txnType, navDate, units, nav, amount) VALUES
  (1, 1, 'NRS', CURDATE() - INTERVAL 401 DAY, 500, 16, 8000);
INSERT INTO fifo (sellid, purchaseid, strikedUnits) VALUES (1, 1, 500);

-- Dividend payouts (cash flows, journey): Jamie's hybrid folio, 365 days ago and yesterday.
INSERT INTO divPayout (folioid, navDate, amount) VALUES
  (2, CURDATE() - INTERVAL 365 DAY, 500),
  (2, CURDATE() - INTERVAL 1 DAY,   500);

-- SIP registrations (goal slide's monthly SIP): 5000 a month on folios 4 and 5, running; the
-- 2000 one on folio 4 ended last year and must not count.
INSERT INTO sipTxns (folioid, txnType, amount, regDate, startDate, endDate, ceaseDate, cancelled) VALUES
  (4, 'SIP', 5000, CURDATE() - INTERVAL 111 DAY, CURDATE() - INTERVAL 101 DAY, CURDATE() + INTERVAL 5 YEAR, NULL, NULL),
  (5, 'SIP', 5000, CURDATE() - INTERVAL 111 DAY, CURDATE() - INTERVAL 101 DAY, CURDATE() + INTERVAL 5 YEAR, NULL, NULL),
  (4, 'SIP', 2000, CURDATE() - INTERVAL 900 DAY, CURDATE() - INTERVAL 900 DAY, CURDATE() - INTERVAL 400 DAY, NULL, NULL);

-- Goals (goal slide; icons in src/resources/Images/GoalIcon/). requirementDate is 3640 / 5460 /
-- 364 days after yesterday, i.e. exactly 10 / 15 / 1 years of 364 days for the projection.
-- Goal 1 (Jamie): 50 % of folio 1 + folio 4 = 5000 + 10000 = 15000 now, SIP 5000.
-- Goal 2 (Riley): folios 5 and 6 (21000) + insurance 50000 + 50 % of a flat at its latest
-- price 300000 = 221000 now, SIP 5000.
-- Goal 3 (Riley, over-funded, for the card's caps; its category borrows the retirement icon,
-- the only other one in GoalIcon/): 10 % of the flat = 30000 now against a target of 25000,
-- no SIP: completion 120 % and projection 30000 x 1.08 = 32400 (129.6 %) both show as
-- 100.00 %, the shortfall 25000 - 32400 = -7400 as 0.00 %.
-- Header totals with it: current 15000 + 221000 + 30000 = 266000.
INSERT INTO goalCategories (categoryid, name, imagePath) VALUES
  (1, 'Child Education', 'education.png'), (2, 'Retirement', 'retirement.png'),
  (3, 'Home Improvement', 'retirement.png');
INSERT INTO investmentGoals (goalid, appid, categoryid, name, annualExpense, amountReqTodayVal,
  amountReqFutureVal, startDate, requirementDate, expectedReturn, inflationRate, lifeExpectancy,
  startAge, retirementAge, monthlyExpenses, monthlyExpensesFuture, currentSavings,
  savingsPerMonth, preRetirementReturn, postRetirementReturn) VALUES
  (1, 5002, 1, 'College Fund', NULL, 1000000, 2000000, CURDATE() - INTERVAL 1 YEAR,
   CURDATE() + INTERVAL 3639 DAY, 12, 6, NULL, 44, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
  (2, 5003, 2, 'Retire at 55', 600000, 6000000, 10000000, CURDATE() - INTERVAL 1 YEAR,
   CURDATE() + INTERVAL 5459 DAY, 10, 6, 85, 39, 55, 50000, 120000, 200000, 5000, 10, 7),
  (3, 5003, 3, 'Flat Repairs', NULL, 20000, 25000, CURDATE() - INTERVAL 1 YEAR,
   CURDATE() + INTERVAL 363 DAY, 8, 6, NULL, 39, NULL, NULL, NULL, NULL, NULL, NULL, NULL);
INSERT INTO goalsFolios (goalid, assetType, id, folioAllocation) VALUES
  (1, 'M', 1, 50), (1, 'M', 4, 100),
  (2, 'M', 5, 100), (2, 'M', 6, 100), (2, 'I', 1, 100), (2, 'A', 1, 50),
  (3, 'A', 1, 10);
INSERT INTO insurance (id, currentValue) VALUES (1, 50000);
INSERT INTO assetHead (assetid) VALUES (1);
INSERT INTO assetPrice (assetid, priceDate, price) VALUES
  (1, CURDATE() - INTERVAL 400 DAY, 250000), (1, CURDATE() - INTERVAL 30 DAY, 300000);

-- Sample data for the `backoffice` database (the SQL Server stand-in behind "Con"): the same
-- family and transactions as tests/data/mint.sql, in the back office's own codes. Dates are
-- relative to CURDATE(); day d is CURDATE() - INTERVAL (1001 - d) DAY, day 1000 is yesterday.
--
-- AllocationYTD / AllocationSinceInception: xBid '103139', xCid '10005001' (the group lead),
-- so bid + cid = '10313910005001'; xCid '10005002' alone gives Jamie's figures.

-- Logins (every allocation query): userid = bid + cid; the transaction tables carry
-- cid = right(userid, 8). Jamie and Riley belong to Alex's group.
INSERT INTO login (userid, grp_lead) VALUES
  ('10313910005001', '10313910005001'),
  ('10313910005002', '10313910005001'),
  ('10313910005003', '10313910005001');

-- Scheme master (allocation queries): exlcode is the NAV code, the same number as the mint
-- schid; the objective text classes the scheme as Equity / Hybrid / other (debt).
INSERT INTO schmst (fcode, scode, exlcode, objective) VALUES
  ('AL', 'BCG', '101', 'Equity: large-cap companies'),
  ('AL', 'MCG', '102', 'Equity: mid-cap companies'),
  ('BE', 'BAG', '103', 'Hybrid: dynamic asset allocation'),
  ('GA', 'STG', '104', 'Debt: short duration bonds');

-- Green / Yellow / Red slides: exlcode = the mint schid each marks.
INSERT INTO schMarking (exlcode, schType) VALUES ('101', 'G'), ('102', 'G'), ('103', 'Y'), ('104', 'R');

-- NAVs (opening / closing balances): daily from day 0 to yesterday, the same formulas as the
-- mint navHistory (101: 10 + d/100; 102: 50; 103: 15 + d/200; 104: 100 + d/100); navexl holds
-- yesterday's: 20, 50, 20, 110.
INSERT INTO navexlc (exlcode, navdate, nav)
SELECT s.exlcode, CURDATE() - INTERVAL (1001 - q.seq) DAY,
       CASE s.exlcode WHEN '101' THEN 10 + q.seq * 0.01 WHEN '102' THEN 50
                      WHEN '103' THEN 15 + q.seq * 0.005 ELSE 100 + q.seq * 0.01 END
FROM seq_0_to_1000 q JOIN schmst s;
INSERT INTO navexl (exlcode, navdate, nav)
SELECT exlcode, navdate, nav FROM navexlc WHERE navdate = CURDATE() - INTERVAL 1 DAY;

-- Purchases (Purchase row, closing balance, XIRR flows): NOR = lump sum, SIP = instalment.
-- All time: 69818 (equity 30000, hybrid 17818, debt 22000).
INSERT INTO purchase (bid, cid, fcode, scode, foliono, navdt, amount, units, cancelled) VALUES
  ('103139', '10005002', 'AL', 'BCG', 'F1001', CURDATE() - INTERVAL 1001 DAY, 10000, 1000, 'NOR'),
  ('103139', '10005002', 'BE', 'BAG', 'F1002', CURDATE() - INTERVAL 801 DAY,  16000, 1000, 'NOR'),
  ('103139', '10005002', 'BE', 'BAG', 'F1002', CURDATE() - INTERVAL 365 DAY,  1818,  100,  'NOR'),
  ('103139', '10005002', 'GA', 'STG', 'F1003', CURDATE() - INTERVAL 501 DAY,  10500, 100,  'NOR'),
  ('103139', '10005002', 'GA', 'STG', 'F1003', CURDATE() - INTERVAL 1 DAY,    1100,  10,   'NOR'),
  ('103139', '10005002', 'AL', 'MCG', 'F1004', CURDATE() - INTERVAL 101 DAY,  5000,  100,  'SIP'),
  ('103139', '10005002', 'AL', 'MCG', 'F1004', DATE_FORMAT(CURDATE() - INTERVAL 1 MONTH, '%Y-%m-01'), 5000, 100, 'SIP'),
  ('103139', '10005003', 'AL', 'MCG', 'F2001', CURDATE() - INTERVAL 101 DAY,  5000,  100,  'SIP'),
  ('103139', '10005003', 'AL', 'MCG', 'F2001', DATE_FORMAT(CURDATE() - INTERVAL 1 MONTH, '%Y-%m-01'), 5000, 100, 'SIP'),
  ('103139', '10005003', 'GA', 'STG', 'F2002', CURDATE() - INTERVAL 601 DAY,  10400, 100,  'NOR');

-- Redemption (Redemption row, XIRR flows): 500 units of F1001 at 16 on day 600.
INSERT INTO sell (bid, cid, fcode, scode, foliono, navdt, amount, units, cancelled) VALUES
  ('103139', '10005002', 'AL', 'BCG', 'F1001', CURDATE() - INTERVAL 401 DAY, 8000, 500, 'NOR');

-- Dividend payouts: DivPayOut for AllocationYTD, WebDivPayOut for AllocationSinceInception;
-- 500 on F1002 365 days ago and 500 yesterday.
INSERT INTO DivPayOut (bid, cid, fund_code, scheme_code, folio_no, payout_date, div_amount) VALUES
  ('103139', '10005002', 'BE', 'BAG', 'F1002', CURDATE() - INTERVAL 365 DAY, 500),
  ('103139', '10005002', 'BE', 'BAG', 'F1002', CURDATE() - INTERVAL 1 DAY,   500);
INSERT INTO WebDivPayOut (bid, cid, fund_code, scheme_code, folio_no, payout_date, div_amount)
SELECT bid, cid, fund_code, scheme_code, folio_no, payout_date, div_amount FROM DivPayOut;

/*
 * Builds a cash-flow summary for one application id over a date range, draws a disclaimer slide
 * into the shared presentation, and computes the future value of a monthly investment.
 * cashFlowSummary runs seven MySQL queries one after another on the shared connection mintCon. It
 * sorts each result row into an Equity, Hybrid or debt bucket by AUMObjective and adds one
 * labelled row per measure to a string-typed DataTable. It then passes opening balance, in-range
 * transactions and closing balance to Xirr.Algorithms.CalculateXIRR, once for the total and once
 * per bucket, and returns the table sorted by its priority column. slideDisclaimer and
 * HeaderFooterSet1 both write into presentationSet1 at slide index s and share the fields
 * ImageFile, rect and image.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web.Hosting;
using Spire.Presentation;
using Spire.Presentation.Drawing;
using MySql.Data.MySqlClient;


namespace MintES
{
    public partial class MintExternalService : IMintExternalService
    {
        /// <summary>
        /// Appends one slide and fills it with the watermark, heading, page number and three fixed
        /// legal text boxes. The new slide is reached as Slides[s] right after Append, so s must
        /// equal the slide count before the call. With two slides already present, s must be 2; a
        /// larger s makes the indexer throw, and a smaller one decorates an older slide.
        /// </summary>
        public void slideDisclaimer(int s, string asOnDate, string Heading)
        {

            presentationSet1.Slides.Append();
            // Runs right after Append because it indexes Slides[s]. Its watermark shape is
            // appended before the text boxes below, so the boxes are drawn on top of it; moving
            // this call after them would cover the text.
            HeaderFooterSet1(s, Heading);

            // First box, 900 wide and 100 high at x 20, y 150 in slide units. The rectangle gets
            // no fill and no outline, so only its text shows. The three boxes start at y 150, 300
            // and 400, so the second and third are only 100 apart and longer text or a larger font
            // can make them overlap.
            IAutoShape shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 150, 900, 100));
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
            shape.Fill.FillType = FillFormatType.None;
            shape.Line.FillType = FillFormatType.None;
            shape.TextFrame.Text = "Risk factors: Mutual funds, like securities investments, are subject to market and other risks and there can be no assurance that the Schemes' objectives will be achieved. As with any investment in securities, the NAV of Units issued under the Schemes can go up or down depending on the factors and forces affecting capital markets. The NAV of the Schemes' Units may be affected by changes in the general level of interest rates. The past performance of the mutual funds managed by the Sponsors and their affiliates/associates is not necessarily indicative of the future performance of the Schemes. Investors in the Schemes are not being offered a guaranteed or assured rate of return The liquidity of the Scheme's investments may be restricted by trading volumes, settlement periods and transfer procedures. In the event of an inordinately large number of redemption requests or of a restructuring of either of the Scheme's portfolios, the time taken by the Fund for redemption of Units may become significant. Please see 'Risk Factors and Special Considerations' and 'Right to Limit Redemptions' in the Offer Documents. The liquidity & valuation of the Schemes' investments due to its holdings of unlisted securities may be affected if they have to be sold prior to their target da.\u00A0 Consequently, the NAV of the Scheme is linked to the equity performance of such companies and may be more volatile than a more diversified portfolio of equities. Please refer to the Standard Offer Documents of the relevant scheme before investing. ";
            shape.Fill.SolidColor.Color = Color.Black;
            // Font, size and colour are set on TextRange after the text has been assigned, so they
            // apply to the text now in the frame.
            shape.TextFrame.TextRange.LatinFont = new TextFont("Arial");
            // Each of the three boxes repeats the same 12-point black Arial settings, so a style
            // change has to be made in every block.
            shape.TextFrame.TextRange.FontHeight = 12;
            shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
            shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

            // Reuses the local shape variable. The first box is already on the slide, so
            // reassigning the local only changes which shape the following lines style.
            shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 300, 900, 100));
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
            shape.Fill.FillType = FillFormatType.None;
            shape.Line.FillType = FillFormatType.None;
            shape.TextFrame.Text = "This material is for your private information alone. The information herein has been obtained from various sources and there is no guarantee of its accuracy or completeness. The information or any opinion expressed here is not authorized for use as an offer for sale or a solicitation of an offer to buy Units of the Fund. No part of this material may be copied or duplicated in any form by any, means or redistributed. Investments in Mutual Funds inherently involve risks. Please seek financial advice regarding the appropriateness of investing in any securities or investment strategies discussed or recommended here as statements regarding future prospects may not be realized. Statements and other information herein are as dated and are subject to change.";
            shape.Fill.SolidColor.Color = Color.Black;
            shape.TextFrame.TextRange.LatinFont = new TextFont("Arial");
            shape.TextFrame.TextRange.FontHeight = 12;
            shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
            shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

            // Third box at y 400 with the same size, transparency and font as the other two.
            shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 400, 900, 100));
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
            shape.Fill.FillType = FillFormatType.None;
            shape.Line.FillType = FillFormatType.None;
            shape.TextFrame.Text = "This communication is confidential and intended solely for the addressee. Any non-addressee must not read, use, disclose or disseminate the same and should inform the sender of its receipt.E-mail is an informal method of communication and is subject to possible data corruption or transmission interference/error.Melvirix Investment is unable to exercise control over the contents of transmissions via the Internet and hereby excludes any liability for the quality, completeness or accuracy of any such contents and its transmission, reception, storage or reliance or use.We do not guarantee the security of any information electronically transmitted and are not liable for the proper and complete transmission of the information contained in this communication, nor for any delay in -its receipt. The use of email for any illegal purpose or for any purpose other than as permitted by us is strictly prohibited and such use may result in disciplinary and legal action.";
            shape.Fill.SolidColor.Color = Color.Black;
            shape.TextFrame.TextRange.LatinFont = new TextFont("Arial");
            shape.TextFrame.TextRange.FontHeight = 12;
            shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
            shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
        }

        private void AddCashFlowParameters(MySqlDataAdapter adapter, string xAppid, string fromDate, string toDate)
        {
            adapter.SelectCommand.Parameters.AddWithValue("@appid", xAppid);
            adapter.SelectCommand.Parameters.AddWithValue("@fromDate", fromDate);
            adapter.SelectCommand.Parameters.AddWithValue("@toDate", toDate);
        }

        /// <summary>
        /// Returns ten rows, one per measure, each with equity, hybrid, debt and total values. Flow
        /// totals come straight from the queries, net addition and net gain are derived from them
        /// in C#, and XIRR comes from the cash-flow arrays. fromDate and toDate must parse with
        /// Convert.ToDateTime even when isSinceInception is true, because both are always turned
        /// into DateTime for the opening date and the XIRR dates.
        /// </summary>
        public DataTable cashFlowSummary(string xAppid, string fromDate, string toDate, bool isSinceInception)
        {
            // Every column is a string, so numbers are stored in their ToString form and callers
            // must parse them back for arithmetic. priority is a string as well, which decides how
            // the final sort orders the rows.
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("priority", typeof(string)));
            dt.Columns.Add(new DataColumn("head", typeof(string)));
            dt.Columns.Add(new DataColumn("equity", typeof(string)));
            dt.Columns.Add(new DataColumn("hybrid", typeof(string)));
            dt.Columns.Add(new DataColumn("debt", typeof(string)));
            dt.Columns.Add(new DataColumn("total", typeof(string)));

            // When isSinceInception is true this fragment stays empty, so the purchase, switch,
            // redemption and payout sums take every transaction with no date limit. The balance
            // and XIRR queries further down set their own date limits and do not use this flag.
            string sinceInception = "";
            if (!isSinceInception)
                sinceInception = " AND txn.navDate between @fromDate AND @toDate";



            // Filter fragment spliced into every query. By default it matches the client reached
            // through reportingHierarchies.level98 under alias fh. When the instance field
            // appCategory is "A", it matches the folio's own client under alias c instead. Both
            // forms use @appid, so AddCashFlowParameters covers either.
            string clientid = "fh.appid=@appid ";

            if (appCategory == "A")
                clientid  = "c.appid=@appid ";


            // Per-bucket accumulators. A bucket with no query rows keeps 0, which is how an empty
            // bucket shows in the output.
            double totalEquityPurchase = 0;
            double totalHybridPurchase = 0;
            double totalDebtPurchase = 0;
            double totalPurchase = 0;
            double totalEquitySwitchIn = 0;
            double totalHybridSwitchIn = 0;
            double totalDebtSwitchIn = 0;
            double totalSwitchIn = 0;

            //Purchase
            xStr = "select AUMObjective,  sum(case when txnType in ('NRP','DIR','SIP','BON') " +
            "then case when adjustAmount=1 then units*nav* 1.000050 else units*nav end else 0 end) as purchase, " +
            "sum(case when txnType in ('SWI','STI') " +
            "then case when adjustAmount=1 then units*nav* 1.000050 else units*nav end else 0 end) as switchIn " +
            "FROM purchaseTxns txn JOIN folios on txn.folioid = folios.folioid JOIN schemes s ON folios.schid = s.schid  JOIN objectives o ON s.objectiveid = o.objectiveid " +
            "JOIN clients c ON folios.appid = c.appid " +
            "JOIN reportingHierarchies rh ON rh.level100 = c.uid " +
            "JOIN clients fh ON rh.level98 = fh.uid AND fh.appid " +
            "WHERE folios.bid = 103139 AND " + clientid + sinceInception + " GROUP BY AUMObjective";


            DataTable _dTable1 = new DataTable();
            // The purchase query sums units*nav per AUMObjective into two columns: purchase for
            // NRP, DIR, SIP and BON, and switchIn for SWI and STI. When adjustAmount is 1 the
            // amount is multiplied by 1.000050 before summing. Any other transaction type adds 0
            // to both columns. Example: 100 units at nav 10 with adjustAmount 1 add 1000.05 to
            // purchase.
            MySqlDataAdapter _dAdapter1 = new MySqlDataAdapter(xStr, mintCon);
            AddCashFlowParameters(_dAdapter1, xAppid, fromDate, toDate);
            // mintCon is shared by every query here. It is opened just before Fill and closed in
            // finally, so an exception from Fill still leaves it closed and the next Open does not
            // fail on an already-open connection.
            mintCon.Open();
            try { _dAdapter1.Fill(_dTable1); } finally { mintCon.Close(); }
            foreach (DataRow row in _dTable1.Rows)
            {
                if (row["AUMObjective"].ToString() == "Equity")
                {
                    totalEquityPurchase += Convert.ToDouble(row["purchase"]);
                    totalEquitySwitchIn += Convert.ToDouble(row["switchIn"]);
                }
                else if (row["AUMObjective"].ToString() == "Hybrid")
                {
                    totalHybridPurchase += Convert.ToDouble(row["purchase"]);
                    totalHybridSwitchIn += Convert.ToDouble(row["switchIn"]);
                }
                else
                {
                    totalDebtPurchase += Convert.ToDouble(row["purchase"]);
                    totalDebtSwitchIn += Convert.ToDouble(row["switchIn"]);
                }

            }

            // Totals are added up from the three buckets rather than queried, so total always
            // equals equity + hybrid + debt for this row.
            totalPurchase = totalEquityPurchase + totalHybridPurchase + totalDebtPurchase;
            totalSwitchIn = totalEquitySwitchIn + totalHybridSwitchIn + totalDebtSwitchIn;

            // Rows are added in query order, not display order. The priority set on each row
            // decides where it ends up after the sort at the end of the method.
            DataRow dr = dt.NewRow();
            dr["priority"] = "1";
            dr["head"] = "Purchase";
            dr["equity"] = totalEquityPurchase.ToString();
            dr["hybrid"] = totalHybridPurchase.ToString();
            dr["debt"] = totalDebtPurchase.ToString();
            dr["total"] = totalPurchase.ToString();
            dt.Rows.Add(dr);

            // This row holds switch-in amounts only. Switch-outs get their own SwitchOut row with
            // priority 3.
            dr = dt.NewRow();
            dr["priority"] = "2";
            dr["head"] = "Switch";
            dr["equity"] = totalEquitySwitchIn.ToString();
            dr["hybrid"] = totalHybridSwitchIn.ToString();
            dr["debt"] = totalDebtSwitchIn.ToString();
            dr["total"] = totalSwitchIn.ToString();
            dt.Rows.Add(dr);


            double totalEquityRedemption = 0;
            double totalHybridRedemption = 0;
            double totalDebtRedemption = 0;
            double totalRedemption = 0;
            double totalEquitySwitchOut= 0;
            double totalHybridSwitchOut = 0;
            double totalDebtSwitchOut = 0;
            double totalSwitchOut = 0;

            //Redemption
            xStr = "select AUMObjective,  sum(case when txnType in ('NRS','SWP') " +
            "then units*nav else 0 end) as Sell, " +
            "sum(case when txnType in ('SWO','STO') " +
            "then units*nav else 0 end) as SwitchOut " +
            "FROM sellTxns txn JOIN folios on txn.folioid = folios.folioid JOIN schemes s ON folios.schid = s.schid  JOIN objectives o ON s.objectiveid = o.objectiveid " +
            "JOIN clients c ON folios.appid = c.appid " +
            "JOIN reportingHierarchies rh ON rh.level100 = c.uid " +
            "JOIN clients fh ON rh.level98 = fh.uid AND fh.appid " +
            "WHERE folios.bid = 103139 AND " + clientid + sinceInception + " GROUP BY AUMObjective";

            _dTable1 = new DataTable();
            // The sell query follows the purchase query on sellTxns. Sell sums NRS and SWP and
            // SwitchOut sums SWO and STO, both as units*nav with no adjustAmount scaling.
            _dAdapter1 = new MySqlDataAdapter(xStr, mintCon);
            AddCashFlowParameters(_dAdapter1, xAppid, fromDate, toDate);
            mintCon.Open();
            try { _dAdapter1.Fill(_dTable1); } finally { mintCon.Close(); }
            foreach (DataRow row in _dTable1.Rows)
            {
                if (row["AUMObjective"].ToString() == "Equity")
                {
                    totalEquityRedemption += Convert.ToDouble(row["Sell"]);
                    totalEquitySwitchOut += Convert.ToDouble(row["SwitchOut"]);
                }
                else if (row["AUMObjective"].ToString() == "Hybrid")
                {
                    totalHybridRedemption += Convert.ToDouble(row["Sell"]);
                    totalHybridSwitchOut += Convert.ToDouble(row["SwitchOut"]);
                }
                else
                {
                    totalDebtRedemption += Convert.ToDouble(row["Sell"]);
                    totalDebtSwitchOut += Convert.ToDouble(row["SwitchOut"]);
                }

            }

            totalRedemption = totalEquityRedemption + totalHybridRedemption + totalDebtRedemption;
            totalSwitchOut = totalEquitySwitchOut + totalHybridSwitchOut + totalDebtSwitchOut;

            // Redemption is added before SwitchOut and divPayout but has priority 5, so the final
            // sort places it after both.
            dr = dt.NewRow();
            dr["priority"] = "5";
            dr["head"] = "Redemption";
            dr["equity"] = totalEquityRedemption.ToString();
            dr["hybrid"] = totalHybridRedemption.ToString();
            dr["debt"] = totalDebtRedemption.ToString();
            dr["total"] = totalRedemption.ToString();
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr["priority"] = "3";
            dr["head"] = "SwitchOut";
            dr["equity"] = totalEquitySwitchOut.ToString();
            dr["hybrid"] = totalHybridSwitchOut.ToString();
            dr["debt"] = totalDebtSwitchOut.ToString();
            dr["total"] = totalSwitchOut.ToString();
            dt.Rows.Add(dr);

            double totalEquityDivPayout = 0;
            double totalHybridDivPayout = 0;
            double totalDebtDivPayout = 0;
            double totalDivPayout = 0;

            //Payout

            xStr = "select AUMObjective,  sum(amount) as divPayout " +
            "FROM divPayout txn JOIN folios on txn.folioid = folios.folioid JOIN schemes s ON folios.schid = s.schid  JOIN objectives o ON s.objectiveid = o.objectiveid " +
            "JOIN clients c ON folios.appid = c.appid " +
            "JOIN reportingHierarchies rh ON rh.level100 = c.uid " +
            "JOIN clients fh ON rh.level98 = fh.uid AND fh.appid " +
            "WHERE folios.bid = 103139 AND " + clientid + sinceInception + " GROUP BY AUMObjective";


            _dTable1 = new DataTable();
            // The payout query sums the stored amount column of divPayout directly instead of
            // units*nav, bucketed by AUMObjective like the others.
            _dAdapter1 = new MySqlDataAdapter(xStr, mintCon);
            AddCashFlowParameters(_dAdapter1, xAppid, fromDate, toDate);
            mintCon.Open();
            try { _dAdapter1.Fill(_dTable1); } finally { mintCon.Close(); }
            foreach (DataRow row in _dTable1.Rows)
            {
                if (row["AUMObjective"].ToString() == "Equity")
                {
                    totalEquityDivPayout += Convert.ToDouble(row["divPayout"]);
                }
                else if (row["AUMObjective"].ToString() == "Hybrid")
                {
                    totalHybridDivPayout += Convert.ToDouble(row["divPayout"]);
                }
                else
                {
                    totalDebtDivPayout += Convert.ToDouble(row["divPayout"]);
                }

            }

            totalDivPayout = totalEquityDivPayout + totalHybridDivPayout + totalDebtDivPayout;

            dr = dt.NewRow();
            dr["priority"] = "4";
            dr["head"] = "divPayout";
            dr["equity"] = totalEquityDivPayout.ToString();
            dr["hybrid"] = totalHybridDivPayout.ToString();
            dr["debt"] = totalDebtDivPayout.ToString();
            dr["total"] = totalDivPayout.ToString();
            dt.Rows.Add(dr);


            double totalEquityOpeningBalance = 0;
            double totalHybridOpeningBalance = 0;
            double totalDebtOpeningBalance = 0;
            double totalOpeningBalance = 0;

            //Opening Balance
            DateTime dt1 = Convert.ToDateTime(fromDate);
            // The opening balance is valued on the day before fromDate, so a transaction dated
            // fromDate counts as a flow in the range and not as part of the opening holding. The
            // result is formatted yyyy-MM-dd and bound as @openingDate.
            dt1 = dt1.AddDays(-1);
            string dt1Date = dt1.ToString("yyyy-MM-dd");

            // Per folio, the inner union adds purchase units and subtracts sell units up to
            // @openingDate. HAVING keeps only folios with a positive net, so fully sold folios
            // drop out. Each remaining folio is valued at its scheme's navHistory nav on exactly
            // @openingDate and rounded to 0 decimals. A scheme with no NAV row on that day falls
            // out of the join and adds nothing. Example: 150 units bought and 50 sold at nav 12.34
            // give round(1234, 0) = 1234.
            xStr = "SELECT AUMObjective,"+
                "ifnull(sum(round(folioTxns.balanceUnits * navHistory.nav, 0)), 2) as OPBAL "+
                "FROM( "+
                "SELECT folioid, sum(units) balanceUnits "+
                "FROM( "+
                "SELECT units, f.folioid "+
                "FROM purchaseTxns AS p "+
                "JOIN folios f ON p.folioid = f.folioid "+
                "join clients c on f.appid = c.appid "+
                "join reportingHierarchies rh ON rh.level100 = c.uid   "+
                "JOIN clients fh ON rh.level98 = fh.uid AND fh.appid " +
                "AND f.bid = 103139 "+
                "AND "+clientid+" "+
                "and navDate <= @openingDate "+
                "UNION ALL "+
                "SELECT - 1 * units, "+
                "f.folioid "+
                "FROM sellTxns AS s "+
                "JOIN folios f ON s.folioid = f.folioid "+
                "join clients c on f.appid = c.appid "+
                "join reportingHierarchies rh ON rh.level100 = c.uid "+
                "JOIN clients fh ON rh.level98 = fh.uid AND fh.appid " +
                "AND f.bid = 103139 "+
                "AND "+clientid+" "+
                "and navDate <= @openingDate "+
                ") txns "+
                "GROUP BY folioid "+
                "HAVING balanceUnits > 0)  folioTxns "+
                "JOIN folios ON folioTxns.folioid = folios.folioid "+
                "JOIN schemes ON folios.schid = schemes.schid " +
                "JOIN objectives o on schemes.objectiveid = o.objectiveid "+
                "JOIN navHistory ON folios.schid = navHistory.schid Where navHistory.navDate = @openingDate GROUP BY AUMObjective";


            _dTable1 = new DataTable();
        _dAdapter1 = new MySqlDataAdapter(xStr, mintCon);
            AddCashFlowParameters(_dAdapter1, xAppid, fromDate, toDate);
            // @openingDate is bound on top of the common three. It is the only extra parameter any
            // query here needs.
            _dAdapter1.SelectCommand.Parameters.AddWithValue("@openingDate", dt1Date);
            mintCon.Open();
            try { _dAdapter1.Fill(_dTable1); } finally { mintCon.Close(); }
            foreach (DataRow row in _dTable1.Rows)
            {
                if (row["AUMObjective"].ToString() == "Equity")
                {
                    totalEquityOpeningBalance += Convert.ToDouble(row["OPBAL"]);
                }
                else if (row["AUMObjective"].ToString() == "Hybrid")
                {
                    totalHybridOpeningBalance += Convert.ToDouble(row["OPBAL"]);
                }
                else
                {
                    totalDebtOpeningBalance += Convert.ToDouble(row["OPBAL"]);
                }

            }

            totalOpeningBalance = totalEquityOpeningBalance + totalHybridOpeningBalance + totalDebtOpeningBalance;

            // The opening balance is the sixth row added but has priority 0, so the sort moves it
            // to the top.
            dr = dt.NewRow();
            dr["priority"] = "0";
            dr["head"] = "Opening Balance :";
            dr["equity"] = totalEquityOpeningBalance.ToString();
            dr["hybrid"] = totalHybridOpeningBalance.ToString();
            dr["debt"] = totalDebtOpeningBalance.ToString();
            dr["total"] = totalOpeningBalance.ToString();
            dt.Rows.Add(dr);


            double totalEquityClosingBalance = 0;
            double totalHybridClosingBalance = 0;
            double totalDebtClosingBalance = 0;
            double totalClosingBalance = 0;

            //Closing Balance

            xStr = "SELECT AUMObjective," +
            "ifnull(sum(round(folioTxns.balanceUnits * navHistory.nav, 0)), 2) as CLOSINGBAL " +
            "FROM( " +
            "SELECT folioid, sum(units) balanceUnits " +
            "FROM( " +
            "SELECT units, f.folioid " +
            "FROM purchaseTxns AS p " +
            "JOIN folios f ON p.folioid = f.folioid " +
            "join clients c on f.appid = c.appid " +
            "join reportingHierarchies rh ON rh.level100 = c.uid   " +
            "JOIN clients fh ON rh.level98 = fh.uid AND fh.appid " +
            "AND f.bid = 103139 " +
            "AND " + clientid + " " +
            "and navDate <= @toDate " +
            "UNION ALL " +
            "SELECT - 1 * units, " +
            "f.folioid " +
            "FROM sellTxns AS s " +
            "JOIN folios f ON s.folioid = f.folioid " +
            "join clients c on f.appid = c.appid " +
            "join reportingHierarchies rh ON rh.level100 = c.uid " +
            "JOIN clients fh ON rh.level98 = fh.uid AND fh.appid " +
            "AND f.bid = 103139 " +
            "AND " + clientid + " " +
            "and navDate <= @toDate " +
            ") txns " +
            "GROUP BY folioid " +
            "HAVING balanceUnits > 0)  folioTxns " +
            "JOIN folios ON folioTxns.folioid = folios.folioid " +
            "JOIN schemes ON folios.schid = schemes.schid " +
            "JOIN objectives o on schemes.objectiveid = o.objectiveid " +
            "JOIN navHistory ON folios.schid = navHistory.schid Where navHistory.navDate = @toDate GROUP BY AUMObjective";


            _dTable1 = new DataTable();
            // The closing balance query repeats the opening-balance query with @toDate as both the
            // cut-off and the NAV date, so transactions on toDate are part of the holding. As with
            // the opening balance, a scheme with no NAV row on toDate contributes 0.
            _dAdapter1 = new MySqlDataAdapter(xStr, mintCon);
            AddCashFlowParameters(_dAdapter1, xAppid, fromDate, toDate);
            mintCon.Open();
            try { _dAdapter1.Fill(_dTable1); } finally { mintCon.Close(); }
            foreach (DataRow row in _dTable1.Rows)
            {
                if (row["AUMObjective"].ToString() == "Equity")
                {
                    totalEquityClosingBalance += Convert.ToDouble(row["CLOSINGBAL"]);
                }
                else if (row["AUMObjective"].ToString() == "Hybrid")
                {
                    totalHybridClosingBalance += Convert.ToDouble(row["CLOSINGBAL"]);
                }
                else
                {
                    totalDebtClosingBalance += Convert.ToDouble(row["CLOSINGBAL"]);
                }
            }

            totalClosingBalance = totalEquityClosingBalance + totalHybridClosingBalance + totalDebtClosingBalance;

            dr = dt.NewRow();
            dr["priority"] = "7";
            dr["head"] = "Closing Balance :";
            dr["equity"] = totalEquityClosingBalance.ToString();
            dr["hybrid"] = totalHybridClosingBalance.ToString();
            dr["debt"] = totalDebtClosingBalance.ToString();
            dr["total"] = totalClosingBalance.ToString();
            dt.Rows.Add(dr);

            double totalEquityNetAddition = 0;
            double totalHybridNetAddition = 0;
            double totalDebtNetAddition = 0;
            double totalNetAddition = 0;

            // Net addition per bucket is money in minus money out: purchase + switch-in - payout -
            // switch-out - redemption. Example: 1000 purchase, 200 switch-in, 50 payout, 100
            // switch-out and 300 redemption give 750. The total line uses the summed totals, which
            // equals adding the three bucket results.
            totalEquityNetAddition = totalEquityPurchase + totalEquitySwitchIn - totalEquityDivPayout - totalEquitySwitchOut - totalEquityRedemption;
            totalHybridNetAddition = totalHybridPurchase + totalHybridSwitchIn - totalHybridDivPayout - totalHybridSwitchOut - totalHybridRedemption;
            totalDebtNetAddition = totalDebtPurchase + totalDebtSwitchIn - totalDebtDivPayout - totalDebtSwitchOut - totalDebtRedemption;
            totalNetAddition = totalPurchase + totalSwitchIn - totalDivPayout - totalSwitchOut - totalRedemption;

            dr = dt.NewRow();
            dr["priority"] = "6";
            dr["head"] = "Net Addition :";
            dr["equity"] = totalEquityNetAddition.ToString();
            dr["hybrid"] = totalHybridNetAddition.ToString();
            dr["debt"] = totalDebtNetAddition.ToString();
            dr["total"] = totalNetAddition.ToString();
            dt.Rows.Add(dr);

            // Transactions for XIRR. Purchases are negated as money paid in, while sells and
            // payouts keep their positive amount as money received. Each row is tagged with its
            // scheme's AUMObjective and ordered by navDate. This query always uses the fromDate to
            // toDate window, whatever isSinceInception is.
            xStr = "select AUMObjective,psd.folioid,navDate,amount from ( " +
                "select f.folioid,navDate,amount*-1 as amount from purchaseTxns p " +
                "JOIN folios f ON p.folioid = f.folioid " +
                "join clients c on f.appid = c.appid " +
                "join reportingHierarchies rh ON rh.level100 = c.uid "+
                "JOIN clients fh ON rh.level98 = fh.uid AND fh.appid " +
                "AND f.bid = 103139 " +
                "AND "+clientid+" and navDate between @fromDate AND @toDate "+
                "union all "+ 
                "select f.folioid,navDate, amount from sellTxns p "+
                "JOIN folios f ON p.folioid = f.folioid "+
                "join clients c on f.appid = c.appid "+
                "join reportingHierarchies rh ON rh.level100 = c.uid " +
                "JOIN clients fh ON rh.level98 = fh.uid AND fh.appid " +
                "AND f.bid = 103139 " +
                "AND "+clientid+" and navDate between @fromDate AND @toDate "+
                "union all "+
                "select f.folioid,navDate, amount from divPayout p "+
                "JOIN folios f ON p.folioid = f.folioid "+
                "join clients c on f.appid = c.appid "+
                "join reportingHierarchies rh ON rh.level100 = c.uid " +
                "JOIN clients fh ON rh.level98 = fh.uid AND fh.appid " +
                "AND f.bid = 103139 " +
                "AND "+clientid+" and navDate between @fromDate AND @toDate "+
                ") psd JOIN folios ON psd.folioid=folios.folioid "+
                "JOIN schemes ON folios.schid = schemes.schid "+
                "JOIN objectives o on schemes.objectiveid = o.objectiveid "  +
                "order by navDate";

            _dTable1 = new DataTable();
            _dAdapter1 = new MySqlDataAdapter(xStr, mintCon);
            AddCashFlowParameters(_dAdapter1, xAppid, fromDate, toDate);
            mintCon.Open();
            try { _dAdapter1.Fill(_dTable1); } finally { mintCon.Close(); }

            // Tolerance and iteration cap passed to CalculateXIRR for all four series.
            double xirr_tolerance = 0.0001;
            int num_of_iteration = 200;

            // Two extra slots hold the opening balance at the start and the closing balance at the
            // end. With 5 transactions the total array has 7 entries.
            int totalRows = _dTable1.Rows.Count + 2;
            int equityrows = 0;
            int hybridrows = 0;
            int debtrows = 0;

            // This first pass only counts rows per bucket so each bucket array can be sized
            // exactly. It must use the same Equity, Hybrid and other split as the fill loop below,
            // or that loop would write past the end of an array.
            foreach (DataRow row in _dTable1.Rows)
            {
                if (row["AUMObjective"].ToString() == "Equity")
                    equityrows++;
                else if (row["AUMObjective"].ToString() == "Hybrid")
                    hybridrows++;
                else
                    debtrows++;
            }
            // Next free slot in each array. All start at 0, where the opening entry goes.
            int rowno = 0;
            int equityrowno = 0;
            int hybridrowno = 0;
            int debtrowno = 0;

            Xirr.CashFlow[] cashflows = new Xirr.CashFlow[totalRows];
            Xirr.CashFlow[] cashflowsequity = new Xirr.CashFlow[equityrows + 2];
            Xirr.CashFlow[] cashflowshybrid = new Xirr.CashFlow[hybridrows + 2];
            Xirr.CashFlow[] cashflowsdebt = new Xirr.CashFlow[debtrows + 2];

            // The opening balance enters each series as a negative flow dated fromDate, as if the
            // holding were bought at the start. Its value comes from the NAV of the day before.
            cashflows[rowno] = new Xirr.CashFlow(Convert.ToDecimal(totalOpeningBalance) * -1, Convert.ToDateTime(fromDate));
            cashflowsequity[equityrowno] = new Xirr.CashFlow(Convert.ToDecimal(totalEquityOpeningBalance) * -1, Convert.ToDateTime(fromDate));
            cashflowshybrid[hybridrowno] = new Xirr.CashFlow(Convert.ToDecimal(totalHybridOpeningBalance) * -1, Convert.ToDateTime(fromDate));
            cashflowsdebt[debtrowno] = new Xirr.CashFlow(Convert.ToDecimal(totalDebtOpeningBalance) * -1, Convert.ToDateTime(fromDate));

            rowno++; equityrowno++; hybridrowno++; debtrowno++;
            
            // Writes each transaction into the total series and into exactly one bucket series,
            // keeping the navDate order from the query.
            foreach (DataRow row in _dTable1.Rows)
            {
                cashflows[rowno] = new Xirr.CashFlow(Convert.ToDecimal(row["amount"]), Convert.ToDateTime(row["navDate"]));
                rowno++;
                if (row["AUMObjective"].ToString() == "Equity")
                {                    
                    cashflowsequity[equityrowno] = new Xirr.CashFlow(Convert.ToDecimal(row["amount"]), Convert.ToDateTime(row["navDate"]));
                    equityrowno++;
                }
                else if (row["AUMObjective"].ToString() == "Hybrid")
                {                   
                    cashflowshybrid[hybridrowno] = new Xirr.CashFlow(Convert.ToDecimal(row["amount"]), Convert.ToDateTime(row["navDate"]));
                    hybridrowno++;
                }
                else
                {                    
                    cashflowsdebt[debtrowno] = new Xirr.CashFlow(Convert.ToDecimal(row["amount"]), Convert.ToDateTime(row["navDate"]));
                    debtrowno++;
                }
            }

            // The closing balance ends each series as a positive flow on toDate. At this point
            // each index equals its array's last slot, so every array is fully filled with no null
            // entries.
            cashflows[rowno] = new Xirr.CashFlow(Convert.ToDecimal(totalClosingBalance), Convert.ToDateTime(toDate));
            cashflowsequity[equityrowno] = new Xirr.CashFlow(Convert.ToDecimal(totalEquityClosingBalance), Convert.ToDateTime(toDate));
            cashflowshybrid[hybridrowno] = new Xirr.CashFlow(Convert.ToDecimal(totalHybridClosingBalance), Convert.ToDateTime(toDate));
            cashflowsdebt[debtrowno] = new Xirr.CashFlow(Convert.ToDecimal(totalDebtClosingBalance), Convert.ToDateTime(toDate));

            Xirr.AlgorithmResult<Xirr.ApproximateResultKind, double> XIRRresult = Xirr.Algorithms.CalculateXIRR(cashflows, xirr_tolerance, num_of_iteration);
            // Value is a fraction. It is rounded to four decimals and then scaled to a percentage,
            // so 0.123456 becomes 0.1235 and then about 12.35. The same step is applied to each
            // bucket's result.
            double xirrResult = Math.Round(XIRRresult.Value, 4) * 100;
            Xirr.AlgorithmResult<Xirr.ApproximateResultKind, double> XIRRresultequity = Xirr.Algorithms.CalculateXIRR(cashflowsequity, xirr_tolerance, num_of_iteration);
            double xirrResultequity = Math.Round(XIRRresultequity.Value, 4) * 100;
            Xirr.AlgorithmResult<Xirr.ApproximateResultKind, double> XIRRresulthybrid = Xirr.Algorithms.CalculateXIRR(cashflowshybrid, xirr_tolerance, num_of_iteration);
            double xirrResulthybrid = Math.Round(XIRRresulthybrid.Value, 4) * 100;
            Xirr.AlgorithmResult<Xirr.ApproximateResultKind, double> XIRRresultdebt = Xirr.Algorithms.CalculateXIRR(cashflowsdebt, xirr_tolerance, num_of_iteration);
            double xirrResultdebt = Math.Round(XIRRresultdebt.Value, 4) * 100; 

            dr = dt.NewRow();
            dr["priority"] = "8";
            dr["head"] = "Net Gain :";
            // Net gain per bucket is closing value plus money taken out (redemption, payout,
            // switch-out) minus opening value and money put in (purchase, switch-in). Example:
            // opening 1000, purchase 500, redemption 200 and closing 1400 give 1400 + 200 - 1000 -
            // 500 = 100.
            dr["equity"] = totalEquityClosingBalance + totalEquityRedemption + totalEquityDivPayout + totalEquitySwitchOut - totalEquityOpeningBalance - totalEquityPurchase - totalEquitySwitchIn;
            dr["hybrid"] = totalHybridClosingBalance + totalHybridRedemption + totalHybridDivPayout + totalHybridSwitchOut - totalHybridOpeningBalance - totalHybridPurchase - totalHybridSwitchIn;
            dr["debt"] = totalDebtClosingBalance + totalDebtRedemption + totalDebtDivPayout + totalDebtSwitchOut - totalDebtOpeningBalance - totalDebtPurchase - totalDebtSwitchIn;
            dr["total"] = totalClosingBalance + totalRedemption + totalDivPayout + totalSwitchOut - totalOpeningBalance - totalPurchase - totalSwitchIn;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr["priority"] = "9";
            dr["head"] = "XIRR :";
            // These are the percentages computed above, one per bucket plus the overall series in
            // total.
            dr["equity"] = xirrResultequity.ToString();
            dr["hybrid"] = xirrResulthybrid.ToString();
            dr["debt"] = xirrResultdebt.ToString();
            dr["total"] = xirrResult.ToString();
            dt.Rows.Add(dr);
            
            // Sort DataTable
            dt.DefaultView.Sort = "priority";
            // priority is compared as text. For single digits 0 to 9 this matches numeric order,
            // but a row with "10" would sort between "1" and "2". ToTable copies the sorted view
            // into a new table, so the caller gets Opening, Purchase, Switch, SwitchOut,
            // divPayout, Redemption, Net Addition, Closing, Net Gain and XIRR in that order.
            return dt.DefaultView.ToTable();
        }

        /// <summary>
        /// Adds a full-slide watermark, a heading box and a page number to slide s, which must
        /// already exist. It reads the slide size from presentationSet1 and overwrites the shared
        /// fields ImageFile, rect and image on every call.
        /// </summary>
        private void HeaderFooterSet1(int s, string Heading)
        {
            // HostingEnvironment.MapPath resolves the virtual path against the hosted web
            // application's root, so this needs the ASP.NET hosting environment.
            ImageFile = HostingEnvironment.MapPath("/resources/PPTImage/WaterMark.png");
            // Rectangle from the origin covering the whole slide, used for the watermark image.
            rect = new RectangleF(0, 0, presentationSet1.SlideSize.Size.Width, presentationSet1.SlideSize.Size.Height);

            //Image 
            presentationSet1.Slides[s].SlideBackground.Fill.FillType = FillFormatType.Picture;
            // The watermark is appended as an image shape covering the slide and also set as the
            // background picture. It is appended before the heading and page number, so those
            // later shapes are drawn above it.
            image = presentationSet1.Slides[s].Shapes.AppendEmbedImage(ShapeType.Rectangle, ImageFile, rect);
            presentationSet1.Slides[s].SlideBackground.Fill.PictureFill.Picture.EmbedImage = image as IImageData;

            // Title
            IAutoShape headingShape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(0, 15, 450, 30));
            // Heading box at the top left, 450 wide, with no fill or outline. Its text keeps the
            // default size, unlike the 16-point page number.
            headingShape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
            headingShape.Fill.FillType = FillFormatType.None;
            headingShape.Line.FillType = FillFormatType.None;
            headingShape.TextFrame.Text = Heading;
            headingShape.Fill.SolidColor.Color = Color.Black;
            headingShape.TextFrame.TextRange.LatinFont = new TextFont("Arial");
            headingShape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
            headingShape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
            // Footer
            IAutoShape pageNumberShape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(920, 640, 50, 50));
            pageNumberShape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
            pageNumberShape.Fill.FillType = FillFormatType.None;
            pageNumberShape.Line.FillType = FillFormatType.None;
            // s is zero-based, so the first slide shows 1 and slide index 4 shows 5.
            pageNumberShape.TextFrame.Text = (s+1).ToString();
            pageNumberShape.Fill.SolidColor.Color = Color.Black;
            pageNumberShape.TextFrame.TextRange.LatinFont = new TextFont("Arial");
            pageNumberShape.TextFrame.TextRange.FontHeight = 16;
            pageNumberShape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
            // The page number is white on a transparent box at x 920, y 640, while the heading is
            // black.
            pageNumberShape.TextFrame.TextRange.Fill.SolidColor.Color = Color.White;
        }

        /// <summary>
        /// Returns the future value of investing sipAmount every month, where ExpectedReturn is an
        /// annual percentage. The term count is YRS*12 rounded up by the loop test, so 1.5 years
        /// gives 18 terms, 1.25 gives 15, and 0.1 gives 1. A YRS of zero or less returns 0, and an
        /// ExpectedReturn of 0 returns sipAmount times the term count.
        /// </summary>
        public double CalculateFVofSIP(double sipAmount, double ExpectedReturn, double YRS)
        {
            double Temp = 0;
            // The loop runs from j = 1 to YRS*12, so a 1-year term sums 12 terms. For example,
            // with 1000 a month at 12%, the monthly factor is 1.01 and the sum over j=1..12 is
            // about 12.8093, which returns about 12809.3.
            for (int j = 1; j <= YRS * 12; j++)
            {
                // The monthly rate is the annual percentage divided by 12 and then by 100. The
                // exponent j means term j grows for j months, so every payment earns at least one
                // month of growth.
                Temp = Temp + Math.Pow(1 + ExpectedReturn / 12 / 100, j);
            }
            return sipAmount * Temp;
        }
    }
}

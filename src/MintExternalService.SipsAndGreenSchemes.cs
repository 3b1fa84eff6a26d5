/*
 * Builds two report slides for one applicant in the shared presentationSet1: last month's SIP
 * purchase amounts by client and scheme, and current holdings in schemes marked 'G' with cost,
 * market value, CAGR and allocation. Each method appends a slide, calls HeaderFooterSet1 for slide
 * s, fills a DataTable from MySQL through mintCon, and draws and styles a Spire table on that
 * slide. Both choose the applicant filter from the shared appCategory field and build their SQL in
 * the shared xStr field. Tables are indexed [column, row], with row 0 as the header and one extra
 * row at the bottom for totals.
 */
namespace MintES
{
    public partial class MintExternalService : IMintExternalService
    {
        /// <summary>
        /// Renders the previous calendar month's SIP purchases as a two-column table. Each client
        /// gets a centred Total row followed by its per-scheme Details rows, and a Grand Total row
        /// closes the table. The number of result rows picks the font sizes, so long lists shrink.
        /// </summary>
        public void slideSIPs(string xAppid, int s, string xHeading)
        {
            System.Data.DataTable dt = new System.Data.DataTable();

            presentationSet1.Slides.Append();

            HeaderFooterSet1(s, xHeading);
            // With appCategory "A" the filter matches the client's own appid. Otherwise it matches
            // the appid of the client fh joined through the level98 column of
            // reportingHierarchies, which can span several clients c.
            string appcond = "fh.appid=@appid ";
            if (appCategory == "A")
                appcond = "c.appid=@appid ";
            // The window runs from the first day of last month at 00:00:00 to its last day at
            // 23:59:59. Run on 15 March, it covers all of February. Each amount is rounded before
            // summing, so Total and Details rows add the same rounded figures.
            xStr = "select c.name,concat('',c.name) as sname,c.appid,sum(round(p.amount)) as amount,'Total' as Head  from folios JOIN clients c On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid   JOIN clients fh ON rh.level98 = fh.uid AND fh.appid  JOIN schemes on schemes.schid = folios.schid JOIN purchaseTxns p ON p.folioid = folios.folioid JOIN navLast ON folios.schid = navLast.schid  WHERE folios.bid = 103139 AND "+appcond+" AND txnType = 'SIP'  and p.navDate BETWEEN DATE_FORMAT(NOW() - INTERVAL 1 MONTH, '%Y-%m-01 00:00:00') AND DATE_FORMAT(LAST_DAY(NOW() -INTERVAL 1 MONTH), '%Y-%m-%d 23:59:59')   GROUP BY  c.name,c.appid ";
            // "order by 1,5 desc,2" sorts by client name, then puts each client's Total row
            // ('Total' sorts after 'Details') before that client's scheme rows, by scheme name.
            xStr = xStr + " UNION ALL select c.name,schemes.name as sname,c.appid,sum(round(p.amount)) as amount,'Details' as Head  from folios JOIN clients c On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid   JOIN clients fh ON rh.level98 = fh.uid AND fh.appid  JOIN schemes on schemes.schid = folios.schid JOIN purchaseTxns p ON p.folioid = folios.folioid JOIN navLast ON folios.schid = navLast.schid  WHERE folios.bid = 103139 AND " + appcond + " AND txnType = 'SIP'  and p.navDate BETWEEN DATE_FORMAT(NOW() - INTERVAL 1 MONTH, '%Y-%m-01 00:00:00') AND DATE_FORMAT(LAST_DAY(NOW() -INTERVAL 1 MONTH), '%Y-%m-%d 23:59:59')   GROUP BY  c.name,c.appid,schemes.name order by 1,5 desc,2";

            // The @appid binding fills the placeholder in appcond. CommandTimeout 0 removes the
            // time limit, so a slow query waits instead of failing.
            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(xStr, mintCon);
            cmd.Parameters.AddWithValue("@appid", xAppid);
            cmd.CommandTimeout = 0;
            MySql.Data.MySqlClient.MySqlDataAdapter DataadapterGetSip = new MySql.Data.MySqlClient.MySqlDataAdapter(cmd);
            // Closing in finally keeps a failed Fill from leaving mintCon open.
            mintCon.Open();
            try { DataadapterGetSip.Fill(dt); }
            finally { mintCon.Close(); }

            double[] widths = new double[2];
            // Rows are one header, one per result row, and one Grand Total. For example, two
            // clients with three schemes each give 2 + 6 result rows, so 10 heights.
            double[] heights = new double[dt.Rows.Count + 2];
            widths[0] = 700;
            widths[1] = 200;
            
            for (int j = 0; j < heights.Length; j++)
            {
                heights[j] = 10;
            }

            // The table goes on Slides[s], so s must be a valid index once the slide above is
            // appended.
            Spire.Presentation.ITable table = presentationSet1.Slides[s].Shapes.AppendTable(50, 70, widths, heights);
            table[0, 0].TextFrame.Text = "Particulars";
            table[1, 0].TextFrame.Text = "Sum of Amount (₹)";
            
            int i = 0;
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                // Column 3 is the amount. Column 1 is the client name on Total rows and the scheme
                // name on Details rows. The pattern drops decimals and groups digits by the
                // current culture: 1234567.6 shows as 1,234,568 in en-US. An amount of 0 leaves
                // only the rupee sign, since the pattern has no 0 placeholder.
                table[1, i + 1].TextFrame.Text = "₹ " + System.Convert.ToDecimal(dt.Rows[i][3]).ToString("##,##,###");
                table[0, i + 1].TextFrame.Text = dt.Rows[i][1].ToString();
                table[0, i + 1].TextFrame.MarginTop = 0;
                table[0, i + 1].TextFrame.MarginBottom = 0;
                i++;
            }
            table[0, 0].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Center;
            table[1, 0].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Center;
            table[0, 0].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[0, 0].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
            table[0, 0].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[0, 0].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;
            table[1, 0].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[1, 0].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
            table[1, 0].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[1, 0].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;
            table[0, 0].TextFrame.TextRange.FontHeight = 16;
            table[1, 0].TextFrame.TextRange.FontHeight = 16;

            i = 1;
            decimal totalSum = 0;
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                if(dr["Head"].ToString()== "Total")
                {
                    table[0, i].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Center;
                    // Font size steps with the total result count. Above 25 rows, Total rows get
                    // 10 and Details rows 8. Above 15, they get 16 and 14. Otherwise they get 20
                    // and 18.
                    if (dt.Rows.Count > 25)
                    {
                        table[0, i].TextFrame.TextRange.FontHeight = 10;
                        table[1, i].TextFrame.TextRange.FontHeight = 10;
                    }
                    else if (dt.Rows.Count > 15)
                    {
                        table[0, i].TextFrame.TextRange.FontHeight = 16;
                        table[1, i].TextFrame.TextRange.FontHeight = 16;
                    }
                    else
                    {
                        table[0, i].TextFrame.TextRange.FontHeight = 20;
                        table[1, i].TextFrame.TextRange.FontHeight = 20;
                    }
                    // Only Total rows feed the grand total. Each client's Details rows split that
                    // same amount by scheme, so adding them too would count it twice. "Amount"
                    // finds the query's lowercase amount column because DataTable column lookup
                    // falls back to a case-insensitive match.
                    totalSum = totalSum + System.Convert.ToDecimal(dr["Amount"]);

                }
                else
                {
                    table[0, i].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Left;
                    if (dt.Rows.Count > 25)
                    {
                        table[0, i].TextFrame.TextRange.FontHeight = 8;
                        table[1, i].TextFrame.TextRange.FontHeight = 8;
                    }
                    else if (dt.Rows.Count > 15)
                    {
                        table[0, i].TextFrame.TextRange.FontHeight = 14;
                        table[1, i].TextFrame.TextRange.FontHeight = 14;
                    }
                    else
                    {
                        table[0, i].TextFrame.TextRange.FontHeight = 18;
                        table[1, i].TextFrame.TextRange.FontHeight = 18;
                    }
                }
                // Total amounts are centred and scheme amounts right-aligned, so the two kinds of
                // row stay distinct in the amount column.
                if (dr["Head"].ToString() == "Total")
                    table[1, i].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Center;
                else
                    table[1, i].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Right;
                table[0, i].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[0, i].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#d5e3cf");
                table[0, i].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[0, i].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.Black;


                table[1, i].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[1, i].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#d5e3cf");
                table[1, i].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[1, i].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.Black;



                i++;
            }

            // After the loop, i equals dt.Rows.Count + 1, which is the last row reserved in
            // heights.
            table[0, i].TextFrame.Text = "Grand Total";
            // With no SIP rows the table holds only the header and this row, which shows the rupee
            // sign alone.
            table[1, i].TextFrame.Text = "₹ " + totalSum.ToString("##,##,###");

            table[0, i].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[0, i].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
            table[0, i].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[0, i].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;

            table[1, i].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[1, i].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
            table[1, i].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[1, i].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;

            table[0, i].TextFrame.TextRange.FontHeight = 16;
            table[1, i].TextFrame.TextRange.FontHeight = 16;
            table[0, i].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Center;
            table[1, i].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Center;
        }
        /// <summary>
        /// Renders current holdings in schemes marked with schType 'G' as six columns: serial
        /// number, scheme, purchase cost, market value, CAGR and allocation. A green Total row
        /// closes the table. Allocation is each scheme's cost as a percentage of pptApplicantTotal.
        /// </summary>
        public void slideGreenScheme(string xAppid, int s, string xHeading)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            System.Data.DataTable totalrow = new System.Data.DataTable();

            presentationSet1.Slides.Append();

            HeaderFooterSet1(s, xHeading);

            System.Data.DataTable schids = new System.Data.DataTable();
            // The marked scheme codes come from SQL Server via Con and the shared cmd field. The
            // holdings query runs on MySQL, so the list is carried over as literal text in an IN
            // clause.
            cmd = new System.Data.SqlClient.SqlCommand("select schid=exlcode from schMarking where schType='G'", Con);
            Con.Open();
            System.Data.SqlClient.SqlDataReader Datareader;
            try
            {
                Datareader = cmd.ExecuteReader();
                schids.Load(Datareader);
            }
            finally { Con.Close(); }
            // Each id is appended with a comma, and the last one closes the list. For example, ids
            // 5, 9 and 12 give "and schemes.schid in (5,9,12)".
            string schIds = "and schemes.schid in (";
            int cnt = schids.Rows.Count;
            int j = 0;
            foreach (System.Data.DataRow drp in schids.Rows)
            {
                j++;
                if (cnt == j)
                    schIds = schIds + drp["schid"].ToString() + ")";
                else
                    schIds = schIds + drp["schid"].ToString() + ",";
            }
            // With no scheme marked, "in (null)" closes the list and matches no scheme.
            if (cnt == 0) schIds = schIds + "null)";
            // This is the same filter as in slideSIPs. It appears twice below, in the fifo
            // subquery and in the holdings query, and the single @appid binding serves both.
            string appcond = "fh.appid=@appid ";
            if (appCategory == "A")
                appcond = "c.appid=@appid ";
            // Remaining units are purchased units minus units struck off by sales through fifo,
            // and purchases with 0.1 units or less left are dropped. With adjustAmount = 1, cost
            // and value use remaining units, otherwise the purchased units. wdays weights holding
            // days by cost, so sum(wdays)/sum(purCost) is a cost-weighted holding period. Under
            // 365 days the return is annualised simply: 1000 to 1100 over 180 days gives 10% ×
            // 365/180 = 20.28%. Beyond that it compounds: 1000 to 1210 over 730 days gives 10%. A
            // non-positive sum yields 0.
            xStr = "select '' as srNo, name,sum(purCost) as PurchaseCost,sum(currVal) as marketvalue, case when sum(purCost)<= 0  or sum(currVal)  <= 0 or sum(wdays) <= 0 then 0 else CASE WHEN(sum(wdays)/ sum(purCost))< 365 THEN(((sum(currVal) - sum(purCost)) / sum(purCost)) * 100) * 365 / (sum(wdays) / sum(purCost)) ELSE 100.00 * (power((sum(currVal)) / sum(purCost), (365 / (sum(wdays) / sum(purCost)))) - 1) end end   as cagr,0.00 as share FROM (Select txn.appid, txn.name, datediff(navLast.navDate, txn.navDate) as days,  (case when adjustAmount = 1 then remainBalUnits * txn.nav else units* txn.nav end)*datediff(navLast.navDate, txn.navDate) as wdays , case when adjustAmount = 1 then remainBalUnits*txn.nav else units* txn.nav end as purCost, case when adjustAmount = 1 then remainBalUnits*navLast.nav else units* navLast.nav end as currVal FROM( SELECT schemes.schid, c.appid, schemes.name, Ptxn.folioid, Ptxn.units, nav, Ptxn.navDate, adjNav, adjustAmount, SUM(units - IFNULL(strikedUnits, 0)) remainBalUnits FROM purchaseTxns Ptxn LEFT JOIN( SELECT SUM(IFNULL(strikedUnits, 0)) strikedUnits, purchaseid FROM fifo JOIN sellTxns txn on fifo.sellid = txn.sellid JOIN folios on txn.folioid = folios.folioid JOIN clients c On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid   JOIN clients fh ON rh.level98 = fh.uid AND fh.appid WHERE folios.bid = 103139 AND " + appcond + " GROUP BY purchaseid )fifo ON Ptxn.purchaseid = fifo.purchaseid JOIN folios on Ptxn.folioid = folios.folioid JOIN schemes on schemes.schid = folios.schid JOIN clients c On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid   JOIN clients fh ON rh.level98 = fh.uid AND fh.appid WHERE folios.bid = 103139 AND " + appcond + schIds + " GROUP BY  Ptxn.folioid, Ptxn.purchaseid, nav having remainBalUnits > 0.1 ) txn JOIN navLast ON txn.schid = navLast.schid) x group by name";
            MySql.Data.MySqlClient.MySqlCommand cmdMysql = new MySql.Data.MySqlClient.MySqlCommand(xStr, mintCon);
            cmdMysql.Parameters.AddWithValue("@appid", xAppid);
            cmdMysql.CommandTimeout = 0;
            MySql.Data.MySqlClient.MySqlDataAdapter DataadapterGetGreen = new MySql.Data.MySqlClient.MySqlDataAdapter(cmdMysql);
            mintCon.Open();
            try { DataadapterGetGreen.Fill(dt); }
            finally { mintCon.Close(); }

            // This value is the denominator of every allocation.
            double appTotal = System.Convert.ToDouble(pptApplicantTotal);
            double pCost = 0;
            double mValue = 0;
            double share = 0;
            int srNo = 1;
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                // Share is rounded to two decimals as text before being summed, so the Total shows
                // the sum of the displayed figures. For example, a cost of 25000 against 200000
                // gives 12.50. Running totals and serial numbers fill in the same pass.
                dr["share"] = (System.Convert.ToDouble(dr["PurchaseCost"]) * 100 / appTotal).ToString("##.00");
                pCost = pCost + System.Convert.ToDouble(dr["PurchaseCost"]);
                mValue = mValue + System.Convert.ToDouble(dr["marketvalue"]);
                share = share + System.Convert.ToDouble(dr["share"]);
                dr["srNo"] = srNo++;
            }

            // Widths follow the query's column order, and the six fixed assignments below expect
            // exactly six columns.
            double[] widths = new double[dt.Columns.Count];
            double[] heights = new double[dt.Rows.Count + 2];

            widths[0] = 80;
            widths[1] = 400;
            widths[2] = 120;
            widths[3] = 120;
            widths[4] = 80;
            widths[5] = 100;
            for (int j1 = 0; j1 < heights.Length; j1++)
            {
                heights[j1] = 25;
            }

            Spire.Presentation.ITable table = presentationSet1.Slides[s].Shapes.AppendTable(50, 120, widths, heights);
            table[0, 0].TextFrame.Text = "SrNo";
            table[1, 0].TextFrame.Text = "Scheme";
            table[2, 0].TextFrame.Text = "Investment value (₹)";
            table[3, 0].TextFrame.Text = "Market Value(₹)";
            table[4, 0].TextFrame.Text = "CAGR (%)";
            table[5, 0].TextFrame.Text = "Allocation (%)";

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                table[i, 0].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Center;
                table[i, 0].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[i, 0].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
                table[i, 0].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[i, 0].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;
                table[i, 0].TextFrame.TextRange.FontHeight = 16;
            }
            // j2 follows the query's column order. Columns 2 and 3 are amounts with no decimals, 4
            // and 5 are CAGR and allocation with two, and 0 and 1 are serial number and scheme
            // name as stored.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j2 = 0; j2 < dt.Columns.Count; j2++)
                {
                    if (j2 == 2 || j2 == 3)
                        table[j2, i + 1].TextFrame.Text = System.Convert.ToDecimal(dt.Rows[i][j2]).ToString("##,##,###");
                    else if (j2 == 4 || j2 == 5)
                        table[j2, i + 1].TextFrame.Text = System.Convert.ToDecimal(dt.Rows[i][j2]).ToString("##,##,##0.00");
                    else
                        table[j2, i + 1].TextFrame.Text = dt.Rows[i][j2].ToString();
                    // Data cells are set in Arial at 16, with the scheme name left-aligned and
                    // numbers right-aligned.
                    table[j2, i + 1].TextFrame.Paragraphs[0].TextRanges[0].LatinFont = new Spire.Presentation.TextFont("Arial");
                    if (j2 == 1)
                        table[j2, i + 1].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Left;
                    else
                        table[j2, i + 1].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Right;
                    table[j2, i + 1].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                    table[j2, i + 1].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#d5e3cf");
                    table[j2, i + 1].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                    table[j2, i + 1].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.Black;
                    table[j2, i + 1].TextFrame.TextRange.FontHeight = 16;
                }
            }
            for (int j2 = 0; j2 < totalrow.Columns.Count; j2++)
            {
                if (j2 == 2 || j2 == 3)
                    table[j2, dt.Rows.Count + 1].TextFrame.Text = System.Convert.ToDecimal(totalrow.Rows[0][j2]).ToString("##,##,###");
                else if (j2 == 4 || j2 == 5)
                    table[j2, dt.Rows.Count + 1].TextFrame.Text = System.Convert.ToDecimal(totalrow.Rows[0][j2]).ToString("##,##,##0.00");
                else
                    table[j2, dt.Rows.Count + 1].TextFrame.Text = totalrow.Rows[0][j2].ToString();
                table[j2, dt.Rows.Count + 1].TextFrame.Paragraphs[0].TextRanges[0].LatinFont = new Spire.Presentation.TextFont("Arial Bold");
                if (j2 == 1)
                    table[j2, dt.Rows.Count + 1].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Left;
                else
                    table[j2, dt.Rows.Count + 1].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Right;
                table[j2, dt.Rows.Count + 1].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[j2, dt.Rows.Count + 1].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
                table[j2, dt.Rows.Count + 1].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[j2, dt.Rows.Count + 1].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;
                table[j2, dt.Rows.Count + 1].TextFrame.TextRange.FontHeight = 16;
            }
            // The Total row comes from the sums gathered above. Cost and market value carry two
            // decimals, unlike the data rows. Serial number and CAGR stay blank, since CAGR does
            // not add across schemes.
            table[0, dt.Rows.Count + 1].TextFrame.Text = "";
            table[1, dt.Rows.Count + 1].TextFrame.Text = "Total";
            table[2, dt.Rows.Count + 1].TextFrame.Text = pCost.ToString("##,##,##0.00");
            table[3, dt.Rows.Count + 1].TextFrame.Text = mValue.ToString("##,##,##0.00");
            table[4, dt.Rows.Count + 1].TextFrame.Text = "";
            table[5, dt.Rows.Count + 1].TextFrame.Text = share.ToString("##.00");

            // Total row styling comes last: every cell, including the "Total" label, is
            // right-aligned in white on green at 16.
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                table[i, dt.Rows.Count + 1].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Right;
                table[i, dt.Rows.Count + 1].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[i, dt.Rows.Count + 1].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
                table[i, dt.Rows.Count + 1].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[i, dt.Rows.Count + 1].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;
                table[i, dt.Rows.Count + 1].TextFrame.TextRange.FontHeight = 16;
            }
        }

    }
}

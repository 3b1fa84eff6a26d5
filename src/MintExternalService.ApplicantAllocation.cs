/*
 * Builds a presentation slide listing each applicant's invested cost, current market value,
 * annualised return and share of the total, closed by a totals row. slideApplicantAllocation
 * appends a slide and lets HeaderFooterSet1 decorate it. It then runs an aggregate MySQL query on
 * the shared mintCon connection, plus a second query that echoes the totals back as a one-row
 * table. Finally it draws a Spire.Presentation table with a header row, one row per applicant and
 * the totals row. It writes the purchase and market totals into the shared pptApplicantTotal and
 * pptMarketvalueTotal fields and takes pptCAGR as it stands, while Repeat is an unrelated string
 * helper.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using Spire.Presentation;
using Spire.Presentation.Drawing;



namespace MintES
{
    public partial class MintExternalService : IMintExternalService
    {
        public void slideApplicantAllocation(String xAppid, int s, String xHeading)
        {

            // Holds one row per applicant name; its six columns drive the width array below and
            // are read by position when the table is filled.
            DataTable dataSetApplicantAllocation = new DataTable();
            // Receives the single totals row, built with the same column names and order as the
            // detail rows.
            DataTable dataSetApplicantAllocationTotal = new DataTable();

            presentationSet1.Slides.Append();

            // The same s picks both the slide HeaderFooterSet1 decorates and the slide the table
            // is appended to.
            HeaderFooterSet1(s, xHeading);

            String fcondition = "fh.appid=@appid ";
            // When appCategory is "A" the filter matches the applicant's own client row (c)
            // instead of the client at level 98 of reportingHierarchies (fh). The condition is
            // spliced into both the fifo subquery and the outer purchase query, so only @appid
            // varies at run time.
            if (appCategory == "A") fcondition = "c.appid=@appid ";

            // Innermost, a lot's remaining units are its units minus those struck off against it
            // in fifo, and lots with 0.1 or fewer left are dropped. Cost and latest-NAV value use
            // remaining units when adjustAmount is 1, else all units. wdays is cost × days held,
            // so per name sum(wdays)/sum(purCost) is a cost-weighted holding period. Under 365
            // days the return is annualised simply: cost 1000, value 1100, 182.5 days gives 10 ×
            // 365/182.5 = 20. Otherwise it compounds: 1000 to 1210 over 730 days gives 100 ×
            // (1.21^0.5 − 1) = 10. Any non-positive sum yields 0.
            xStr = "select '' as srNo, name,sum(purCost) as puchasecost,sum(currVal) as marketvalue, case when sum(purCost)<= 0  or sum(currVal)  <= 0 or sum(wdays) <= 0 then 0 else " +
                "CASE WHEN(sum(wdays)/ sum(purCost))< 365 THEN(((sum(currVal) - sum(purCost)) / sum(purCost)) * 100) * 365 / (sum(wdays) / sum(purCost)) ELSE " +
                "100.00 * (power((sum(currVal)) / sum(purCost), (365 / (sum(wdays) / sum(purCost)))) - 1) end end " +
                "  as cagr,0.00 as share FROM(Select txn.appid, txn.name, datediff(navLast.navDate, txn.navDate) as days, " +
                " (case when adjustAmount = 1 then remainBalUnits * txn.nav else units* txn.nav end)*datediff(navLast.navDate, txn.navDate) as wdays , " +
                "case when adjustAmount = 1 then remainBalUnits*txn.nav else units* txn.nav end as purCost, " +
                "case when adjustAmount = 1 then remainBalUnits*navLast.nav else units* navLast.nav end as currVal " +
                "FROM( SELECT schid, c.appid, c.name, Ptxn.folioid, Ptxn.units, nav, Ptxn.navDate, adjNav, adjustAmount, " +
                "SUM(units - IFNULL(strikedUnits, 0)) remainBalUnits FROM purchaseTxns Ptxn LEFT JOIN( SELECT SUM(IFNULL(strikedUnits, 0)) strikedUnits, purchaseid FROM fifo JOIN " +
                "sellTxns txn on fifo.sellid = txn.sellid JOIN folios on txn.folioid = folios.folioid JOIN clients c On folios.appid = c.appid join " +
                "reportingHierarchies rh ON rh.level100 = c.uid   JOIN clients fh ON rh.level98 = fh.uid AND fh.appid WHERE folios.bid = 103139 AND " + fcondition +
                " GROUP BY purchaseid )fifo ON Ptxn.purchaseid = fifo.purchaseid JOIN folios on Ptxn.folioid = folios.folioid JOIN clients c On folios.appid = c.appid join " +
                "reportingHierarchies rh ON rh.level100 = c.uid   JOIN clients fh ON rh.level98 = fh.uid AND fh.appid WHERE folios.bid = 103139 AND " + fcondition +
                " GROUP BY  Ptxn.folioid, Ptxn.purchaseid, nav having remainBalUnits > 0.1 ) txn JOIN navLast ON txn.schid = navLast.schid) x group by name";
                MySqlCommand cmd = new MySqlCommand(xStr, mintCon);
                cmd.Parameters.AddWithValue("@appid", xAppid);
                // A CommandTimeout of 0 removes the time limit on this query.
                cmd.CommandTimeout = 0;
                MySqlDataAdapter dataAdapter = new MySqlDataAdapter(cmd);
                // The shared connection is opened only for the Fill and closed in finally, so it
                // is left closed even when the query throws.
                mintCon.Open();
                try { dataAdapter.Fill(dataSetApplicantAllocation); }
                finally { mintCon.Close(); }

                // Field<decimal> needs every puchasecost to come back as a non-null decimal, or
                // the cast throws; an empty result sums to 0.
                var sumApplicantTotal = dataSetApplicantAllocation.AsEnumerable().Sum(row => row.Field<decimal>("puchasecost"));
                // Stored as a string in a shared field, which is what the totals query below
                // receives.
                pptApplicantTotal = sumApplicantTotal.ToString();
                
                var sumMarketvalueTotal = dataSetApplicantAllocation.AsEnumerable().Sum(row => row.Field<decimal>("marketvalue"));
                pptMarketvalueTotal = sumMarketvalueTotal.ToString();

                // The totals row is made by echoing three parameters through SQL so it matches the
                // detail columns; share is fixed at 100.00.
                xStr = "select '' as srNo,'Total' as name,@purchaseTotal" +
                        " as puchasecost,@marketTotal as marketvalue, @cagr as cagr,100.00 as share";

                cmd = new MySqlCommand(xStr, mintCon);
                cmd.Parameters.AddWithValue("@purchaseTotal", pptApplicantTotal);
                cmd.Parameters.AddWithValue("@marketTotal", pptMarketvalueTotal);
                // pptCAGR is not computed here; whatever the shared field holds becomes the totals
                // row's CAGR.
                cmd.Parameters.AddWithValue("@cagr", pptCAGR);
                cmd.CommandTimeout = 0;
                dataAdapter = new MySqlDataAdapter(cmd);
                mintCon.Open();
                try { dataAdapter.Fill(dataSetApplicantAllocationTotal); }
                finally { mintCon.Close(); }

            //assigning serial number to each row

            int i = 1;
            // Runs after the totals are known because each share divides by sumApplicantTotal.
            foreach (DataRow row in dataSetApplicantAllocation.Rows)
            {
                // Costs of 300 and 700 give a total of 1000 and shares "30.00" and "70.00". With
                // "##.00" a share under 1 has no leading zero, as ".50". The string is written
                // back into share and parsed again with Convert.ToDecimal when the table is
                // filled.
                row["share"] = (Convert.ToDecimal(row["puchasecost"]) * 100 / sumApplicantTotal).ToString("##.00");


                // Serial numbers follow the order the rows came back in.
                row["srNo"] = i++;

            }

            double[] TotalColumnWidth;
            double[] TotalRowHeight;
            // The six fixed widths below assume the query's six columns: serial, name, cost,
            // market value, CAGR, share.
            TotalColumnWidth = new double[dataSetApplicantAllocation.Columns.Count];
            // Two rows beyond the data: the header at row 0 and the totals row after the last
            // applicant.
            TotalRowHeight = new double[dataSetApplicantAllocation.Rows.Count + 2];

            TotalColumnWidth[0] = 100;
            TotalColumnWidth[1] = 300;
            TotalColumnWidth[2] = 150;
            TotalColumnWidth[3] = 150;
            TotalColumnWidth[4] = 100;
            TotalColumnWidth[5] = 100;
            for (int rowCount = 0; rowCount < TotalRowHeight.Length; rowCount++)
            {
                TotalRowHeight[rowCount] = 25;

            }
            // Spire table cells are indexed [column, row]; the table is placed at 50, 120 on slide
            // s.
            ITable applicantAllocationTable = presentationSet1.Slides[s].Shapes.AppendTable(50, 120, TotalColumnWidth, TotalRowHeight);

            applicantAllocationTable[0, 0].TextFrame.Text = "SrNo";
            applicantAllocationTable[1, 0].TextFrame.Text = "Applicant Name";
            // \x20B9 is a C# escape adding a single currency character to the heading.
            applicantAllocationTable[2, 0].TextFrame.Text = "Investment value (" + "\x20B9" + ")";
            applicantAllocationTable[3, 0].TextFrame.Text = "Market Value(" + "\x20B9" + ")";
            applicantAllocationTable[4, 0].TextFrame.Text = "CAGR (%)";
            applicantAllocationTable[5, 0].TextFrame.Text = "Allocation (%)";

            //----applying header design
            for (int columnCount = 0; columnCount < dataSetApplicantAllocation.Columns.Count; columnCount++)
            {
                // Header cells get a solid green fill and white 16-point text.
                applicantAllocationTable[columnCount, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                applicantAllocationTable[columnCount, 0].FillFormat.FillType = FillFormatType.Solid;
                applicantAllocationTable[columnCount, 0].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");

                applicantAllocationTable[columnCount, 0].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                applicantAllocationTable[columnCount, 0].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;
                applicantAllocationTable[columnCount, 0].TextFrame.TextRange.FontHeight = 16;
            }

            //-------end of table header
            //-------start of table data

            for (int rowCount = 0; rowCount < dataSetApplicantAllocation.Rows.Count; rowCount++)
            {
                for (int columnCount = 0; columnCount < dataSetApplicantAllocation.Columns.Count; columnCount++)
                {
                    // The amount columns use "##,##,###", where group sizes come from the current
                    // culture, not the comma positions. Having no zero placeholder, that format
                    // shows a 0 as an empty cell. The CAGR and share columns use "##,##,##0.00"
                    // and always show at least 0.00.
                    if (columnCount == 2 || columnCount == 3)
                        applicantAllocationTable[columnCount, rowCount + 1].TextFrame.Text = Convert.ToDecimal(dataSetApplicantAllocation.Rows[rowCount][columnCount]).ToString("##,##,###");
                    else if (columnCount == 4 || columnCount == 5)
                        applicantAllocationTable[columnCount, rowCount + 1].TextFrame.Text = Convert.ToDecimal(dataSetApplicantAllocation.Rows[rowCount][columnCount]).ToString("##,##,##0.00");
                    else
                        applicantAllocationTable[columnCount, rowCount + 1].TextFrame.Text = dataSetApplicantAllocation.Rows[rowCount][columnCount].ToString();
                    // Detail rows get Arial, a pale green fill and black text.
                    applicantAllocationTable[columnCount, rowCount + 1].TextFrame.Paragraphs[0].TextRanges[0].LatinFont = new TextFont("Arial");
                    // This alignment is overwritten by the final alignment pass below.
                    if (columnCount == 1) applicantAllocationTable[columnCount, rowCount + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    else applicantAllocationTable[columnCount, rowCount + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;
                    applicantAllocationTable[columnCount, rowCount + 1].FillFormat.FillType = FillFormatType.Solid;
                    applicantAllocationTable[columnCount, rowCount + 1].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#d5e3cf");

                    applicantAllocationTable[columnCount, rowCount + 1].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                    applicantAllocationTable[columnCount, rowCount + 1].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.Black;
                    applicantAllocationTable[columnCount, rowCount + 1].TextFrame.TextRange.FontHeight = 16;
                }

            }
            //-------end of table data
            //-------start of footer (last row)
            for (int columnCount = 0; columnCount < dataSetApplicantAllocationTotal.Columns.Count; columnCount++)
            {
                // Totals go into row Rows.Count + 1, the last height allocated above. The loop
                // bound comes from the totals table, which also has six columns.
                if (columnCount == 2 || columnCount == 3)
                    applicantAllocationTable[columnCount, dataSetApplicantAllocation.Rows.Count + 1].TextFrame.Text = Convert.ToDecimal(dataSetApplicantAllocationTotal.Rows[0][columnCount]).ToString("##,##,###");
                else if (columnCount == 4 || columnCount == 5)
                    applicantAllocationTable[columnCount, dataSetApplicantAllocation.Rows.Count + 1].TextFrame.Text = Convert.ToDecimal(dataSetApplicantAllocationTotal.Rows[0][columnCount]).ToString("##,##,##0.00");
                else
                    applicantAllocationTable[columnCount, dataSetApplicantAllocation.Rows.Count + 1].TextFrame.Text = dataSetApplicantAllocationTotal.Rows[0][columnCount].ToString();
                // Bold font and the header's green fill set the totals row apart from the detail
                // rows.
                applicantAllocationTable[columnCount, dataSetApplicantAllocation.Rows.Count + 1].TextFrame.Paragraphs[0].TextRanges[0].LatinFont = new TextFont("Arial Bold");
                if (columnCount == 1) applicantAllocationTable[columnCount, dataSetApplicantAllocation.Rows.Count + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                else applicantAllocationTable[columnCount, dataSetApplicantAllocation.Rows.Count + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;
                applicantAllocationTable[columnCount, dataSetApplicantAllocation.Rows.Count + 1].FillFormat.FillType = FillFormatType.Solid;
                applicantAllocationTable[columnCount, dataSetApplicantAllocation.Rows.Count + 1].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");

                applicantAllocationTable[columnCount, dataSetApplicantAllocation.Rows.Count + 1].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                applicantAllocationTable[columnCount, dataSetApplicantAllocation.Rows.Count + 1].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;
                applicantAllocationTable[columnCount, dataSetApplicantAllocation.Rows.Count + 1].TextFrame.TextRange.FontHeight = 16;
            }
            //------end of footer (last row)

            //assigning alignment to header

            for (int columnCount = 0; columnCount < dataSetApplicantAllocation.Columns.Count; columnCount++)
            {

                applicantAllocationTable[columnCount, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;

            }

            //------start of data
            for (int rowCount = 1; rowCount < dataSetApplicantAllocation.Rows.Count + 2; rowCount++)
            {
              
                    // This last pass fixes the final alignment of the detail and totals rows,
                    // leaving serial numbers centred where the earlier loops made them
                    // right-aligned.
                    applicantAllocationTable[0, rowCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
             
                    applicantAllocationTable[1, rowCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                
                    applicantAllocationTable[2, rowCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;
                
                    applicantAllocationTable[3, rowCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;
                
                    applicantAllocationTable[4, rowCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;
                
                    applicantAllocationTable[5, rowCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;

            }
            //-----end of data
        }
        /// <summary>
        /// Repeats each character in place rather than the whole string, so ("ab", 3) gives
        /// "aaabbb". Capacity is preset to length × count. A count of 0 returns an empty string, a
        /// negative count throws for any non-empty str, and a null str throws on Length.
        /// </summary>
        public static string Repeat(string str, int count)
        {
            StringBuilder stringBuilder = new StringBuilder(str.Length * count);

            for (int i = 0; i < str.Length; i++)
                stringBuilder.Append(str[i], count);

            return stringBuilder.ToString();
        }
    }
}

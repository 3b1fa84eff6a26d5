/*
 * Builds slides of a Spire.Presentation deck: a holdings table for schemes marked 'Y', another for
 * schemes marked 'R', and a closing slide. Each scheme method reads its scheme codes from
 * schMarking over the SQL Server connection Con. It splices them as an IN list into a MySQL query
 * run on mintCon for one appid, works out each scheme's allocation share against
 * pptApplicantTotal, and lays out a six-column table with a header row, one row per scheme name
 * and a totals row. All three methods append a slide and call HeaderFooterSet1 before drawing on
 * presentationSet1.Slides[s], so s must be the index of the slide just appended. They also share
 * the class fields cmd, xStr, appCategory and pptApplicantTotal, and cmd and xStr are overwritten
 * on each call.
 */
using System;
using System.Data.SqlClient;
using System.Data;

using System.Drawing;
using Spire.Presentation;
using Spire.Presentation.Drawing;


using MySql.Data.MySqlClient;

namespace MintES
{
    public partial class MintExternalService : IMintExternalService
    {
        public void slideYellowScheme(string xAppid, int s, string xHeading)
        {
            // accountStatements receives the six columns the query selects, and the loop below
            // changes it in place, filling serial numbers and shares before any cell is drawn.
            DataTable accountStatements = new DataTable();
            DataTable detailsGrdRows = new DataTable();

            presentationSet1.Slides.Append();

            HeaderFooterSet1(s, xHeading);

            DataTable dtSch = new DataTable();
            // Runs on the SQL Server connection Con, not on mintCon. The alias schid lets the loop
            // below read exlcode under that name.
            cmd = new SqlCommand("select schid=exlcode from schMarking where schType='Y'", Con);
            // Con is closed in finally even if the read throws, and Load reads the whole reader
            // before that Close.
            Con.Open();
            try
            {
                SqlDataReader dr1 = cmd.ExecuteReader();
                dtSch.Load(dr1);
            }
            finally { Con.Close(); }
            // This builds the "in (...)" list from the scheme codes marked 'Y'. The closing
            // bracket is added after the last code, so "a,b,c" becomes "in (a,b,c)".
            string schSatelliteGroup = "and schemes.schid in (";

            // The count and the counter let the loop find the last code, which takes ")" instead
            // of ",".
            int schRowCount = dtSch.Rows.Count;
            int schRowCounter = 0;

            foreach (DataRow dr in dtSch.Rows)
            {
                schRowCounter++;

                if (schRowCount == schRowCounter)
                    schSatelliteGroup = schSatelliteGroup + dr["schid"].ToString() + ")";
                else
                    schSatelliteGroup = schSatelliteGroup + dr["schid"].ToString() + ",";

            }
            // With no scheme marked, "in (null)" closes the list and matches no scheme.
            if (schRowCount == 0) schSatelliteGroup = schSatelliteGroup + "null)";

            // The clause is pasted into both the FIFO subquery and the purchase query. Sold units
            // are therefore counted over the same folios whose purchases are listed.
            string xFHA = "fh.appid=@appid ";
            // For category "A", @appid must match the folio owner c itself. Otherwise it matches
            // fh, the client reached through rh.level98 from the owner at rh.level100, so every
            // owner under that client is included.
            if (appCategory == "A")
                xFHA = "c.appid=@appid ";


            // Innermost, a purchase's remaining units are its units less those struck off by FIFO
            // sells, and lots with 0.1 units or fewer left are dropped. With adjustAmount 1 a lot
            // is valued on its remaining units, otherwise on all its units: purCost at the
            // purchase NAV, currVal at navLast's NAV, and wdays as purCost times days held. Per
            // scheme name, sum(wdays)/sum(purCost) is the cost-weighted holding in days. Under 365
            // days the gain is annualised linearly, otherwise it is compounded, and any
            // non-positive sum gives 0. srNo and share are placeholders.
            xStr = @"select '' as srNo, name,sum(purCost) as PurchaseCost,sum(currVal) as marketvalue, case when sum(purCost)<= 0  or sum(currVal)  <= 0 or sum(wdays) <= 0 then 0 else CASE WHEN(sum(wdays)/ sum(purCost))<
                365 THEN(((sum(currVal) - sum(purCost))/ sum(purCost)) * 100) * 365/(sum(wdays)/ sum(purCost)) ELSE 100.00 *

                (power((sum(currVal) )/ sum(purCost), (365/(sum(wdays)/ sum(purCost))))- 1) end end   as cagr,0.00 as share FROM
                (Select txn.appid, txn.name, datediff(navLast.navDate,txn.navDate) as days,
                (case when adjustAmount = 1 then remainBalUnits*txn.nav else units* txn.nav end)*datediff(navLast.navDate,txn.navDate) as wdays ,
                case when adjustAmount=1 then remainBalUnits*txn.nav else units* txn.nav end as purCost,
                case when adjustAmount=1 then remainBalUnits*navLast.nav else units* navLast.nav end as currVal
                FROM(
                SELECT schemes.schid,c.appid,schemes.name, Ptxn.folioid, Ptxn.units, nav, Ptxn.navDate, adjNav, adjustAmount,
                SUM(units-IFNULL(strikedUnits,0)) remainBalUnits
                FROM purchaseTxns Ptxn
                LEFT JOIN(
                SELECT SUM(IFNULL(strikedUnits,0)) strikedUnits, purchaseid
                FROM fifo
                JOIN sellTxns txn on fifo.sellid = txn.sellid
                JOIN folios on txn.folioid = folios.folioid
                JOIN clients c On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid
                  JOIN clients fh ON rh.level98 = fh.uid AND fh.appid WHERE folios.bid = 103139 AND " + xFHA +
        @" GROUP BY purchaseid
                )fifo ON Ptxn.purchaseid = fifo.purchaseid
                JOIN folios on Ptxn.folioid = folios.folioid
                JOIN schemes on schemes.schid = folios.schid
               JOIN clients c On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid
                  JOIN clients fh ON rh.level98 = fh.uid AND fh.appid WHERE folios.bid = 103139 AND " + xFHA +
                schSatelliteGroup +
                @" GROUP BY  Ptxn.folioid, Ptxn.purchaseid, nav having remainBalUnits > 0.1 ) txn
                JOIN navLast ON txn.schid = navLast.schid)
                x group by name";



            MySqlCommand cmdAS = new MySqlCommand(xStr, mintCon);
            // A timeout of 0 lets this query run with no time limit.
            cmdAS.CommandTimeout = 0;
            // Only @appid is a bound parameter. The scheme codes and the xFHA clause are already
            // literal text inside xStr.
            cmdAS.Parameters.AddWithValue("@appid", xAppid);
            MySqlDataAdapter daOS = new MySqlDataAdapter(cmdAS);

            mintCon.Open();
            // Fill leaves a connection open if it was already open, so the finally block is what
            // closes mintCon, including when Fill throws.
            try { daOS.Fill(accountStatements); }
            finally { mintCon.Close(); }


            // Shares are taken against pptApplicantTotal, not against this table's own cost total,
            // so they need not add up to 100.
            double totalAmount = Convert.ToDouble(pptApplicantTotal);
            double totalInv = 0.00;
            double totalCurr = 0.00;
            double totalShare = 0.00;
            int srNumber = 1;
            foreach (DataRow dr in accountStatements.Rows)
            {
                // Example: a PurchaseCost of 25000 against 200000 gives "12.50". A cost of 1000
                // gives ".50", because "##.00" has no required digit before the point.
                dr["share"] = (Convert.ToDouble(dr["PurchaseCost"]) * 100 / totalAmount).ToString("##.00");

                totalInv = totalInv + Convert.ToDouble(dr["PurchaseCost"]);
                totalCurr = totalCurr + Convert.ToDouble(dr["marketvalue"]);
                // The total adds each share after it was rounded and stored, so it equals the sum
                // of the displayed values.
                totalShare = totalShare + Convert.ToDouble(dr["share"]);

                // Replaces the empty srNo placeholder with 1, 2, 3 in the order the rows came
                // back.
                dr["srNo"] = srNumber;
                srNumber++;
            }


            // One width per selected column. The six fixed widths match the six columns in the
            // query's SELECT, so adding a column there needs a width and a header here too. The
            // widths sum to 900.
            double[] widths = new double[accountStatements.Columns.Count];
            // Two extra rows: the header at index 0 and the totals at Rows.Count + 1. For example,
            // 4 schemes give 6 rows with the totals at index 5.
            double[] heights = new double[accountStatements.Rows.Count + 2];


            widths[0] = 80;
            widths[1] = 400;
            widths[2] = 120;
            widths[3] = 120;
            widths[4] = 80;
            widths[5] = 100;


            for (int xi = 0; xi < heights.Length; xi++)
            {
                heights[xi] = 25;
            }
            // The table's top-left corner sits at (50, 120) on slide s. As the header lines show,
            // the indexer takes [column, row].
            ITable table = presentationSet1.Slides[s].Shapes.AppendTable(50, 120, widths, heights);
            table[0, 0].TextFrame.Text = "SrNo";
            table[1, 0].TextFrame.Text = "Scheme";
            table[2, 0].TextFrame.Text = "Investment value (₹)";
            table[3, 0].TextFrame.Text = "Market Value(₹)";
            table[4, 0].TextFrame.Text = "CAGR (%)";
            table[5, 0].TextFrame.Text = "Allocation (%)";

            // Header cells get a centred 16-point white label on a #ffc000 fill.
            for (int xj = 0; xj < accountStatements.Columns.Count; xj++)
            {
                table[xj, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                table[xj, 0].FillFormat.FillType = FillFormatType.Solid;
                table[xj, 0].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#ffc000");
                table[xj, 0].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                table[xj, 0].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;
                table[xj, 0].TextFrame.TextRange.FontHeight = 16;
            }

            for (int xi = 0; xi < accountStatements.Rows.Count; xi++)
            {
                for (int xj = 0; xj < accountStatements.Columns.Count; xj++)
                {
                    // Columns 2 and 3 hold amounts, and 4 and 5 hold CAGR and share. In .NET
                    // custom formats, group sizes come from the current culture and not from where
                    // the commas sit, so 1234567.8 gives "1,234,568" under en-US. A zero amount
                    // prints as an empty string because every "#" is optional.
                    if (xj == 2 || xj == 3)
                        table[xj, xi + 1].TextFrame.Text = Convert.ToDecimal(accountStatements.Rows[xi][xj]).ToString("##,##,###");
                    else if (xj == 4 || xj == 5)
                        table[xj, xi + 1].TextFrame.Text = Convert.ToDecimal(accountStatements.Rows[xi][xj]).ToString("##,##,##0.00");
                    else
                        table[xj, xi + 1].TextFrame.Text = accountStatements.Rows[xi][xj].ToString();

                    // Only the first text range of the first paragraph is set to Arial.
                    table[xj, xi + 1].TextFrame.Paragraphs[0].TextRanges[0].LatinFont = new TextFont("Arial");

                    // Scheme names are left-aligned and all numeric cells are right-aligned.
                    if (xj == 1)
                        table[xj, xi + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    else
                        table[xj, xi + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;

                    // Body rows use a #ffe8cb fill with black 16-point text.
                    table[xj, xi + 1].FillFormat.FillType = FillFormatType.Solid;
                    table[xj, xi + 1].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#ffe8cb");
                    table[xj, xi + 1].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    table[xj, xi + 1].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.Black;
                    table[xj, xi + 1].TextFrame.TextRange.FontHeight = 16;
                }
            }


            for (int xj = 0; xj < detailsGrdRows.Columns.Count; xj++)
            {
                if (xj == 2 || xj == 3)
                    table[xj, accountStatements.Rows.Count + 1].TextFrame.Text = Convert.ToDecimal(detailsGrdRows.Rows[0][xj]).ToString("##,##,###");
                else if (xj == 4 || xj == 5)
                    table[xj, accountStatements.Rows.Count + 1].TextFrame.Text = Convert.ToDecimal(detailsGrdRows.Rows[0][xj]).ToString("##,##,##0.00");
                else
                    table[xj, accountStatements.Rows.Count + 1].TextFrame.Text = detailsGrdRows.Rows[0][xj].ToString();

                table[xj, accountStatements.Rows.Count + 1].TextFrame.Paragraphs[0].TextRanges[0].LatinFont = new TextFont("Arial Bold");

                if (xj == 1)
                    table[xj, accountStatements.Rows.Count + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                else
                    table[xj, accountStatements.Rows.Count + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;

                table[xj, accountStatements.Rows.Count + 1].FillFormat.FillType = FillFormatType.Solid;
                table[xj, accountStatements.Rows.Count + 1].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
                table[xj, accountStatements.Rows.Count + 1].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                table[xj, accountStatements.Rows.Count + 1].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;
                table[xj, accountStatements.Rows.Count + 1].TextFrame.TextRange.FontHeight = 16;
            }

            // Totals show two decimals, unlike the whole rupees in the body rows. The serial
            // number and CAGR cells stay blank.
            table[0, accountStatements.Rows.Count + 1].TextFrame.Text = "";
            table[1, accountStatements.Rows.Count + 1].TextFrame.Text = "Total";
            table[2, accountStatements.Rows.Count + 1].TextFrame.Text = totalInv.ToString("##,##,##0.00");
            table[3, accountStatements.Rows.Count + 1].TextFrame.Text = totalCurr.ToString("##,##,##0.00");
            table[4, accountStatements.Rows.Count + 1].TextFrame.Text = "";
            table[5, accountStatements.Rows.Count + 1].TextFrame.Text = totalShare.ToString("##.00");



            // Styles the totals row like the header but right-aligns every cell, including the
            // "Total" label.
            for (int xj = 0; xj < accountStatements.Columns.Count; xj++)
            {
                table[xj, accountStatements.Rows.Count + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;
                table[xj, accountStatements.Rows.Count + 1].FillFormat.FillType = FillFormatType.Solid;
                table[xj, accountStatements.Rows.Count + 1].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#ffc000");
                table[xj, accountStatements.Rows.Count + 1].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                table[xj, accountStatements.Rows.Count + 1].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;
                table[xj, accountStatements.Rows.Count + 1].TextFrame.TextRange.FontHeight = 16;
            }
        }



        /// <summary>
        /// Same layout and query as slideYellowScheme, but for schemes marked 'R', with an #ed7d31
        /// header and totals row and #f8d7cd body rows.
        /// </summary>
        public void slideRedScheme(string xAppid, int s, string xHeading)
        {
            DataTable accountStatements = new DataTable();
            DataTable detailsGrdRows = new DataTable();

            presentationSet1.Slides.Append();

            HeaderFooterSet1(s, xHeading);

            DataTable dtSch = new DataTable();
            // Only scheme codes marked 'R' are read here.
            cmd = new SqlCommand("select schid=exlcode from schMarking where schType='R'", Con);
            Con.Open();
            try
            {
                SqlDataReader dr1 = cmd.ExecuteReader();
                dtSch.Load(dr1);
            }
            finally { Con.Close(); }
            // Built exactly as in slideYellowScheme: codes are joined with commas and the last one
            // is closed with ")".
            string schSatelliteGroup = "and schemes.schid in (";

            int schRowCount = dtSch.Rows.Count;
            int schRowCounter = 0;

            foreach (DataRow dr in dtSch.Rows)
            {
                schRowCounter++;

                if (schRowCount == schRowCounter)
                    schSatelliteGroup = schSatelliteGroup + dr["schid"].ToString() + ")";
                else
                    schSatelliteGroup = schSatelliteGroup + dr["schid"].ToString() + ",";

            }
            // With no scheme marked, "in (null)" closes the list and matches no scheme.
            if (schRowCount == 0) schSatelliteGroup = schSatelliteGroup + "null)";

            // @appid matches the folio owner for category "A", otherwise the client reached
            // through rh.level98.
            string xFHA = "fh.appid=@appid ";
            if (appCategory == "A")
                xFHA = "c.appid=@appid ";



            // CAGR examples from this query: a cost of 100000 held a weighted 182.5 days and now
            // worth 105000 gives a 5% gain × 365/182.5 = 10. A cost of 100000 held 730 days and
            // now worth 121000 gives 100 × (1.21^0.5 − 1) = 10. The $@ segment inserts {xFHA} by
            // interpolation, which yields the same text that concatenation does.
            xStr = @"select '' as srNo, name,sum(purCost) as PurchaseCost,sum(currVal) as marketvalue, case when sum(purCost)<= 0  or sum(currVal)  <= 0 or sum(wdays) <= 0 then 0 else CASE WHEN(sum(wdays)/ sum(purCost))<
                365 THEN(((sum(currVal) - sum(purCost))/ sum(purCost)) * 100) * 365/(sum(wdays)/ sum(purCost)) ELSE 100.00 *

                (power((sum(currVal) )/ sum(purCost), (365/(sum(wdays)/ sum(purCost))))- 1) end end   as cagr,0.00 as share FROM
                (Select txn.appid, txn.name, datediff(navLast.navDate,txn.navDate) as days,
                (case when adjustAmount = 1 then remainBalUnits*txn.nav else units* txn.nav end)*datediff(navLast.navDate,txn.navDate) as wdays ,
                case when adjustAmount=1 then remainBalUnits*txn.nav else units* txn.nav end as purCost,
                case when adjustAmount=1 then remainBalUnits*navLast.nav else units* navLast.nav end as currVal
                FROM(
                SELECT schemes.schid,c.appid,schemes.name, Ptxn.folioid, Ptxn.units, nav, Ptxn.navDate, adjNav, adjustAmount,
                SUM(units-IFNULL(strikedUnits,0)) remainBalUnits
                FROM purchaseTxns Ptxn
                LEFT JOIN(
                SELECT SUM(IFNULL(strikedUnits,0)) strikedUnits, purchaseid
                FROM fifo
                JOIN sellTxns txn on fifo.sellid = txn.sellid
                JOIN folios on txn.folioid = folios.folioid
                 JOIN clients c On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid
                  JOIN clients fh ON rh.level98 = fh.uid AND fh.appid WHERE folios.bid = 103139 AND " + xFHA +
    $@" GROUP BY purchaseid
    )fifo ON Ptxn.purchaseid = fifo.purchaseid
    JOIN folios on Ptxn.folioid = folios.folioid
    JOIN schemes on schemes.schid = folios.schid
                 JOIN clients c On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid
                  JOIN clients fh ON rh.level98 = fh.uid AND fh.appid WHERE folios.bid = 103139 AND {xFHA}"

    + schSatelliteGroup +
                @" GROUP BY  Ptxn.folioid, Ptxn.purchaseid, nav having remainBalUnits > 0.1 ) txn
                JOIN navLast ON txn.schid = navLast.schid)
                x group by name";


            MySqlCommand cmdAS = new MySqlCommand(xStr, mintCon);
            // No time limit on the query, and only @appid is bound.
            cmdAS.CommandTimeout = 0;
            cmdAS.Parameters.AddWithValue("@appid", xAppid);
            MySqlDataAdapter daOS = new MySqlDataAdapter(cmdAS);

            mintCon.Open();
            try { daOS.Fill(accountStatements); }
            finally { mintCon.Close(); }

            // Each share is PurchaseCost × 100 / pptApplicantTotal, stored rounded to two decimals
            // and summed as stored.
            double totalAmount = Convert.ToDouble(pptApplicantTotal);
            double totalInv = 0.00;
            double totalCurr = 0.00;
            double totalShare = 0.00;
            int srNumber = 1;
            foreach (DataRow dr in accountStatements.Rows)
            {
                dr["share"] = (Convert.ToDouble(dr["PurchaseCost"]) * 100 / totalAmount).ToString("##.00");

                totalInv = totalInv + Convert.ToDouble(dr["PurchaseCost"]);
                totalCurr = totalCurr + Convert.ToDouble(dr["marketvalue"]);
                totalShare = totalShare + Convert.ToDouble(dr["share"]);

                dr["srNo"] = srNumber;
                srNumber++;
            }

            // Six widths for the six selected columns, and one 25-point row each for the header,
            // every scheme and the totals.
            double[] widths = new double[accountStatements.Columns.Count];
            double[] heights = new double[accountStatements.Rows.Count + 2];


            widths[0] = 80;
            widths[1] = 400;
            widths[2] = 120;
            widths[3] = 120;
            widths[4] = 80;
            widths[5] = 100;


            for (int xi = 0; xi < heights.Length; xi++)
            {
                heights[xi] = 25;
            }
            // Indexed [column, row], with the header at row 0 and the totals at row Rows.Count +
            // 1.
            ITable table = presentationSet1.Slides[s].Shapes.AppendTable(50, 120, widths, heights);
            table[0, 0].TextFrame.Text = "SrNo";
            table[1, 0].TextFrame.Text = "Scheme";
            table[2, 0].TextFrame.Text = "Investment value (₹)";
            table[3, 0].TextFrame.Text = "Market Value(₹)";
            table[4, 0].TextFrame.Text = "CAGR (%)";
            table[5, 0].TextFrame.Text = "Allocation (%)";

            for (int xj = 0; xj < accountStatements.Columns.Count; xj++)
            {
                table[xj, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                table[xj, 0].FillFormat.FillType = FillFormatType.Solid;
                // The header uses an #ed7d31 fill with centred white 16-point text.
                table[xj, 0].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#ed7d31");
                table[xj, 0].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                table[xj, 0].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;
                table[xj, 0].TextFrame.TextRange.FontHeight = 16;
            }

            for (int xi = 0; xi < accountStatements.Rows.Count; xi++)
            {
                for (int xj = 0; xj < accountStatements.Columns.Count; xj++)
                {
                    // Amounts print as grouped whole numbers, and CAGR and share print with two
                    // decimals.
                    if (xj == 2 || xj == 3)
                        table[xj, xi + 1].TextFrame.Text = Convert.ToDecimal(accountStatements.Rows[xi][xj]).ToString("##,##,###");
                    else if (xj == 4 || xj == 5)
                        table[xj, xi + 1].TextFrame.Text = Convert.ToDecimal(accountStatements.Rows[xi][xj]).ToString("##,##,##0.00");
                    else
                        table[xj, xi + 1].TextFrame.Text = accountStatements.Rows[xi][xj].ToString();

                    table[xj, xi + 1].TextFrame.Paragraphs[0].TextRanges[0].LatinFont = new TextFont("Arial");

                    if (xj == 1)
                        table[xj, xi + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    else
                        table[xj, xi + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;

                    table[xj, xi + 1].FillFormat.FillType = FillFormatType.Solid;
                    // Body rows use an #f8d7cd fill with black text.
                    table[xj, xi + 1].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#f8d7cd");
                    table[xj, xi + 1].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    table[xj, xi + 1].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.Black;
                    table[xj, xi + 1].TextFrame.TextRange.FontHeight = 16;
                }
            }


            for (int xj = 0; xj < detailsGrdRows.Columns.Count; xj++)
            {
                if (xj == 2 || xj == 3)
                    table[xj, accountStatements.Rows.Count + 1].TextFrame.Text = Convert.ToDecimal(detailsGrdRows.Rows[0][xj]).ToString("##,##,###");
                else if (xj == 4 || xj == 5)
                    table[xj, accountStatements.Rows.Count + 1].TextFrame.Text = Convert.ToDecimal(detailsGrdRows.Rows[0][xj]).ToString("##,##,##0.00");
                else
                    table[xj, accountStatements.Rows.Count + 1].TextFrame.Text = detailsGrdRows.Rows[0][xj].ToString();

                table[xj, accountStatements.Rows.Count + 1].TextFrame.Paragraphs[0].TextRanges[0].LatinFont = new TextFont("Arial Bold");

                if (xj == 1)
                    table[xj, accountStatements.Rows.Count + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                else
                    table[xj, accountStatements.Rows.Count + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;

                table[xj, accountStatements.Rows.Count + 1].FillFormat.FillType = FillFormatType.Solid;
                table[xj, accountStatements.Rows.Count + 1].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
                table[xj, accountStatements.Rows.Count + 1].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                table[xj, accountStatements.Rows.Count + 1].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;
                table[xj, accountStatements.Rows.Count + 1].TextFrame.TextRange.FontHeight = 16;
            }

            // The totals row repeats the yellow layout: a blank serial, "Total", two-decimal sums,
            // a blank CAGR and the summed share.
            table[0, accountStatements.Rows.Count + 1].TextFrame.Text = "";
            table[1, accountStatements.Rows.Count + 1].TextFrame.Text = "Total";
            table[2, accountStatements.Rows.Count + 1].TextFrame.Text = totalInv.ToString("##,##,##0.00");
            table[3, accountStatements.Rows.Count + 1].TextFrame.Text = totalCurr.ToString("##,##,##0.00");
            table[4, accountStatements.Rows.Count + 1].TextFrame.Text = "";
            table[5, accountStatements.Rows.Count + 1].TextFrame.Text = totalShare.ToString("##.00");



            // Totals cells are right-aligned on the same #ed7d31 fill as the header.
            for (int xj = 0; xj < accountStatements.Columns.Count; xj++)
            {
                table[xj, accountStatements.Rows.Count + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;
                table[xj, accountStatements.Rows.Count + 1].FillFormat.FillType = FillFormatType.Solid;
                table[xj, accountStatements.Rows.Count + 1].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#ed7d31");
                table[xj, accountStatements.Rows.Count + 1].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                table[xj, accountStatements.Rows.Count + 1].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;
                table[xj, accountStatements.Rows.Count + 1].TextFrame.TextRange.FontHeight = 16;
            }
        }

        /// <summary>
        /// Appends slide s as a closing slide whose visible content is "Thank You!" in 60-point
        /// green Arial, placed between two empty text boxes.
        /// </summary>
        public void slideThankYou(int s, string asOnDate, string Heading)
        {
            presentationSet1.Slides.Append();
            // An empty heading is passed, so HeaderFooterSet1 receives no title for this slide.
            HeaderFooterSet1(s, "");

            
            // A 1000×100 box at (20, 80) with no fill or outline and empty text, so it shows
            // nothing until text is assigned. Its text is preset to 54-point black Arial.
            IAutoShape shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 80, 1000, 100));
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
            shape.Fill.FillType = FillFormatType.None;
            shape.Line.FillType = FillFormatType.None;
            shape.TextFrame.Text = "";
            shape.Fill.SolidColor.Color = System.Drawing.Color.Black;
            shape.TextFrame.TextRange.LatinFont = new TextFont("Arial");
            shape.TextFrame.TextRange.FontHeight = 54;
            shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
            shape.TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.Black;
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

            // The middle box at (20, 275) holds the green "Thank You!", and its centred alignment
            // is set last, replacing the earlier left alignment.
            shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 275, 1000, 100));
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
            shape.Fill.FillType = FillFormatType.None;
            shape.Line.FillType = FillFormatType.None;
            shape.TextFrame.Text = "Thank You!";
            shape.Fill.SolidColor.Color = System.Drawing.Color.Black;
            shape.TextFrame.TextRange.LatinFont = new TextFont("Arial");
            shape.TextFrame.TextRange.FontHeight = 60;
            shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
            shape.TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;


            // An 800×70 box at (20, 500), empty and without fill or outline, with its text preset
            // to 32-point black, right-aligned.
            shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 500, 800, 70));
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
            shape.Fill.FillType = FillFormatType.None;
            shape.Line.FillType = FillFormatType.None;
            shape.TextFrame.Text = "";
            shape.Fill.SolidColor.Color = System.Drawing.Color.Black;
            shape.TextFrame.TextRange.LatinFont = new TextFont("Arial");
            shape.TextFrame.TextRange.FontHeight = 32;
            shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
            shape.TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.Black;
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;

        }
    }
}

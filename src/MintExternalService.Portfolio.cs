/*
 * Builds portfolio slides in a Spire.Presentation deck from MySQL data for one client appid: a
 * pair of investment-versus-market-value timeline charts, a summary table with CAGR, and an
 * asset-allocation pie chart. Each method appends a slide, calls HeaderFooterSet1 on it, runs a
 * parameterised query (@appid) and writes the result into a chart or table on that slide. When
 * appCategory is "A" the queries match the holding client's own appid; otherwise they match the
 * appid of the client linked as level98 in reportingHierarchies above it. The methods share class
 * fields: xStr and cmdMySql are reused per query, slideMyJourney advances nSlideNo, and
 * slidePortfolioCAGR stores pptCurrentValue, which slideAssetPieChart divides by, so it must run
 * first.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using Spire.Presentation;
using Spire.Presentation.Drawing;
using Spire.Presentation.Charts;
using System.Drawing;


namespace MintES
{
    public partial class MintExternalService : IMintExternalService {

        /// <summary>
        /// Appends two slides for the same client. The first holds a 100% stacked pyramid chart and
        /// the second a line chart, and both plot net amount invested against market value at up to
        /// 51 dates, from the first purchase to yesterday.
        /// </summary>
        private void slideMyJourney(int s, string Heading, string xAppid) {
            presentationSet1.Slides.Append();
            HeaderFooterSet1(s, Heading);


            // fh is the client at level98 of reportingHierarchies above the folio's client c
            // (level100). Category "A" narrows the match to the client's own folios.
            string xFilter = "fh.appid=@appid ";
            if (appCategory == "A") xFilter = "c.appid=@appid ";
            RectangleF rs = new RectangleF(40, 100, 900, 500);
            // The chart is created before the data is queried. Its data grid is filled further
            // down.
            IChart chart = presentationSet1.Slides[s].Shapes.AppendChart(ChartType.PyramidStacked100, rs);

            DataSet ds1 = new DataSet();

            // The earliest purchase NAV date anchors the timeline; with no purchases min() returns
            // NULL and the timeline starts yesterday, the day it ends.
            xStr = "select min(navDate) as dt from purchaseTxns p JOIN folios f ON p.folioid = f.folioid join clients c on f.appid=c.appid join reportingHierarchies rh ON rh.level100 =c.uid JOIN clients fh ON rh.level98 = fh.uid AND fh.appid" +
                   " AND f.bid = 103139 AND " + xFilter + " ";
            cmdMySql = new MySqlCommand(xStr, mintCon);
            cmdMySql.CommandTimeout = 0;
            cmdMySql.Parameters.AddWithValue("@appid", xAppid);
            MySqlDataAdapter sqlDa = new MySqlDataAdapter(cmdMySql);
            Con.Open();
            try { sqlDa.Fill(ds1); }
            finally { Con.Close(); }

            string FirstDate;
            DateTime dt = ds1.Tables[0].Rows[0]["dt"] == DBNull.Value ? DateTime.Today.AddDays(-1) : Convert.ToDateTime(ds1.Tables[0].Rows[0]["dt"]);
            FirstDate = dt.ToString("yyyy-MM-dd");
            string ToDate;
            // ToDate is always yesterday, so with no purchases FirstDate and ToDate are the same
            // day and the span is 0.
            dt = DateTime.Today;
            dt = dt.AddDays(-1);
            ToDate = dt.ToString("yyyy-MM-dd");

            // The UNION drops the repeated 1 and leaves the numbers 1 to 50. The query below turns
            // them into dates as FirstDate + (nbr-1)*span/50 days. A 500-day span gives steps of
            // 10 days, from FirstDate up to 490 days after it, and a final UNION adds ToDate
            // itself. That makes at most 51 dates, and a zero span collapses to one.
            string Interval = "(SELECT  1 as nbr union select  1 as nbr union select  2 as nbr union select  3 as nbr union select  4 as nbr union select  5 as nbr union select  6 as nbr union select  7 as nbr union select  8 as nbr union select  9 as nbr union select  10 as nbr union select  11 as nbr union select  12 as nbr union select  13 as nbr union select  14 as nbr union select  15 as nbr union select  16 as nbr union select  17 as nbr union select  18 as nbr union select  19 as nbr union select  20 as nbr union select  21 as nbr union select  22 as nbr union select  23 as nbr union select  24 as nbr union select  25 as nbr union select  26 as nbr union select  27 as nbr union select  28 as nbr union select  29 as nbr union select  30 as nbr union select  31 as nbr union select  32 as nbr union select  33 as nbr union select  34 as nbr union select  35 as nbr union select  36 as nbr union select  37 as nbr union select  38 as nbr union select  39 as nbr union select  40 as nbr union select  41 as nbr union select  42 as nbr union select  43 as nbr union select  44 as nbr union select  45 as nbr union select  46 as nbr union select  47 as nbr union select  48 as nbr union select  49 as nbr union select  50 ) as nbrs ";

            // For each Tdate, NetAmt is cumulative purchases minus sells minus dividend payouts up
            // to that date. CurrVal sums, over folios, held units (units bought minus units sold
            // up to Tdate, floored at 0) times that scheme's NAV on exactly Tdate, rounded. A
            // folio with no NAV row on Tdate adds nothing, and a date with no NAV rows at all
            // gives 0 through ifnull.
            xStr = "Select Tdate, ifnull((select sum(ifnull(amount, 0)) from purchaseTxns p JOIN folios f ON p.folioid = f.folioid join clients c on f.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid JOIN clients fh ON rh.level98 = fh.uid AND fh.appid" +
                    " AND f.bid = 103139 AND " + xFilter + " AND navDate <= Tdate),0)- " +
                    " ifnull((select sum(ifnull(amount, 0)) from sellTxns p JOIN folios f ON p.folioid = f.folioid join clients c on f.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid JOIN clients fh ON rh.level98 = fh.uid AND fh.appid" +
                    " AND f.bid = 103139 AND " + xFilter + " AND navDate <= Tdate),0)- " +
                    " ifnull((select sum(ifnull(amount, 0)) from divPayout p JOIN folios f ON p.folioid = f.folioid join clients c on f.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid JOIN clients fh ON rh.level98 = fh.uid AND fh.appid" +
                    " AND f.bid = 103139 AND " + xFilter + " AND navDate <= Tdate),0) as NetAmt, " +
                    " (SELECT ifnull(sum(round(greatest((SELECT ifnull(sum(units), 0) FROM purchaseTxns p WHERE p.folioid = f.folioid and navDate <= Tdate)" +
                    " - (SELECT ifnull(sum(units), 0) FROM sellTxns s WHERE s.folioid = f.folioid and navDate <= Tdate), 0) * navHistory.nav, 0)), 0) as CuuVal" +
                    " FROM folios f join clients c on f.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid JOIN clients fh ON rh.level98 = fh.uid AND fh.appid" +
                    " AND f.bid = 103139 AND " + xFilter + " JOIN navHistory ON f.schid = navHistory.schid Where navHistory.navDate = Tdate ) as CurrVal " +

                    " FROM( " +
                    " SELECT ADDDATE('" + FirstDate + "', INTERVAL(nbr - 1) * DATEDIFF('" + ToDate + "', '" + FirstDate + "') / 50 DAY) as Tdate " +
                    " from " + Interval + "WHERE " +
                    "(nbr - 1)* DATEDIFF('" + ToDate + "','" + FirstDate + "')/50 <= DATEDIFF('" + ToDate + "','" + FirstDate + "') union select '" + ToDate + "') d;";

            DataSet tempDs = new DataSet();
            cmdMySql = new MySqlCommand(xStr, mintCon);
            cmdMySql.CommandTimeout = 0;
            cmdMySql.Parameters.AddWithValue("@appid", xAppid);
            MySqlDataAdapter MySqlda1 = new MySqlDataAdapter(cmdMySql);
            Con.Open();
            try { MySqlda1.Fill(tempDs); }
            finally { Con.Close(); }


            chart.ChartData[0, 0].Value = "Dates";
            // The result always has at least the ToDate row. With at most 50 rows the legend
            // captions use the last row's totals; otherwise they use row 50, which is the 51st and
            // last row the date table can produce.
            if (tempDs.Tables[0].Rows.Count < 51) {
                // "##,##,###" groups digits with the current culture's separators. A total of
                // exactly 0 renders as empty text inside the brackets.
                chart.ChartData[0, 1].Value = "Net Investment [ Rs. " + Convert.ToDouble(tempDs.Tables[0].Rows[tempDs.Tables[0].Rows.Count - 1]["NetAmt"]).ToString("##,##,###") + " ]";
                chart.ChartData[0, 2].Value = "Market Value [ Rs. " + Convert.ToDouble(tempDs.Tables[0].Rows[tempDs.Tables[0].Rows.Count - 1]["CurrVal"]).ToString("##,##,###") + " ]";
            } else {
                chart.ChartData[0, 1].Value = "Net Investment [ Rs. " + Convert.ToDouble(tempDs.Tables[0].Rows[50]["NetAmt"]).ToString("##,##,###") + " ]";
                chart.ChartData[0, 2].Value = "Market Value [ Rs. " + Convert.ToDouble(tempDs.Tables[0].Rows[50]["CurrVal"]).ToString("##,##,###") + " ]";
            }

            // Row 0 of the chart grid holds the headers, so query row r goes to grid row r+1.
            // Column A holds the date text, B NetAmt and C CurrVal.
            for (int r = 0; r < tempDs.Tables[0].Rows.Count; r++) {
                chart.ChartData[r + 1, 0].Value = tempDs.Tables[0].Rows[r]["tDate"].ToString();
                chart.ChartData[r + 1, 1].Value = Convert.ToDouble(tempDs.Tables[0].Rows[r]["NetAmt"]);
                chart.ChartData[r + 1, 2].Value = Convert.ToDouble(tempDs.Tables[0].Rows[r]["CurrVal"]);
            }

            // The ranges are fixed at grid rows 2 to 52, the 51-row maximum. With fewer dates the
            // trailing cells stay empty.
            chart.Series.SeriesLabel = chart.ChartData["B1", "C1"];
            chart.Categories.CategoryLabels = chart.ChartData["A2", "A52"];
            chart.Series[0].Values = chart.ChartData["B2", "B52"];
            chart.Series[1].Values = chart.ChartData["C2", "C52"];
            chart.Series[0].DataLabels.Fill.FillType = FillFormatType.Solid;
            // One label is added per point in each series, so label i belongs to point i. Only
            // index 50, the 51st point, shows its value in Arial Narrow 12. With fewer than 51
            // dates no value label is visible.
            for (int i = 0; i < tempDs.Tables[0].Rows.Count; i++) {
                ChartDataLabel label1 = chart.Series[0].DataLabels.Add();
                ChartDataLabel label2 = chart.Series[1].DataLabels.Add();
                if (i == 50) {
                    label1.LabelValueVisible = true;
                    label1.TextProperties.Paragraphs[0].DefaultCharacterProperties.FontHeight = 12f;
                    label1.TextProperties.Paragraphs[0].DefaultCharacterProperties.LatinFont = new TextFont("Arial Narrow");
                    label2.LabelValueVisible = true;
                    label2.TextProperties.Paragraphs[0].DefaultCharacterProperties.FontHeight = 12f;
                    label2.TextProperties.Paragraphs[0].DefaultCharacterProperties.LatinFont = new TextFont("Arial Narrow");
                } else {
                    label1.LabelValueVisible = false;
                    label2.LabelValueVisible = false;
                }
            }

            // Both legend entries get black 14-point Arial Unicode MS text, and the legend sits at
            // the bottom, 800 by 50.
            chart.ChartLegend.EntryTextProperties[0].Fill.FillType = FillFormatType.Solid;
            chart.ChartLegend.EntryTextProperties[0].Fill.SolidColor.KnownColor = KnownColors.Black;
            chart.ChartLegend.EntryTextProperties[0].FontHeight = 14;
            chart.ChartLegend.EntryTextProperties[0].LatinFont = new TextFont("Arial Unicode MS");
            chart.ChartLegend.EntryTextProperties[1].Fill.FillType = FillFormatType.Solid;
            chart.ChartLegend.EntryTextProperties[1].Fill.SolidColor.KnownColor = KnownColors.Black;
            chart.ChartLegend.EntryTextProperties[1].FontHeight = 14;
            chart.ChartLegend.EntryTextProperties[1].LatinFont = new TextFont("Arial Unicode MS");
            chart.ChartLegend.Position = ChartLegendPositionType.Bottom;
            chart.ChartLegend.Width = 800;
            chart.ChartLegend.Height = 50;
            chart.PrimaryCategoryAxis.TextProperties.Paragraphs[0].DefaultCharacterProperties.FontHeight = 10f;
            chart.PrimaryValueAxis.TextProperties.Paragraphs[0].DefaultCharacterProperties.FontHeight = 10f;
            // Net Investment is drawn in royal blue and Market Value in rosy brown, each with a
            // line width of 3.
            chart.Series[0].Line.FillType = FillFormatType.Solid;
            chart.Series[0].Line.Width = 3;
            chart.Series[0].Line.SolidFillColor.Color = Color.RoyalBlue;
            chart.Series[1].Line.FillType = FillFormatType.Solid;
            chart.Series[1].Line.Width = 3;
            chart.Series[1].Line.SolidFillColor.Color = Color.RosyBrown;

            // Slides.Append adds at the end, but the second chart goes on Slides[nSlideNo] after
            // the increment. nSlideNo must already equal s when this method is called, or the
            // chart lands on another slide.
            nSlideNo++;
            s = nSlideNo;
            presentationSet1.Slides.Append();
            HeaderFooterSet1(s, Heading);

            RectangleF rs2 = new RectangleF(40, 100, 900, 500);
            // The line chart reuses tempDs, so both slides show the same dates and amounts without
            // a second query.
            IChart chart2 = presentationSet1.Slides[s].Shapes.AppendChart(ChartType.Line, rs2);
            chart2.ChartData[0, 0].Value = "Dates";
            // Unlike the first chart, these captions always use the last row's totals, whatever
            // the row count.
            chart2.ChartData[0, 1].Value = "Net Investment [ Rs. " + Convert.ToDouble(tempDs.Tables[0].Rows[tempDs.Tables[0].Rows.Count - 1]["NetAmt"]).ToString("##,##,###") + " ]";
            chart2.ChartData[0, 2].Value = "Market Value [ Rs. " + Convert.ToDouble(tempDs.Tables[0].Rows[tempDs.Tables[0].Rows.Count-1]["CurrVal"]).ToString("##,##,###") + " ]";
            for (int r = 0; r < tempDs.Tables[0].Rows.Count; r++) {
                chart2.ChartData[r + 1, 0].Value = tempDs.Tables[0].Rows[r]["tDate"].ToString();
                chart2.ChartData[r + 1, 1].Value = Convert.ToDouble(tempDs.Tables[0].Rows[r]["NetAmt"]);
                chart2.ChartData[r + 1, 2].Value = Convert.ToDouble(tempDs.Tables[0].Rows[r]["CurrVal"]);
            }
            chart2.Series.SeriesLabel = chart2.ChartData["B1", "C1"];
            // The same fixed 51-row ranges apply as on the first chart.
            chart2.Categories.CategoryLabels = chart2.ChartData["A2", "A52"];
            chart2.Series[0].Values = chart2.ChartData["B2", "B52"];
            chart2.Series[1].Values = chart2.ChartData["C2", "C52"];
            chart2.Series[0].DataLabels.Fill.FillType = FillFormatType.Solid;

            // The label rule matches the first chart: only the 51st point shows its value.
            for (int i = 0; i < tempDs.Tables[0].Rows.Count; i++) {
                ChartDataLabel label1 = chart2.Series[0].DataLabels.Add();
                ChartDataLabel label2 = chart2.Series[1].DataLabels.Add();
                if (i == 50) {
                    label1.LabelValueVisible = true;
                    label1.TextProperties.Paragraphs[0].DefaultCharacterProperties.FontHeight = 12f;
                    label1.TextProperties.Paragraphs[0].DefaultCharacterProperties.LatinFont = new TextFont("Arial Narrow");
                    label2.LabelValueVisible = true;
                    label2.TextProperties.Paragraphs[0].DefaultCharacterProperties.FontHeight = 12f;
                    label2.TextProperties.Paragraphs[0].DefaultCharacterProperties.LatinFont = new TextFont("Arial Narrow");
                } else {
                    label1.LabelValueVisible = false;
                    label2.LabelValueVisible = false;
                }
            }
            // The legend, axis and line styling repeats the first chart's settings.
            chart2.ChartLegend.EntryTextProperties[0].Fill.FillType = FillFormatType.Solid;
            chart2.ChartLegend.EntryTextProperties[0].Fill.SolidColor.KnownColor = KnownColors.Black;
            chart2.ChartLegend.EntryTextProperties[0].FontHeight = 14;
            chart2.ChartLegend.EntryTextProperties[0].LatinFont = new TextFont("Arial Unicode MS");
            chart2.ChartLegend.EntryTextProperties[1].Fill.FillType = FillFormatType.Solid;
            chart2.ChartLegend.EntryTextProperties[1].Fill.SolidColor.KnownColor = KnownColors.Black;
            chart2.ChartLegend.EntryTextProperties[1].FontHeight = 14;
            chart2.ChartLegend.EntryTextProperties[1].LatinFont = new TextFont("Arial Unicode MS");
            chart2.ChartLegend.Position = ChartLegendPositionType.Bottom;
            chart2.ChartLegend.Width = 800;
            chart2.ChartLegend.Height = 50;
            chart2.PrimaryCategoryAxis.TextProperties.Paragraphs[0].DefaultCharacterProperties.FontHeight = 10f;
            chart2.PrimaryValueAxis.TextProperties.Paragraphs[0].DefaultCharacterProperties.FontHeight = 10f;
            chart2.Series[0].Line.FillType = FillFormatType.Solid;
            chart2.Series[0].Line.Width = 3;
            chart2.Series[0].Line.SolidFillColor.Color = Color.RoyalBlue;
            chart2.Series[1].Line.FillType = FillFormatType.Solid;
            chart2.Series[1].Line.Width = 3;
            chart2.Series[1].Line.SolidFillColor.Color = Color.RosyBrown;
        }

        /// <summary>
        /// Appends one slide with a four-column summary of investment cost, market value, gain and
        /// CAGR over the client's still-open purchase lots. It also sets pptCurrentValue and
        /// pptCAGR for later slides.
        /// </summary>
        public void slidePortfolioCAGR(string xAppid, int s, string xHeading) {
            DataTable dSum = new DataTable();
            presentationSet1.Slides.Append();
            HeaderFooterSet1(s, xHeading);

            DataSet tempDs = new DataSet();
            string clientIdStr = "fh.appid=@appid ";
            if (appCategory == "A") clientIdStr = "c.appid=@appid ";
            // Each purchase keeps its units minus the units struck against it by FIFO-matched
            // sells, and lots with 0.1 units or fewer are dropped. Cost is those units (or the
            // original units when adjustAmount isn't 1) times the purchase NAV, and value is the
            // same units at the latest NAV. wdays weights each lot's cost by its days held, so
            // avgDays is the cost-weighted average holding period.
            xStr = "  select sum(wdays)/ sum(purCost) as avgDays,sum(purCost) as puchasecost,sum(currVal) marketvalue,sum(currVal)-sum(purCost) as gain, " +
                   "  case when sum(purCost)<= 0  or sum(currVal)  <= 0 or sum(wdays) <= 0 then 0 else " +
                   "  CASE WHEN(sum(wdays)/ sum(purCost))< 365 THEN(((sum(currVal) - sum(purCost)) / sum(purCost)) * 100) * 365 / (sum(wdays) / sum(purCost)) " +
                   "   ELSE 100.00 * (power((sum(currVal)) / sum(purCost), (365 / (sum(wdays) / sum(purCost)))) - 1) end end   as cagr " +
                   " FROM(Select datediff(navLast.navDate, txn.navDate) as days,  " +
                   " (case when adjustAmount = 1 then remainBalUnits * txn.nav else units* txn.nav end)*datediff(navLast.navDate, txn.navDate) as wdays , " +
                   " case when adjustAmount = 1 then remainBalUnits*txn.nav else units* txn.nav end as purCost, " +
                   " case when adjustAmount = 1 then remainBalUnits*navLast.nav else units* navLast.nav end as currVal" + 
                   " FROM( SELECT schid, Ptxn.folioid, Ptxn.units, nav, Ptxn.navDate, adjNav, adjustAmount, " +
                   " SUM(units - IFNULL(strikedUnits, 0)) remainBalUnits FROM purchaseTxns Ptxn LEFT JOIN( SELECT SUM(IFNULL(strikedUnits, 0)) strikedUnits, purchaseid FROM fifo" +
                   " JOIN sellTxns txn on fifo.sellid = txn.sellid JOIN folios on txn.folioid = folios.folioid JOIN clients c On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid " +
                   "  JOIN clients fh ON rh.level98 = fh.uid AND fh.appid WHERE folios.bid = 103139 AND " + clientIdStr +
                   " GROUP BY purchaseid )fifo ON Ptxn.purchaseid = fifo.purchaseid JOIN folios on Ptxn.folioid = folios.folioid JOIN clients c On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid " +
                   "  JOIN clients fh ON rh.level98 = fh.uid AND fh.appid WHERE folios.bid = 103139 AND " + clientIdStr +
                   " GROUP BY  Ptxn.folioid, Ptxn.purchaseid, nav having remainBalUnits > 0.1 ) txn JOIN navLast ON txn.schid = navLast.schid) x ";

            MySqlCommand cmd = new MySqlCommand(xStr, mintCon);
            cmd.CommandTimeout = 0;
            cmd.Parameters.AddWithValue("@appid", xAppid);
            MySqlDataAdapter MySqlda1 = new MySqlDataAdapter(cmd);
            // The connection is closed in finally, so a failed Fill still releases it before the
            // exception propagates.
            mintCon.Open();
            try { MySqlda1.Fill(tempDs); }
            finally { mintCon.Close(); }


            // AppendTable gives four columns and two rows. The tbl[column, row] indexer puts the
            // captions across row 0 and the values across row 1.
            double[] arrColumns = new double[] { 220, 220, 180, 180 };
            double[] arrDtaRows = new double[] { 75, 75};
            ITable tbl = presentationSet1.Slides[s].Shapes.AppendTable(100f, 120f, arrColumns, arrDtaRows);
            tbl.StylePreset = TableStylePreset.None1;
            tbl[0, 0].TextFrame.Text = "Investment value (₹)";
            tbl[1, 0].TextFrame.Text = "Market Value (₹)";
            tbl[2, 0].TextFrame.Text = "Gain" ;
            tbl[3, 0].TextFrame.Text = "CAGR %";

            // The caption row gets a solid green fill with white text, and the value row a pale
            // green fill with black text.
            for (int i = 0; i < 4  ; i++) {
                tbl[i, 0].FillFormat.FillType = FillFormatType.Solid;
                tbl[i, 0].FillFormat.SolidColor.Color = ColorTranslator.FromHtml("#70ad47");
                tbl[i, 0].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                tbl[i, 0].TextFrame.TextRange.Fill.SolidColor.Color = Color.White;

                tbl[i, 1].FillFormat.FillType = FillFormatType.Solid;
                tbl[i, 1].FillFormat.SolidColor.Color = ColorTranslator.FromHtml("#d5e3cf");
                tbl[i, 1].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                tbl[i, 1].TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
            }


            // An aggregate with no GROUP BY returns exactly one row, so this branch runs whenever
            // the query succeeds.
            if (tempDs.Tables[0].Rows.Count > 0) {
                // With no open lots every sum is NULL; it counts as 0.
                foreach (DataColumn c in tempDs.Tables[0].Columns) if (tempDs.Tables[0].Rows[0][c] == DBNull.Value) tempDs.Tables[0].Rows[0][c] = 0;
                pptCurrentValue = Convert.ToDouble(tempDs.Tables[0].Rows[0]["marketvalue"]).ToString();
                pptCAGR = Convert.ToDouble(tempDs.Tables[0].Rows[0]["cagr"]).ToString();
                tbl[0, 1].TextFrame.Text = "(₹)" + Convert.ToDouble(tempDs.Tables[0].Rows[0]["puchasecost"]).ToString("##,##,###");
                tbl[1, 1].TextFrame.Text = "(₹)" + Convert.ToDouble(tempDs.Tables[0].Rows[0]["marketvalue"]).ToString("##,##,###");  
                tbl[2, 1].TextFrame.Text = "(₹)" + Convert.ToDouble(tempDs.Tables[0].Rows[0]["gain"]).ToString("##,##,###");
                // cagr is 0 when cost, value or wdays sums to 0 or less. Below 365 average days it
                // is a simple annualised return: cost 100000, value 105000 and 182.5 days give 5%
                // × 365/182.5 = 10%. From 365 days on it compounds: value 121000 over 730 days
                // gives (1.21^0.5 − 1) × 100 = 10%.
                tbl[3, 1].TextFrame.Text = Convert.ToDouble(tempDs.Tables[0].Rows[0]["cagr"]).ToString("##,##,##0.00") + "%";
                tbl[0, 1].TextFrame.TextRange.LatinFont = new TextFont("Arial Rounded MT Bold");
                tbl[1, 1].TextFrame.TextRange.LatinFont = new TextFont("Arial Rounded MT Bold");
            }

            // Every caption and value cell is centred horizontally and vertically in Arial Rounded
            // MT Bold, including the cells left empty when no row was read.
            for (int i = 0; i < 4; i++) {
                tbl[i, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                tbl[i, 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                tbl[i, 0].TextAnchorType = TextAnchorType.Center;
                tbl[i, 1].TextAnchorType = TextAnchorType.Center;
                tbl[i, 0].TextFrame.TextRange.LatinFont = new TextFont("Arial Rounded MT Bold");
                tbl[i, 1].TextFrame.TextRange.LatinFont = new TextFont("Arial Rounded MT Bold");
            }
        }

        /// <summary>
        /// Appends one slide with a pie chart splitting the client's current holdings into equity,
        /// debt, gold and other. Each slice is labelled with its amount and its share of
        /// pptCurrentValue.
        /// </summary>
        private void slideAssetPieChart(string xAppid, int s, string Heading) {
            presentationSet1.Slides.Append();
            HeaderFooterSet1(s, Heading);

            DataTable dtTemp = new DataTable();
            DataTable dtChart = new DataTable();
            RectangleF myRc = new RectangleF(40, 100, 800, 400);
            // The title is configured but then hidden, so the slide heading from HeaderFooterSet1
            // serves as the caption.
            IChart chart = presentationSet1.Slides[s].Shapes.AppendChart(ChartType.Pie, myRc, false);
            chart.ChartTitle.TextProperties.Text = "";
            chart.ChartTitle.TextProperties.IsCentered = true;
            chart.ChartTitle.Height = 30;
            chart.HasTitle = false;

            string clientIdStr = "fh.appid=@appid ";
            if (appCategory == "A") clientIdStr = "c.appid=@appid ";


            // Each folio's value, balanceUnits times the latest NAV, is split by its scheme's
            // equity, debt, gold and other percentages from schemeDetails, then summed per class.
            // The aggregate always returns one row.
            xStr = "select sum(EquityAmt) as EquityAmt,sum(DebtAmt) as DebtAmt,sum(GoldAmt) as GoldAmt,sum(OtherAmt) as OtherAmt FROM " +
                         "( select balanceUnits*nav * equityPercent / 100 as EquityAmt,balanceUnits* nav*(debtPercent) / 100 as DebtAmt, " +
                         " balanceUnits* nav*(goldPercent) / 100 as GoldAmt,balanceUnits* nav*(otherPercent) / 100 as OtherAmt " +
                         "from folios JOIN clients c On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid " +
                         " JOIN clients fh ON rh.level98 = fh.uid AND fh.appid JOIN schemes on schemes.schid = folios.schid JOIN schemeDetails sd ON schemes.schid = sd.schid " +
                         " JOIN navLast ON folios.schid = navLast.schid WHERE folios.bid = 103139 AND " + clientIdStr+ ")x";

            MySqlCommand cmd = new MySqlCommand(xStr, mintCon);
            cmd.CommandTimeout = 0;
            cmd.Parameters.AddWithValue("@appid", xAppid);
            MySqlDataAdapter MySqlda1 = new MySqlDataAdapter(cmd);
            mintCon.Open();
            try { MySqlda1.Fill(dtTemp); }
            finally { mintCon.Close(); }

            // With no folios every sum is NULL; it counts as 0.
            foreach (DataColumn c in dtTemp.Columns) if (dtTemp.Rows[0][c] == DBNull.Value) dtTemp.Rows[0][c] = 0;
            // All four columns are strings. The rounded Share doubles are stored as text and
            // parsed back when the chart grid is filled.
            dtChart.Columns.Add(new DataColumn("Assets", typeof(string)));
            dtChart.Columns.Add(new DataColumn("Amount", typeof(string)));
            dtChart.Columns.Add(new DataColumn("Share", typeof(string)));
            dtChart.Columns.Add(new DataColumn("MyVal", typeof(string)));
            DataRow dr = dtChart.NewRow();
            dr["Assets"] = "Equity";
            dr["Amount"] = dtTemp.Rows[0]["EquityAmt"].ToString();
            // Share is a class amount as a percentage of the CAGR slide's market value. Equity
            // 60000 against 100000 gives 60. Because that total comes from open purchase lots, the
            // four shares add up to 100 only when it equals the sum of the four amounts. A total
            // of 0 gives Infinity or NaN, since double division does not throw.
            dr["Share"] = Math.Round(Convert.ToDouble(dtTemp.Rows[0]["EquityAmt"]) * 100 / Convert.ToDouble(pptCurrentValue), 2) ;
            dtChart.Rows.Add(dr);

            dr = dtChart.NewRow();
            dr["Assets"] = "Debt";
            dr["Amount"] = dtTemp.Rows[0]["DebtAmt"].ToString();
            dr["Share"] = Math.Round(Convert.ToDouble(dtTemp.Rows[0]["DebtAmt"]) * 100 / Convert.ToDouble(pptCurrentValue), 2);
            dtChart.Rows.Add(dr);

            dr = dtChart.NewRow();
            dr["Assets"] = "Gold";
            dr["Amount"] = dtTemp.Rows[0]["GoldAmt"].ToString();
            dr["Share"] = Math.Round(Convert.ToDouble(dtTemp.Rows[0]["GoldAmt"]) * 100 / Convert.ToDouble(pptCurrentValue), 2);
            dtChart.Rows.Add(dr);

            dr = dtChart.NewRow();
            dr["Assets"] = "Other";
            dr["Amount"] = dtTemp.Rows[0]["OtherAmt"].ToString();
            dr["Share"] = Math.Round(Convert.ToDouble(dtTemp.Rows[0]["OtherAmt"]) * 100 / Convert.ToDouble(pptCurrentValue), 2);
            dtChart.Rows.Add(dr);

            int xCnt = 0;
            // Composes each slice's legend text, for example "Equity -  Rs. 60,000 [60 %]". A zero
            // amount formats as empty text.
            foreach (DataRow myDataRow in dtChart.Rows) {
                dtChart.Rows[xCnt]["MyVal"] = dtChart.Rows[xCnt]["Assets"]?.ToString() + " -  Rs. " + Convert.ToDouble(dtChart.Rows[xCnt]["Amount"]).ToString("##,###") + " [" + dtChart.Rows[xCnt]["Share"]?.ToString() + " %]";
                xCnt = xCnt + 1;
            }

            // Grid columns: A holds the class, B the amount (with an empty header, so the series
            // name is blank), C the share and D the composed label.
            chart.ChartData[0, 0].Text = "Asset";
            chart.ChartData[0, 1].Text = "";
            chart.ChartData[0, 2].Text = "Share";
            chart.ChartData[0, 3].Text = "MyVal";

            for (int r = 0; r < dtChart.Rows.Count; r++) {
                chart.ChartData[r + 1, 0].Value = dtChart.Rows[r]["Assets"].ToString();
                chart.ChartData[r + 1, 1].Value = Convert.ToDouble(dtChart.Rows[r]["Amount"]);
                chart.ChartData[r + 1, 2].Value = Convert.ToDouble(dtChart.Rows[r]["Share"]);
                chart.ChartData[r + 1, 3].Value = dtChart.Rows[r]["MyVal"].ToString();
            }

            // The slices take their values from Share in C2:C5, and their category names from the
            // composed labels in D2:D5, so the legend carries the numbers.
            chart.Series.SeriesLabel = chart.ChartData["B1", "B1"];
            chart.Categories.CategoryLabels = chart.ChartData["D2", "D5"];
            chart.Series[0].Values = chart.ChartData["C2", "C5"];

            // One data point is added per slice index, one for each of the four values in C2:C5.
            for (int i = 0; i < chart.Series[0].Values.Count; i++) {
                ChartDataPoint point = new ChartDataPoint(chart.Series[0]);
                point.Index = i;
                chart.Series[0].DataPoints.Add(point);
            }
            // The value and percent labels on the slices are switched off, because the legend text
            // already shows both figures.
            chart.Series[0].DataLabels.LabelValueVisible = false;
            chart.Series[0].DataLabels.PercentValueVisible = false;
            chart.ChartStyle = ChartStyle.Style4;
        }
    }
}

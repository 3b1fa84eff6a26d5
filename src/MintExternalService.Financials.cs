/*
 * Builds four financial slides in the shared presentation for one application id: an equity
 * market-cap pie, a top-ten holdings table, a top-ten sector column chart and a top-ten fund-house
 * column chart. Each method follows the same path. It appends a slide and adds its header and
 * footer, then fills a DataTable from one MySQL query on the shared connection, then draws a Spire
 * chart or table on slide s. The methods share the fields presentationSet1, mintCon, xStr,
 * appCategory and pptCurrentValue. The caller must pass an s that indexes the slide the method has
 * just appended.
 */
using System;
using System.Data;
using System.Drawing;
using MySql.Data.MySqlClient;
using Spire.Presentation;

namespace MintES
{
    public partial class MintExternalService : IMintExternalService
    {
        #region " Financials "

        /// <summary>
        /// Adds a pie chart splitting the value of the matching folios into large, mid and small
        /// cap, each as a percentage of pptCurrentValue.
        /// </summary>
        public void slideEquityExposures(string xAppid, int s, string xHeading)
        {
            // Holds the single aggregate row that the query returns, with the columns LargeCap,
            // MidCap and SmallCap.
            DataTable dtAssetAllocation = new DataTable();

            // Appends the slide first, so that Slides[s] and HeaderFooterSet1 have a slide to work
            // on.
            presentationSet1.Slides.Append();
            HeaderFooterSet1(s, xHeading);

            // When appCategory is "A", only folios whose own client has this appid are counted.
            // Otherwise the appid is matched on the level-98 client in reportingHierarchies, so
            // every level-100 client under it is counted.
            string strAppid = "fh.appid=@appid ";
            if (appCategory == "A") strAppid = "c.appid=@appid ";


            // pptCurrentValue is written into the SQL text as the divisor, so each sum becomes a
            // percentage of it. Example: 100 units at a nav of 50 with largeCap 60 gives
            // 100*50*60/100 = 3000 in the inner select, and with pptCurrentValue 10000 the outer
            // select gives 30. The query has no GROUP BY, so it always returns exactly one row,
            // and Rows[0] below relies on that.
            xStr = "select sum(largeCap)*100/"+ pptCurrentValue + " as LargeCap,sum(midCap)* 100 / "+ pptCurrentValue + " as MidCap,sum(smallCap)* 100 / "+ pptCurrentValue + " as SmallCap  FROM " +
                                "(" +
                                "select(balanceUnits * nav * largeCap / 100) as largeCap" +
                                ",(balanceUnits* nav * midCap / 100) as midCap " +
                                " ,(balanceUnits* nav * smallCap / 100) as smallCap" +
                                " from folios JOIN clients c On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid " +
                                "  JOIN clients fh ON rh.level98 = fh.uid AND fh.appid JOIN schemes ON schemes.schid = folios.schid JOIN factSheets ON schemes.fsid= factSheets.fsid" +
                                " JOIN navLast ON folios.schid = navLast.schid WHERE folios.bid = 103139  AND " + strAppid +
                                ")x ";

            // Only appid is a bound parameter. The bid value and pptCurrentValue are part of the
            // command text.
            MySqlCommand sqlCommand = new MySqlCommand(xStr, mintCon);
            sqlCommand.Parameters.AddWithValue("@appid", xAppid);
            // A CommandTimeout of 0 lets the query run with no time limit.
            sqlCommand.CommandTimeout = 0;
            MySqlDataAdapter sqlDA = new MySqlDataAdapter(sqlCommand);
            // The connection is opened just for this Fill and is closed in the finally block even
            // when Fill throws, so the next slide method can open it again.
            mintCon.Open();
            try { sqlDA.Fill(dtAssetAllocation); }
            finally { mintCon.Close(); }

            // With no folios, or no fact sheets, a sum is NULL; it counts as 0.
            foreach (DataColumn c in dtAssetAllocation.Columns) if (dtAssetAllocation.Rows[0][c] == DBNull.Value) dtAssetAllocation.Rows[0][c] = 0;
            // Sets the chart's position and size on the slide, in points.
            RectangleF rect = new RectangleF(40, 100, 800, 400);
            
            
            //Set global properties\

            var chart = presentationSet1.Slides[s].Shapes.AppendChart(Spire.Presentation.Charts.ChartType.Pie, rect, false);
            // The title is set and centred before HasTitle is turned on.
            chart.ChartTitle.TextProperties.Text = "Equity Market Cap Exposures";
            chart.ChartTitle.TextProperties.IsCentered = true;
            chart.ChartTitle.Height = 30;
            chart.HasTitle = true;

            

            //Add data by cell reference      

            ////Add series name                
            chart.ChartData[0, 0].Text = "Asset";
            // The sheet has four columns. A holds the plain name, B and C hold the raw percentage,
            // and D holds a caption that includes the percentage.
            chart.ChartData[0, 1].Text = "";
            //Add series values    
            chart.ChartData[0, 2].Text = "Share";
            // Column D supplies the category labels below, so each slice is named with its own
            // number.
            chart.ChartData[0, 3].Text = "MyVal";

            // Rows 1 to 3 of the sheet become the three pie slices, in the order large, mid,
            // small.
            chart.ChartData[1, 0].Value = "Large Cap";
            chart.ChartData[1, 1].Value = Convert.ToDouble(dtAssetAllocation.Rows[0]["LargeCap"]);
            chart.ChartData[1, 2].Value = Convert.ToDouble(dtAssetAllocation.Rows[0]["LargeCap"]);
            // Formats the percentage with two decimals, for example 30 becomes "Large Cap : 30.00
            // %".
            chart.ChartData[1, 3].Value = "Large Cap : " + Convert.ToDouble(dtAssetAllocation.Rows[0]["LargeCap"]).ToString("#0.00") + " %";

            chart.ChartData[2, 0].Value = "Mid Cap";
            chart.ChartData[2, 1].Value = Convert.ToDouble(dtAssetAllocation.Rows[0]["MidCap"]);
            chart.ChartData[2, 2].Value = Convert.ToDouble(dtAssetAllocation.Rows[0]["MidCap"]);
            chart.ChartData[2, 3].Value = "Mid Cap : " + Convert.ToDouble(dtAssetAllocation.Rows[0]["MidCap"]).ToString("#0.00") + " %";

            chart.ChartData[3, 0].Value = "Small Cap";
            chart.ChartData[3, 1].Value = Convert.ToDouble(dtAssetAllocation.Rows[0]["SmallCap"]);
            chart.ChartData[3, 2].Value = Convert.ToDouble(dtAssetAllocation.Rows[0]["SmallCap"]);
            chart.ChartData[3, 3].Value = "Small Cap : " + Convert.ToDouble(dtAssetAllocation.Rows[0]["SmallCap"]).ToString("#0.00") + " %";

            ////Set chart data range                  
            chart.Series.SeriesLabel = chart.ChartData["B1", "B1"];
            // D2 to D4 are the three captions written above, so the legend shows each slice with
            // its percentage.
            chart.Categories.CategoryLabels = chart.ChartData["D2", "D4"];
            // C2 to C4 drive the slice sizes, so they must stay in the same rows as the captions
            // in D.
            chart.Series[0].Values = chart.ChartData["C2", "C4"];

            // Adds one data point per value, with indexes 0 to 2, so that each slice exists as a
            // separate point in the series.
            for (int index = 0; index < chart.Series[0].Values.Count; index++)
            {
                Spire.Presentation.Charts.ChartDataPoint dataPoint = new Spire.Presentation.Charts.ChartDataPoint(chart.Series[0]);
                dataPoint.Index = index;
                chart.Series[0].DataPoints.Add(dataPoint);
            }
            //Set datalabel visibility             
            chart.Series[0].DataLabels.LabelValueVisible = false;
            // Value and percent labels are hidden because the category text in column D already
            // shows the figure.
            chart.Series[0].DataLabels.PercentValueVisible = false;

            //Set the style for the chart
            chart.ChartStyle = Spire.Presentation.Charts.ChartStyle.Style18;
        }
        /// <summary>
        /// Adds a four-column table of the ten largest holdings by amount across the matching
        /// folios, with a running total row at the bottom.
        /// </summary>
        public void slideTopStocks(string xAppid, int s, string xHeading)
        {
            DataTable dtTopStocks = new DataTable();

            presentationSet1.Slides.Append();
            HeaderFooterSet1(s, xHeading);

            // Uses the same appid filter choice as the other slides: the client's own appid for
            // category "A", and the level-98 client in the hierarchy otherwise.
            string strAppid = "fh.appid=@appid ";
            if (appCategory == "A") strAppid = "c.appid=@appid ";


            // Each folio's value is split across its scheme's holdings by netAsset percent and
            // then summed per holding. Sorting on column 2 (amount) in descending order with limit
            // 10 keeps the ten largest. The per column is the amount as a percentage of
            // pptCurrentValue.
            xStr = " select holdings, sum(Amount) as amount,sum(Amount) * 100 / "+ pptCurrentValue + " as per FROM(select holdings, (balanceUnits * nav * netAsset / 100) as Amount  from folios JOIN clients c"+
                                     " On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid   JOIN clients fh ON rh.level98 = fh.uid AND fh.appid JOIN schemes on schemes.schid = folios.schid "+
                                     " JOIN schemeHolding ON schemes.fsid = schemeHolding.fsid JOIN navLast ON folios.schid = navLast.schid WHERE folios.bid = 103139 AND "+ strAppid +")x "+
                                     " GROUP BY holdings order by 2 desc limit 10";

            MySqlCommand sqlCommand = new MySqlCommand(xStr, mintCon);
            sqlCommand.Parameters.AddWithValue("@appid", xAppid);
            sqlCommand.CommandTimeout = 0;
            MySqlDataAdapter sqlDA = new MySqlDataAdapter(sqlCommand);
            mintCon.Open();
            try { sqlDA.Fill(dtTopStocks); }
            finally { mintCon.Close(); }

            // These are the widths of the four columns: serial number, stock name, allocation and
            // amount.
            double[] columnWidths = new double[] { 60, 450, 140, 150 };
            // Twelve rows allow for one header row, at most ten data rows (from limit 10) and one
            // total row.
            double[] rowHeights = new double[] { 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25, 25 };

            // Spire table cells are addressed as table[column, row]. So table[c, 0] is the header
            // row and table[c, i] is data row i.
            ITable table = presentationSet1.Slides[s].Shapes.AppendTable(100, 120, columnWidths, rowHeights);
            table.StylePreset = TableStylePreset.NoStyleTableGrid;
            // y counts the data rows for the serial-number column. It moves in step with i, so the
            // numbers run from 1 up to the number of holdings.
            int y = 0;

            // Row 0 is the header, styled with a green fill and white text.
            table[0, 0].TextFrame.Text = "SNo";
            table[1, 0].TextFrame.Text = "Name Of The Stock";
            table[2, 0].TextFrame.Text = "Allocation %";
            table[3, 0].TextFrame.Text = "Amount Rs.";



            //Set the Style         

            table[0, 0].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[0, 0].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
            table[0, 0].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[0, 0].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;

            table[1, 0].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[1, 0].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
            table[1, 0].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[1, 0].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;

            table[2, 0].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[2, 0].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
            table[2, 0].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[2, 0].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;

            table[3, 0].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[3, 0].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
            table[3, 0].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[3, 0].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;

        

            table[0, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
            table[1, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
            table[2, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
            table[3, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;


            table[0, 0].TextAnchorType = TextAnchorType.Top;
            table[1, 0].TextAnchorType = TextAnchorType.Top;
            table[2, 0].TextAnchorType = TextAnchorType.Top;
            // Unlike the other header cells, the amount header is anchored to the middle.
            table[3, 0].TextAnchorType = TextAnchorType.Middle;

            // i is the next table row to write. It starts at 1 because row 0 holds the header.
            var i = 1;
            // The totals add up only the rows returned, so when more than ten holdings exist,
            // totper can be below 100.
            double totper = 0;
            double totVal = 0;
            foreach (DataRow dr in dtTopStocks.Rows)
            {
                y = y + 1;
                table[0, i].TextFrame.Text = y.ToString();
                table[1, i].TextFrame.Text = (dr["Holdings"]).ToString();
                // Shows the percentage with two decimals and a percent sign.
                table[2, i].TextFrame.Text = Convert.ToDouble(dr["per"]).ToString("##,##,##0.00") + "%";
                // The amount is shown with no decimals. Because the format has only "#" digits, an
                // amount of 0 shows as empty text.
                table[3, i].TextFrame.Text = Convert.ToDouble(dr["amount"]).ToString("##,##,###");
                totper = totper + Convert.ToDouble(dr["per"]);
                totVal = totVal + Convert.ToDouble(dr["amount"]);

                table[0, i].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                table[1, i].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                table[2, i].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                // Amounts are right-aligned. The other three columns are centred.
                table[3, i].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;

                table[0, i].TextAnchorType = TextAnchorType.Top;
                table[1, i].TextAnchorType = TextAnchorType.Top;
                table[2, i].TextAnchorType = TextAnchorType.Top;
                table[3, i].TextAnchorType = TextAnchorType.Top;



                // Data rows get a light green fill with black text, which sets them apart from the
                // green header and total rows.
                table[0, i].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[0, i].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#d5e3cf");
                table[0, i].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[0, i].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.Black;

                table[1, i].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[1, i].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#d5e3cf");
                table[1, i].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[1, i].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.Black;

                table[2, i].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[2, i].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#d5e3cf");
                table[2, i].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[2, i].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.Black;

                table[3, i].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[3, i].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#d5e3cf");
                table[3, i].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                table[3, i].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.Black;

            
                // After the loop, i is one past the last data row. The total row goes there, and
                // any rows below it stay empty.
                i++;
            }


            table[0, i].TextFrame.Text = "";
            table[1, i].TextFrame.Text = "Total";
            // The totals use the same formats as the data rows, so the figures line up.
            table[2, i].TextFrame.Text = totper.ToString("##,##,##0.00") + "%";
            table[3, i].TextFrame.Text = totVal.ToString("##,##,###");



            // The total row uses the same green fill and white text as the header.
            table[0, i].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[0, i].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
            table[0, i].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[0, i].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;

            table[1, i].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[1, i].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
            table[1, i].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[1, i].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;

            table[2, i].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[2, i].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
            table[2, i].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[2, i].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;

            table[3, i].FillFormat.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[3, i].FillFormat.SolidColor.Color = System.Drawing.ColorTranslator.FromHtml("#70ad47");
            table[3, i].TextFrame.TextRange.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
            table[3, i].TextFrame.TextRange.Fill.SolidColor.Color = System.Drawing.Color.White;

            table[0, i].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
            table[1, i].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
            table[2, i].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
            table[3, i].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;

            table[0, i].TextAnchorType = TextAnchorType.Top;
            table[1, i].TextAnchorType = TextAnchorType.Top;
            table[2, i].TextAnchorType = TextAnchorType.Top;
            table[3, i].TextAnchorType = TextAnchorType.Middle;

        }
        /// <summary>
        /// Adds a 3D clustered column chart of the ten largest sectors, each bar showing that
        /// sector's amount as a percentage of pptCurrentValue.
        /// </summary>
        public void slideTopSectors(string xAppid, int s, string xHeading)
        {
            // Holds up to ten rows with the columns sectorRating, amount and per, ordered from the
            // largest amount down.
            System.Data.DataTable dttopsectors = new System.Data.DataTable();

            presentationSet1.Slides.Append();
            HeaderFooterSet1(s, xHeading);

            // The client's own appid is used for category "A". Otherwise the appid of the level-98
            // client above it in the hierarchy is used.
            string strAppid = "fh.appid=@appid ";
            if (appCategory == "A") strAppid = "c.appid=@appid ";


            // Each folio's value is split by netAsset percent across its scheme's sector ratings
            // and then summed per sector. The ten largest are kept, and per is the sum as a
            // percentage of pptCurrentValue.
            xStr = " select sectorRating, sum(Amount) as amount,sum(Amount) * 100 / " + pptCurrentValue + " as per FROM(select sectorRating, (balanceUnits * nav * netAsset / 100) as Amount from folios JOIN clients c" +
                                     " On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid   JOIN clients fh ON rh.level98 = fh.uid AND fh.appid JOIN schemes on schemes.schid = folios.schid " +
                                     " JOIN schemeSectorRating ON schemes.fsid = schemeSectorRating.fsid JOIN navLast ON folios.schid = navLast.schid WHERE folios.bid = 103139 AND " + strAppid + ")x " +
                                     " GROUP BY sectorRating order by 2 desc limit 10";

            MySqlCommand sqlCommand = new MySqlCommand(xStr, mintCon);
            sqlCommand.Parameters.AddWithValue("@appid", xAppid);
            sqlCommand.CommandTimeout = 0;
            MySqlDataAdapter sqlDA = new MySqlDataAdapter(sqlCommand);
            mintCon.Open();
            try { sqlDA.Fill(dttopsectors); }
            finally { mintCon.Close(); }

            // This chart is wider than the pie on the market-cap slide, at 900 points against 800.
            RectangleF rect = new RectangleF(40, 100, 900, 400);

            //Set global properties\

            var chart = presentationSet1.Slides[s].Shapes.AppendChart(Spire.Presentation.Charts.ChartType.Column3DClustered, rect, false);
            // The title is cleared and turned off, so the slide heading from HeaderFooterSet1 is
            // the only caption.
            chart.ChartTitle.TextProperties.Text = "";
            chart.ChartTitle.TextProperties.IsCentered = true;
            chart.ChartTitle.Height = 30;
            chart.HasTitle = false;

            //Add data by cell reference      

            ////Add series name                
            chart.ChartData[0, 0].Text = "";
            chart.ChartData[0, 1].Text = "";
            //Add series values    

            int a = 1;
            // Writes each sector to sheet row a, with its name in column A and its percentage in
            // column B. Sheet row 0 is left as the blank header.
            foreach (System.Data.DataRow dw in dttopsectors.Rows)
            {
                chart.ChartData[a, 0].Value = dw["sectorrating"].ToString();
                chart.ChartData[a, 1].Value = Convert.ToDouble(dw["per"]);
                a++;
            }

            ////Set chart data range                  
            chart.Series.SeriesLabel = chart.ChartData["A1", "A1"];
            // After the loop a is the last data row number in the sheet, so the ranges cover the
            // sectors that came back.
            chart.Categories.CategoryLabels = chart.ChartData["A2", "A" + a.ToString()];
            chart.Series[0].Values = chart.ChartData["B2", "B" + a.ToString()];

            // a is reset to 0 because data labels and data points are indexed from zero, one per
            // sector.
            a = 0;
            foreach (System.Data.DataRow dw in dttopsectors.Rows)
            {
                // Adds one label per sector. Indexing DataLabels[a] relies on the new chart's
                // label collection growing by one on each pass, so index a is the label just
                // added.
                Spire.Presentation.Charts.ChartDataLabel dataLabel = chart.Series[0].DataLabels.Add();
                dataLabel.LabelValueVisible = true;
                chart.Series[0].DataLabels[a].HasDataSource = false;
                // The number format shows two decimals followed by a literal percent sign, because
                // the backslash escapes the %.
                chart.Series[0].DataLabels[a].NumberFormat = "0#.00\\%";
                chart.Series[0].DataLabels[a].Position = Spire.Presentation.Charts.ChartDataLabelPosition.OutsideEnd;
                chart.Series[0].DataLabels[a].TextProperties.Paragraphs[0].DefaultCharacterProperties.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                chart.Series[0].DataLabels[a].TextProperties.Paragraphs[0].DefaultCharacterProperties.Fill.SolidColor.KnownColor = Spire.Presentation.KnownColors.Black;
                chart.Series[0].DataLabels[a].TextProperties.Paragraphs[0].DefaultCharacterProperties.FontHeight = 12;


                // Each bar gets its own data point with a solid CadetBlue fill, so every column
                // has the same colour.
                Spire.Presentation.Charts.ChartDataPoint dataPoint = new Spire.Presentation.Charts.ChartDataPoint(chart.Series[0]);
                dataPoint.Index = a;
                dataPoint.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                dataPoint.Fill.SolidColor.KnownColor = Spire.Presentation.KnownColors.CadetBlue;
                chart.Series[0].DataPoints.Add(dataPoint);



                a++;
            }

            // Removes the legend entry for the only series, which has a blank name.
            chart.ChartLegend.DeleteEntry(0);

            
        }
        /// <summary>
        /// Adds a 3D clustered column chart of the ten largest fund houses by value. Each bar shows
        /// that fund house's share of the total of the bars shown.
        /// </summary>
        public void slideAMCAllocation(string xAppid, int s, string xHeading)
        {
            System.Data.DataTable dtamc = new System.Data.DataTable();

            presentationSet1.Slides.Append();
            HeaderFooterSet1(s, xHeading);

            // This filter follows the same rule as the other slides, choosing between the client's
            // own appid and the level-98 client's appid.
            string strAppid = "fh.appid=@appid ";
            if (appCategory == "A") strAppid = "c.appid=@appid ";

            // Value here is balanceUnits times nav, with no netAsset split, summed per fund name
            // and cut to the ten largest. The share column starts as a 0.00 placeholder and is
            // filled in below.
            xStr = "select name, sum(Amount) as AUM,0.00 as share FROM(select funds.name, (balanceUnits * nav) as Amount  from folios JOIN clients c" +
                " On folios.appid = c.appid join reportingHierarchies rh ON rh.level100 = c.uid   JOIN clients fh ON rh.level98 = fh.uid AND fh.appid JOIN schemes on schemes.schid = folios.schid" +
                " JOIN funds ON schemes.fundid = funds.fundid JOIN navLast ON folios.schid = navLast.schid WHERE folios.bid = 103139 AND " + strAppid + ")x " +
                " GROUP BY name order by 2 desc limit 10";

            MySqlCommand sqlCommand = new MySqlCommand(xStr, mintCon);
            sqlCommand.Parameters.AddWithValue("@appid", xAppid);
            sqlCommand.CommandTimeout = 0;
            MySqlDataAdapter sqlDA = new MySqlDataAdapter(sqlCommand);
            mintCon.Open();
            try { sqlDA.Fill(dtamc); }
            finally { mintCon.Close(); }

            // totaum is the sum of AUM over the returned rows only. So the shares on this slide
            // are relative to the top ten and together come to about 100, unlike the other slides,
            // which divide by pptCurrentValue.
            Decimal totaum;
            totaum = 0;

            // The total must be complete before the second loop, because each share divides by it.
            foreach(DataRow dw in dtamc.Rows)
            {
                totaum = totaum + Convert.ToDecimal(dw["AUM"]);
            }

            foreach (DataRow dw in dtamc.Rows)
            {
                // Example: AUMs of 300 and 700 give a total of 1000, so the shares are 30.00 and
                // 70.00.
                dw["share"]= (Convert.ToDecimal(dw["AUM"]) * 100 / totaum).ToString("##.00");
                // Adds the share to the name in brackets, for example "X [30.00]", so the axis
                // label also carries the figure.
                dw["name"] = dw["name"].ToString() + " [" + (Convert.ToDecimal(dw["AUM"]) * 100 / totaum).ToString("##.00") + "]";
            }

            // Uses the same 900 by 400 area as the sector chart.
            RectangleF rect = new RectangleF(40, 100, 900, 400);

            //Set global properties\

            var chart = presentationSet1.Slides[s].Shapes.AppendChart(Spire.Presentation.Charts.ChartType.Column3DClustered, rect, false);
            chart.ChartTitle.TextProperties.Text = "";
            chart.ChartTitle.TextProperties.IsCentered = true;
            chart.ChartTitle.Height = 30;
            chart.HasTitle = true;

            //Add data by cell reference      

            ////Add series name                
            chart.ChartData[0, 0].Text = "";
            chart.ChartData[0, 1].Text = "";
            //Add series values    

            int a = 1;
            // Fills sheet rows from 1 down with the bracketed name in column A and the numeric
            // share in column B.
            foreach (System.Data.DataRow dw in dtamc.Rows)
            {
                chart.ChartData[a, 0].Value = dw["name"].ToString();
                chart.ChartData[a, 1].Value = Convert.ToDouble(dw["share"]);
                a++;
            }

            ////Set chart data range                  
            chart.Series.SeriesLabel = chart.ChartData["A1", "A1"];
            // After the loop, a is the last data row written, so A2 to A(a) and B2 to B(a) cover
            // exactly the funds returned.
            chart.Categories.CategoryLabels = chart.ChartData["A2", "A"+ a.ToString()] ;
            chart.Series[0].Values = chart.ChartData["B2", "B" + a.ToString()];

            // Labels and data points are zero-based, so a starts again from 0.
            a = 0;
            foreach (System.Data.DataRow dw in dtamc.Rows)
            {
                // As on the sector slide, DataLabels[a] is the label just added on this pass.
                Spire.Presentation.Charts.ChartDataLabel dataLabel = chart.Series[0].DataLabels.Add();
                dataLabel.LabelValueVisible = true;
                chart.Series[0].DataLabels[a].HasDataSource = false;
                // Shows each share with two decimals and a literal percent sign.
                chart.Series[0].DataLabels[a].NumberFormat = "0#.00\\%";
                chart.Series[0].DataLabels[a].Position = Spire.Presentation.Charts.ChartDataLabelPosition.OutsideEnd;
                chart.Series[0].DataLabels[a].TextProperties.Paragraphs[0].DefaultCharacterProperties.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                chart.Series[0].DataLabels[a].TextProperties.Paragraphs[0].DefaultCharacterProperties.Fill.SolidColor.KnownColor = Spire.Presentation.KnownColors.Black;
                chart.Series[0].DataLabels[a].TextProperties.Paragraphs[0].DefaultCharacterProperties.FontHeight = 12;


                // Each data point gets one solid CadetBlue fill, so all the bars match.
                Spire.Presentation.Charts.ChartDataPoint dataPoint = new Spire.Presentation.Charts.ChartDataPoint(chart.Series[0]);
                dataPoint.Index = a;
                dataPoint.Fill.FillType = Spire.Presentation.Drawing.FillFormatType.Solid;
                dataPoint.Fill.SolidColor.KnownColor = Spire.Presentation.KnownColors.CadetBlue;
                chart.Series[0].DataPoints.Add(dataPoint);



                a++;
            }

            // Drops the legend entry for the unnamed single series.
            chart.ChartLegend.DeleteEntry(0);

            // Turning off automatic spacing and setting the spacing to 1 makes every fund name
            // appear under its bar, instead of the chart skipping labels when they crowd.
            chart.PrimaryCategoryAxis.IsAutomaticTickLabelSpacing = false;
            chart.PrimaryCategoryAxis.TickLabelSpacing = 1;
            // A fixed 12-point font keeps the long bracketed names the same size as the data
            // labels.
            chart.PrimaryCategoryAxis.TextProperties.Paragraphs[0].DefaultCharacterProperties.FontHeight = 12;

        }
        #endregion       
    }
}

/*
 * Builds presentation slides that list the folios holding a positive unit balance for one
 * applicant id, split into four pages of at most 25 rows each. slideFolioDetails runs the same
 * parameterised select four times, with OFFSET 0, 25, 50 and 75. Each run fills a DataTable over
 * the shared mintCon connection, which it opens and closes around every fill. The first page
 * always gets a slide at index s, with its header drawn by HeaderFooterSet1. Each later page gets
 * a slide only when its query returns rows, and that slide is numbered by advancing the shared
 * nSlideNo counter. Every page draws the same eight-column table, and one serial-number counter
 * runs on across all pages.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using Spire.Presentation;
using System.Drawing;
using Spire.Presentation.Drawing;

namespace MintES
{
    public partial class MintExternalService : IMintExternalService
    {
        /// <summary>
        /// The table is always written to Slides[s], so s must be the index that the next appended
        /// slide will take. Continuation slides are placed at nSlideNo + 1, + 2 and + 3, so they
        /// follow the first slide only if nSlideNo equals s on entry. xHeading titles the first
        /// slide, and later slides get it with " Continue..." appended. On return, nSlideNo holds
        /// the index of the last continuation slide added, or is unchanged if none was added. No
        /// query here reads past the 100th row of the ordered result.
        /// </summary>
        public void slideFolioDetails(string xAppid, int s, string xHeading)
        {
            // This table is replaced with a new DataTable before each later query, so rows from
            // one page never carry into the next.
            DataTable dtTran = new DataTable();
            // By default, rows are tied to the client found at hierarchy level98 above the folio's
            // client. appCategory "A" switches the filter to the folio's own client. Both forms
            // bind the same @appid parameter, so only the compared column changes.
            String appcond = "fh.appid=@appid ";
            if (appCategory == "A") appcond = "c.appid=@appid ";
            // Exactly eight columns are selected, and the widths and captions below index columns
            // 0 to 7, so any column change here needs matching edits on all four pages. srNo is an
            // empty placeholder that the fill loop overwrites. The account number keeps only its
            // last five characters: a 12-character value 123456789012 becomes seven x's followed
            // by 89012. For values of five characters or fewer, MySQL REPEAT with a count below 1
            // yields an empty string, so the value appears whole.
            xStr = "select '' as srNo,appname as org_inv_name,f.folioNo,s.name as scheme,fd.bankName,concat(REPEAT('x',LENGTH(accountNo)-5),right(accountNo,5)) as ac_no,ifsc,nom1Name as nominee";
            xStr += " from ";
            xStr += " folios f ";
            xStr += " JOIN clients c On f.appid = c.appid ";
            // Each folio's client is matched at level100 of a hierarchy row, which links it to the
            // client recorded at level98, aliased fh.
            xStr += " join reportingHierarchies rh ON rh.level100 = c.uid  "; 
            xStr += " JOIN clients fh ON rh.level98 = fh.uid AND fh.appid ";
            xStr += " Join folioDetails fd on f.folioid = fd.folioid";
            xStr += " JOIN schemes s ON s.schid = f.schid";
            // The branch id is fixed in the query text, and the balanceUnits > 0 test keeps only
            // folios that still hold units.
            xStr += " WHERE f.bid = 103139 AND " + appcond + " AND balanceUnits> 0 " ;
            // Each page is a separate query with a fixed LIMIT and OFFSET. The four queries must
            // keep the same joins, filter and order, or rows can repeat or go missing between
            // slides. The folio id orders the folios of one applicant name the same way in each.
            xStr += "order by appname, f.folioid  limit 25 OFFSET 0 ";


            // @appid is bound as a parameter rather than concatenated, in the same way in all four
            // page queries.
            MySqlCommand cmd = new MySqlCommand(xStr, mintCon);
            cmd.Parameters.AddWithValue("@appid", xAppid);
            // A value of 0 removes the command timeout, so a slow query blocks until MySQL
            // returns.
            cmd.CommandTimeout = 0;
            MySqlDataAdapter adp = new MySqlDataAdapter(cmd);
            // The connection is opened just for this fill and closed in finally, so it is closed
            // before the slide is built and before the next page opens it again. An exception from
            // Fill still propagates after the close.
            mintCon.Open();
            try { adp.Fill(dtTran); }
            finally { mintCon.Close(); }

            //Create a blank slide.
            presentationSet1.Slides.Append();
            // The first page's slide is appended even when the query found no rows, which leaves a
            // header-only table. HeaderFooterSet1 and the table below both assume the new slide
            // sits at index s.
            HeaderFooterSet1(s, xHeading);

            //Insert the table.
            double[] widths = new double[dtTran.Columns.Count];
            // There is one height per data row plus one for the header. With 25 rows that gives 26
            // rows of 20 points, 520 points in all starting at y = 80, so the table ends at y =
            // 600.
            double[] heights = new double[dtTran.Rows.Count + 1];
            // The widths are in points and sum to 970 (40+150+75+250+130+90+85+150), so with x =
            // 20 the right edge falls at 990. Assigning index 7 needs the query to return at least
            // eight columns; with fewer, the array is shorter and this throws
            // IndexOutOfRangeException.
            widths[0] = 40;
            widths[1] = 150;
            widths[2] = 75;
            widths[3] = 250;
            widths[4] = 130;
            widths[5] = 90;
            widths[6] = 85;
            widths[7] = 150;

            // This counter runs across all four pages. When every earlier page is full, page two
            // starts at 26, page three at 51 and page four at 76.
            int srNo = 0;

            for (int row = 0; row < heights.Length; row++)
            {
                heights[row] = 20;
            }
            // The table is placed at x = 20, y = 80 on slide s, using the widths and heights
            // computed above.
            ITable table = presentationSet1.Slides[s].Shapes.AppendTable(20, 80, widths, heights);

            // Cells are addressed as table[column, row], with row 0 as the header. The captions
            // follow the order of the selected columns, so each caption must move with its column.
            table[0, 0].TextFrame.Text = "SNo";
            table[1, 0].TextFrame.Text = "Applicant Name";
            table[2, 0].TextFrame.Text = "Folio";
            table[3, 0].TextFrame.Text = "Schemes";
            table[4, 0].TextFrame.Text = "Bank";
            table[5, 0].TextFrame.Text = "A/C No";
            table[6, 0].TextFrame.Text = "IFSC";
            table[7, 0].TextFrame.Text = "Nominee";

            //Loop through the columns


            for (int colCount = 0; colCount < dtTran.Columns.Count; colCount++)
            {

                //Set the color of the cell
                table[colCount, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;


                // Header cells get a solid fill, parsed from an HTML hex string, and white
                // 12-point text. Body cells below use their own fill with black 9-point Arial
                // text.
                table[colCount, 0].FillFormat.FillType = FillFormatType.Solid;
                table[colCount, 0].FillFormat.SolidColor.Color = ColorTranslator.FromHtml("#70ad47");

                table[colCount, 0].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                table[colCount, 0].TextFrame.TextRange.Fill.SolidColor.Color = Color.White;
                table[colCount, 0].TextFrame.TextRange.FontHeight =12;
            }
            //Loop through the rows


            for (int rCount = 0; rCount < dtTran.Rows.Count; rCount++)
            {
                // The counter is incremented before it is written, so numbering starts at 1 rather
                // than 0.
                srNo++;
                for (int cCount = 0; cCount < dtTran.Columns.Count; cCount++)
                {

                    //Fill the table with datatable values
                    if (cCount == 0)
                    {
                        // Column 0 shows the running counter instead of the empty srNo value from
                        // the query. The rCount + 1 offset skips the header row.
                        table[cCount, rCount + 1].TextFrame.Text = srNo.ToString();
                    }
                    else
                    {
                        // DBNull values turn into empty strings through ToString, so a missing
                        // nominee or IFSC shows as a blank cell.
                        table[cCount, rCount + 1].TextFrame.Text = dtTran.Rows[rCount][cCount].ToString();
                    }
                    // This sets the font on the first text run of the cell just written, so the
                    // Text assignment above must happen first.
                    table[cCount, rCount + 1].TextFrame.Paragraphs[0].TextRanges[0].LatinFont = new TextFont("Arial");


                    // Every body cell is set to Left here; the pass after these loops switches
                    // column 0 to centred.
                    table[cCount, rCount + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    table[cCount, rCount + 1].FillFormat.FillType = FillFormatType.Solid;
                    table[cCount, rCount + 1].FillFormat.SolidColor.Color = ColorTranslator.FromHtml("#d5e3cf");


                    table[cCount, rCount + 1].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    table[cCount, rCount + 1].TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                    table[cCount, rCount + 1].TextFrame.TextRange.FontHeight = 9;



                }
            }

            // Centring is applied again to the header row after the body has been written.
            for (int colCount = 0; colCount < dtTran.Columns.Count; colCount++)
            {
                table[colCount, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
            }
            // This pass runs over body rows 1 to Rows.Count. Serial numbers in column 0 end up
            // centred, overriding the Left set in the fill loop, while columns 1 to 7 stay
            // left-aligned.
            for (int rCount = 1; rCount < dtTran.Rows.Count + 1; rCount++)
            {

                table[0, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                table[1, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                table[2, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                table[3, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                table[4, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                table[5, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                table[6, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                table[7, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
            }

            // Second page: the same select with OFFSET 25, which returns rows 26 to 50 of the
            // ordered result.
            xStr = "select '' as srNo,appname as org_inv_name,f.folioNo,s.name as scheme,fd.bankName,concat(REPEAT('x',LENGTH(accountNo)-5),right(accountNo,5)) as ac_no,ifsc,nom1Name as nominee";
            xStr += " from ";
            xStr += " folios f ";
            xStr += " JOIN clients c On f.appid = c.appid ";
            xStr += " join reportingHierarchies rh ON rh.level100 = c.uid  "; 
            xStr += " JOIN clients fh ON rh.level98 = fh.uid AND fh.appid";
            xStr += " Join folioDetails fd on f.folioid = fd.folioid";
            xStr += " JOIN schemes s ON s.schid = f.schid";
            xStr += " WHERE f.bid = 103139 AND " + appcond + " AND balanceUnits> 0  ";
            xStr += "order by appname, f.folioid limit 25 OFFSET 25 ";
            // Each page gets a fresh DataTable, command and adapter. The previous page's table has
            // already been drawn, so nothing reads the old objects after this.
            dtTran = new DataTable();
            cmd = new MySqlCommand(xStr, mintCon);
            cmd.Parameters.AddWithValue("@appid", xAppid);
            cmd.CommandTimeout = 0;
            adp = new MySqlDataAdapter(cmd);
            mintCon.Open();
            try { adp.Fill(dtTran); }
            finally { mintCon.Close(); }


            // A continuation slide is created only when this page returned rows, so a result of 25
            // rows or fewer produces a single slide.
            if (dtTran.Rows.Count > 0)
            {
                // nSlideNo is advanced before use so the new slide takes the next index. s is
                // reassigned so that the Slides[s] lookup below targets that new slide.
                nSlideNo++;
                s = nSlideNo;
                presentationSet1.Slides.Append();
                // Each later page is titled with the heading plus " Continue...".
                HeaderFooterSet1(s, xHeading + " Continue...");

                // The arrays are rebuilt because heights depend on this page's row count. A
                // partial page of 7 rows gets 8 heights, giving a table 160 points tall.
                widths = new double[dtTran.Columns.Count];
                heights = new double[dtTran.Rows.Count + 1];
                widths[0] = 40;
                widths[1] = 150;
                widths[2] = 75;
                widths[3] = 250;
                widths[4] = 130;
                widths[5] = 90;
                widths[6] = 85;
                widths[7] = 150;


                for (int row = 0; row < heights.Length; row++)
                {
                    heights[row] = 20;
                }
                // table now refers to the new slide's table; the earlier page's table stays as it
                // was drawn.
                table = presentationSet1.Slides[s].Shapes.AppendTable(20, 80, widths, heights);

                table[0, 0].TextFrame.Text = "SNo";
                table[1, 0].TextFrame.Text = "Applicant Name";
                table[2, 0].TextFrame.Text = "Folio";
                table[3, 0].TextFrame.Text = "Schemes";
                table[4, 0].TextFrame.Text = "Bank";
                table[5, 0].TextFrame.Text = "A/C No";
                table[6, 0].TextFrame.Text = "IFSC";
                table[7, 0].TextFrame.Text = "Nominee";

                //Loop through the columns


                for (int colCount = 0; colCount < dtTran.Columns.Count; colCount++)
                {

                    //Set the color of the cell
                    table[colCount, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;


                    table[colCount, 0].FillFormat.FillType = FillFormatType.Solid;
                    table[colCount, 0].FillFormat.SolidColor.Color = ColorTranslator.FromHtml("#70ad47");

                    table[colCount, 0].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    table[colCount, 0].TextFrame.TextRange.Fill.SolidColor.Color = Color.White;
                    table[colCount, 0].TextFrame.TextRange.FontHeight = 12;
                }
                //Loop through the rows


                for (int rCount = 0; rCount < dtTran.Rows.Count; rCount++)
                {
                    // Numbering continues from the previous page: a full first page leaves srNo at
                    // 25, so this page begins at 26.
                    srNo++;
                    for (int cCount = 0; cCount < dtTran.Columns.Count; cCount++)
                    {

                        //Fill the table with datatable values
                        if (cCount == 0)
                        {
                            table[cCount, rCount + 1].TextFrame.Text = srNo.ToString();
                        }
                        else
                        {
                            table[cCount, rCount + 1].TextFrame.Text = dtTran.Rows[rCount][cCount].ToString();
                        }
                        table[cCount, rCount + 1].TextFrame.Paragraphs[0].TextRanges[0].LatinFont = new TextFont("Arial");


                        table[cCount, rCount + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        table[cCount, rCount + 1].FillFormat.FillType = FillFormatType.Solid;
                        table[cCount, rCount + 1].FillFormat.SolidColor.Color = ColorTranslator.FromHtml("#d5e3cf");


                        table[cCount, rCount + 1].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        table[cCount, rCount + 1].TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                        table[cCount, rCount + 1].TextFrame.TextRange.FontHeight = 9;



                    }
                }

                for (int colCount = 0; colCount < dtTran.Columns.Count; colCount++)
                {
                    table[colCount, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                }
                // Column 0 serial numbers are centred here, and columns 1 to 7 stay left-aligned,
                // just as on the first page.
                for (int rCount = 1; rCount < dtTran.Rows.Count + 1; rCount++)
                {

                    table[0, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                    table[1, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[2, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[3, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[4, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[5, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[6, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[7, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                }

            }
            // Third page, OFFSET 50, covering rows 51 to 75. It is queried even when page two came
            // back empty; with unchanged data it then returns no rows, and no slide is added.
            xStr = "select '' as srNo,appname as org_inv_name,f.folioNo,s.name as scheme,fd.bankName,concat(REPEAT('x',LENGTH(accountNo)-5),right(accountNo,5)) as ac_no,ifsc,nom1Name as nominee";
            xStr += " from ";
            xStr += " folios f ";
            xStr += " JOIN clients c On f.appid = c.appid";
            xStr += " join reportingHierarchies rh ON rh.level100 = c.uid"; 
            xStr += " JOIN clients fh ON rh.level98 = fh.uid AND fh.appid";
            xStr += " Join folioDetails fd on f.folioid = fd.folioid";
            xStr += " JOIN schemes s ON s.schid = f.schid";
            xStr += " WHERE f.bid = 103139 AND " + appcond + " AND balanceUnits> 0 ";
            xStr += "order by appname, f.folioid limit 25 OFFSET 50 ";
            dtTran = new DataTable();
            cmd = new MySqlCommand(xStr, mintCon);
            cmd.Parameters.AddWithValue("@appid", xAppid);
            cmd.CommandTimeout = 0;
            adp = new MySqlDataAdapter(cmd);
            mintCon.Open();
            try { adp.Fill(dtTran); }
            finally { mintCon.Close(); }

            // This uses the same row-count check as page two, and the slide index again comes from
            // nSlideNo.
            if (dtTran.Rows.Count > 0)
            {
                nSlideNo++;
                s = nSlideNo;
                presentationSet1.Slides.Append();
                HeaderFooterSet1(s, xHeading + " Continue...");

                widths = new double[dtTran.Columns.Count];
                heights = new double[dtTran.Rows.Count + 1];
                widths[0] = 40;
                widths[1] = 150;
                widths[2] = 75;
                widths[3] = 250;
                widths[4] = 130;
                widths[5] = 90;
                widths[6] = 85;
                widths[7] = 150;


                for (int row = 0; row < heights.Length; row++)
                {
                    heights[row] = 20;
                }
                table = presentationSet1.Slides[s].Shapes.AppendTable(20, 80, widths, heights);

                table[0, 0].TextFrame.Text = "SNo";
                table[1, 0].TextFrame.Text = "Applicant Name";
                table[2, 0].TextFrame.Text = "Folio";
                table[3, 0].TextFrame.Text = "Schemes";
                table[4, 0].TextFrame.Text = "Bank";
                table[5, 0].TextFrame.Text = "A/C No";
                table[6, 0].TextFrame.Text = "IFSC";
                table[7, 0].TextFrame.Text = "Nominee";

                //Loop through the columns


                for (int colCount = 0; colCount < dtTran.Columns.Count; colCount++)
                {

                    //Set the color of the cell
                    table[colCount, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;


                    table[colCount, 0].FillFormat.FillType = FillFormatType.Solid;
                    table[colCount, 0].FillFormat.SolidColor.Color = ColorTranslator.FromHtml("#70ad47");

                    table[colCount, 0].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    table[colCount, 0].TextFrame.TextRange.Fill.SolidColor.Color = Color.White;
                    table[colCount, 0].TextFrame.TextRange.FontHeight = 12;
                }
                //Loop through the rows


                for (int rCount = 0; rCount < dtTran.Rows.Count; rCount++)
                {
                    // When both earlier pages were full, numbering on this page starts at 51.
                    srNo++;
                    for (int cCount = 0; cCount < dtTran.Columns.Count; cCount++)
                    {

                        //Fill the table with datatable values
                        if (cCount == 0)
                        {
                            table[cCount, rCount + 1].TextFrame.Text = srNo.ToString();
                        }
                        else
                        {
                            table[cCount, rCount + 1].TextFrame.Text = dtTran.Rows[rCount][cCount].ToString();
                        }
                        table[cCount, rCount + 1].TextFrame.Paragraphs[0].TextRanges[0].LatinFont = new TextFont("Arial");


                        table[cCount, rCount + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        table[cCount, rCount + 1].FillFormat.FillType = FillFormatType.Solid;
                        table[cCount, rCount + 1].FillFormat.SolidColor.Color = ColorTranslator.FromHtml("#d5e3cf");


                        table[cCount, rCount + 1].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        table[cCount, rCount + 1].TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                        table[cCount, rCount + 1].TextFrame.TextRange.FontHeight = 9;



                    }
                }

                for (int colCount = 0; colCount < dtTran.Columns.Count; colCount++)
                {
                    table[colCount, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                }
                for (int rCount = 1; rCount < dtTran.Rows.Count + 1; rCount++)
                {

                    table[0, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                    table[1, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[2, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[3, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[4, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[5, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[6, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[7, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                }

            }
            // Fourth and last page, OFFSET 75, covering rows 76 to 100. Rows after the 100th in
            // the ordered result are not fetched by any query in this method.
            xStr = "select '' as srNo,appname as org_inv_name,f.folioNo,s.name as scheme,fd.bankName,concat(REPEAT('x',LENGTH(accountNo)-5),right(accountNo,5)) as ac_no,ifsc,nom1Name as nominee";
            xStr += " from ";
            xStr += " folios f ";
            xStr += " JOIN clients c On f.appid = c.appid";
            xStr += " join reportingHierarchies rh ON rh.level100 = c.uid";
            xStr += " JOIN clients fh ON rh.level98 = fh.uid AND fh.appid";
            xStr += " Join folioDetails fd on f.folioid = fd.folioid";
            xStr += " JOIN schemes s ON s.schid = f.schid";
            xStr += " WHERE f.bid = 103139 AND " + appcond + " AND balanceUnits> 0 ";
            xStr += "order by appname, f.folioid limit 25 OFFSET 75 ";
            dtTran = new DataTable();
            cmd = new MySqlCommand(xStr, mintCon);
            cmd.Parameters.AddWithValue("@appid", xAppid);
            cmd.CommandTimeout = 0;
            adp = new MySqlDataAdapter(cmd);
            mintCon.Open();
            try { adp.Fill(dtTran); }
            finally { mintCon.Close(); }
            // This is the last check, so one call yields at most four slides: the first always,
            // plus up to three continuation slides.
            if (dtTran.Rows.Count > 0)
            {
                nSlideNo++;
                s = nSlideNo;
                presentationSet1.Slides.Append();
                HeaderFooterSet1(s, xHeading + " Continue...");

                widths = new double[dtTran.Columns.Count];
                heights = new double[dtTran.Rows.Count + 1];
                widths[0] = 40;
                widths[1] = 150;
                widths[2] = 75;
                widths[3] = 250;
                widths[4] = 130;
                widths[5] = 90;
                widths[6] = 85;
                widths[7] = 150;


                for (int row = 0; row < heights.Length; row++)
                {
                    heights[row] = 20;
                }
                table = presentationSet1.Slides[s].Shapes.AppendTable(20, 80, widths, heights);

                table[0, 0].TextFrame.Text = "SNo";
                table[1, 0].TextFrame.Text = "Applicant Name";
                table[2, 0].TextFrame.Text = "Folio";
                table[3, 0].TextFrame.Text = "Schemes";
                table[4, 0].TextFrame.Text = "Bank";
                table[5, 0].TextFrame.Text = "A/C No";
                table[6, 0].TextFrame.Text = "IFSC";
                table[7, 0].TextFrame.Text = "Nominee";

                //Loop through the columns


                for (int colCount = 0; colCount < dtTran.Columns.Count; colCount++)
                {

                    //Set the color of the cell
                    table[colCount, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;


                    table[colCount, 0].FillFormat.FillType = FillFormatType.Solid;
                    table[colCount, 0].FillFormat.SolidColor.Color = ColorTranslator.FromHtml("#70ad47");

                    table[colCount, 0].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    table[colCount, 0].TextFrame.TextRange.Fill.SolidColor.Color = Color.White;
                    table[colCount, 0].TextFrame.TextRange.FontHeight = 12;
                }
                //Loop through the rows


                for (int rCount = 0; rCount < dtTran.Rows.Count; rCount++)
                {
                    // Numbering on this page reaches at most 100, because LIMIT 25 caps the page.
                    srNo++;
                    for (int cCount = 0; cCount < dtTran.Columns.Count; cCount++)
                    {

                        //Fill the table with datatable values
                        if (cCount == 0)
                        {
                            table[cCount, rCount + 1].TextFrame.Text = srNo.ToString();
                        }
                        else
                        {
                            table[cCount, rCount + 1].TextFrame.Text = dtTran.Rows[rCount][cCount].ToString();
                        }
                        table[cCount, rCount + 1].TextFrame.Paragraphs[0].TextRanges[0].LatinFont = new TextFont("Arial");


                        table[cCount, rCount + 1].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        table[cCount, rCount + 1].FillFormat.FillType = FillFormatType.Solid;
                        table[cCount, rCount + 1].FillFormat.SolidColor.Color = ColorTranslator.FromHtml("#d5e3cf");


                        table[cCount, rCount + 1].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        table[cCount, rCount + 1].TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                        table[cCount, rCount + 1].TextFrame.TextRange.FontHeight = 9;



                    }
                }

                for (int colCount = 0; colCount < dtTran.Columns.Count; colCount++)
                {
                    table[colCount, 0].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                }
                // The final pass leaves the serial-number column centred and the other seven body
                // columns left-aligned.
                for (int rCount = 1; rCount < dtTran.Rows.Count + 1; rCount++)
                {

                    table[0, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;
                    table[1, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[2, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[3, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[4, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[5, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[6, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    table[7, rCount].TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                }

            }
        }
    }
}

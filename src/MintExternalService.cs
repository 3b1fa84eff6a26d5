/*
 * Exposes a JSON POST endpoint that, given a matching key, builds a portfolio slide deck with
 * Spire.Presentation and saves it as a .pptx file on the server. MintES checks the key, sets the
 * slide size and calls slideSet. slideSet runs the slide builders in a fixed order, passing each
 * the shared nSlideNo counter as the index of the slide it writes, then saves presentationSet1 and
 * returns the file path. The pyramid slide reads a birth date over mintCon, and the allocation
 * slides take their figures from a cashFlowSummary table. Any exception raised along the way
 * reaches MintES and becomes a Status False reply carrying its message.
 */
using System;
using System.ServiceModel.Web;
using System.Text;
using System.IO;
using DataTable = System.Data.DataTable;
using System.Data.SqlClient;
using System.Data;
using MySql.Data.MySqlClient;
using Spire.Presentation;
using System.Web.Hosting;
using Spire.Presentation.Drawing;
using System.Drawing;

namespace MintES
{
    public partial class MintExternalService : IMintExternalService
    {
        SqlCommand cmd;
        MySqlCommand cmdMySql;
        string pptCurrentValue;
        string pptApplicantTotal;
        string pptMarketvalueTotal;
        string pptCAGR;
        /// <summary>
        /// Instance state reused across builders: slidePyramid sets rect from the current slide
        /// size and keeps the embedded picture in image before making it the slide background.
        /// </summary>
        IEmbedImage image;
        RectangleF rect;

        /// <summary>
        /// Bound to POST on the MintES path with JSON in and out. The method returns a raw Stream,
        /// so the reply body is exactly the UTF-8 bytes written below, not a serialized object.
        /// </summary>
        [WebInvoke(UriTemplate = "MintES", Method = "POST",
        RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]

        public Stream MintES(MintESFn mes)
        {
            // The key is compared by exact ordinal string equality. On a mismatch nothing is built
            // and the fixed Invalid Secret Key reply in the else branch is returned.
            if (mes.secretKey == "YOUR_SECRET_KEY")
            {
                try
                {
                    appCategory = mes.appCategory;

                    // The size must be set before slideSet runs, because slidePyramid derives its
                    // picture bounds from it: a 1000 by 700 slide gives a 700 by 600 rectangle at
                    // (100, 100).
                    presentationSet1.SlideSize.Size = new SizeF(1000, 700);
                    string FileName = slideSet(mes.Bid, mes.appid);

                    // Success and failure both return normally with a Status field. Success carries
                    // the deck's file name in pptFiles and a failure the exception message, each
                    // encoded as a JSON string.
                    string xattach = "{\"Status\":\"True\",\"ServiceMSG\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(System.IO.Path.GetFileName(FileName)) + "\"}";

                    WebOperationContext.Current.OutgoingResponse.ContentType = "text/json";
                    return new MemoryStream(Encoding.UTF8.GetBytes(xattach));

                }
                catch (Exception ex)
                {
                    // Any exception from slide building, a query or the save lands here. That
                    // includes the ArgumentException slideSet raises for a file name outside
                    // pptFiles. The message is JSON-escaped so quotes or backslashes in it keep
                    // the body valid.
                    string xattach = "{\"Status\":\"False\",\"ServiceMSG\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(ex.Message) + "\"}";

                    WebOperationContext.Current.OutgoingResponse.ContentType = "text/json";
                    return new MemoryStream(Encoding.UTF8.GetBytes(xattach));
                }

            }
            else
            {
                string xattach = "{\"Status\":\"False\",\"ServiceMSG\":\"Invalid Secret Key\"}";

                WebOperationContext.Current.OutgoingResponse.ContentType = "text/json";
                return new MemoryStream(Encoding.UTF8.GetBytes(xattach));
            }

        }


        /// <summary>
        /// Builds every slide into presentationSet1 in a fixed order, saves the deck as
        /// Bid_xAppid.pptx under pptFiles and returns the full path. For example, Bid "B7" and
        /// xAppid "42" give a path ending in pptFiles/B7_42.pptx. Exceptions are not caught here
        /// and propagate to MintES.
        /// </summary>
        public string slideSet(string Bid, string xAppid)
        {
            string FileName, path;

            string asOnDate;

            // Slide titles use yesterday's date, formatted day first for display.
            DateTime aDt = DateTime.Today;
            aDt = aDt.AddDays(-1);
            asOnDate = aDt.ToString("dd/MM/yyyy");

            // Cover Page

            slideCoverPage(nSlideNo, asOnDate, "W E L C O M E");
            // Each builder writes to slide nSlideNo, so the counter has to advance once after
            // every call. slideCoverPage writes into the slide already at that index without
            // appending one, while slidePyramid and slideAllocation append a slide first, so the
            // counter must stay equal to the index of the newest slide.
            nSlideNo++;

            slidePyramid(nSlideNo, "Value Pyramid", xAppid);
            nSlideNo++;

            // The three allocation slides differ only in xType, which selects the date range.
            // slideAllocation replaces the heading passed here with its own.
            slideAllocation(nSlideNo, "LastYear", "Portfolio Current Year - YTD", xAppid);
            nSlideNo++;

            slideAllocation(nSlideNo, "YTD", "Portfolio Current Year - YTD", xAppid);
            nSlideNo++;

            slideAllocation(nSlideNo, "SinceInception", "Portfolio Since Inception as on " + asOnDate, xAppid);
            nSlideNo++;

            slideMyJourney(nSlideNo, "My Journey as on " + asOnDate, xAppid);
            nSlideNo++;

            slidePortfolioCAGR(xAppid, nSlideNo, "Portfolio As On " + asOnDate);
            nSlideNo++;

            slideAssetPieChart(xAppid, nSlideNo, "Portfolio By Asset Allocation");
            nSlideNo++;

            slideEquityExposures(xAppid, nSlideNo, "Category Allocation As " + asOnDate);
            nSlideNo++;

            slideTopStocks(xAppid, nSlideNo, "Top Stocks");
            nSlideNo++;

            slideTopSectors(xAppid, nSlideNo, "Top Sectors");
            nSlideNo++;

            slideAMCAllocation(xAppid, nSlideNo, "AMC Allocation");
            nSlideNo++;

            slideApplicantAllocation(xAppid, nSlideNo, "Applicants Allocation");
            nSlideNo++;

            slideFolioDetails(xAppid, nSlideNo, "Nominee and Bank Details");
            nSlideNo++;

            slideGoals(xAppid, nSlideNo, "Goal Summary");
            nSlideNo++;

            slideSIPs(xAppid, nSlideNo, " Current SIP");
            nSlideNo++;

            slideGreenScheme(xAppid, nSlideNo, "Category – Green Schemes");
            nSlideNo++;

            slideYellowScheme(xAppid, nSlideNo, "Category – Yellow Schemes");
            nSlideNo++;

            slideRedScheme(xAppid, nSlideNo, "Category – Red Schemes");
            nSlideNo++;


            //// Thank You Slide
            slideThankYou(nSlideNo, asOnDate, "Thank You !");
            nSlideNo++;

            slideDisclaimer(nSlideNo, asOnDate, "Disclaimer");
            nSlideNo++;

            path = HostingEnvironment.MapPath("~/pptFiles/");
            FileName = path + Bid + "_" + xAppid + ".pptx";

            // The folder and the target are both resolved to full paths before comparing. The
            // trailing separator keeps a sibling folder whose name merely starts with pptFiles
            // from passing the prefix test.
            string basePath = System.IO.Path.GetFullPath(path);
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                basePath += System.IO.Path.DirectorySeparatorChar;
            // A Bid or xAppid containing ..\ segments can resolve outside pptFiles and is rejected
            // here. This check runs only after every slide has been built, so a rejected name
            // still costs the full build.
            if (!System.IO.Path.GetFullPath(FileName).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Invalid file name.");

            presentationSet1.SaveToFile(FileName, FileFormat.Pptx2010);

            return FileName;
        }

          
        void slideCoverPage(Int32 s, string asOnDate, string Heading)
        {
            HeaderFooterSet1(s, Heading);
            IAutoShape shape;
            // Add title    
            shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 80, 1000, 100));
            shape.TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Left;
            shape.Fill.FillType = FillFormatType.None;
            shape.Line.FillType = FillFormatType.None;
            // The year shown is the year the April-to-March financial year ends. For example, any
            // day from April onward gives next calendar year, and January to March give the
            // current one.
            shape.TextFrame.Text = "Annual Discussion FY " + (DateTime.Today.Month >= 4 ? DateTime.Today.Year + 1 : DateTime.Today.Year) + " ";

            shape.Fill.SolidColor.Color = Color.Black;
            shape.TextFrame.TextRange.LatinFont = new TextFont("Arial");
            shape.TextFrame.TextRange.FontHeight = 54;
            shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
            shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

            // The second box holds a fixed name line at 60 points, centred across the 1000-point
            // width.
            shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 275, 1000, 100));
            shape.TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Left;
            shape.Fill.FillType = FillFormatType.None;
            shape.Line.FillType = FillFormatType.None;
            shape.TextFrame.Text = "Alex Morgan";
            shape.Fill.SolidColor.Color = Color.Black;
            shape.TextFrame.TextRange.LatinFont = new TextFont("Arial");
            shape.TextFrame.TextRange.FontHeight = 60;
            shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
            shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Center;

            // The third box shows the display date passed in, right-aligned within its 800-point
            // width.
            shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 500, 800, 70));
            shape.TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Left;
            shape.Fill.FillType = FillFormatType.None;
            shape.Line.FillType = FillFormatType.None;
            shape.TextFrame.Text = asOnDate;
            shape.Fill.SolidColor.Color = Color.Black;
            shape.TextFrame.TextRange.LatinFont = new TextFont("Arial");
            shape.TextFrame.TextRange.FontHeight = 32;
            shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
            shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
            shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Right;
        }

        /// <summary>
        /// Appends a slide, reads the client's date of birth for xAppid and shows the months
        /// remaining until the 60th birthday over a pyramid picture.
        /// </summary>
        void slidePyramid(Int32 s, string Heading, string xAppid)
        {
            presentationSet1.Slides.Append();
            HeaderFooterSet1(s, Heading);
            xStr = "select dob from clientDetails where appid=@appid ";
            DataSet dsNew = new DataSet();
            MySqlDataAdapter ad = new MySqlDataAdapter(xStr, mintCon);
            ad.SelectCommand.Parameters.AddWithValue("@appid", xAppid);

            // The finally closes the shared connection even if Fill throws, so later queries can
            // open it again.
            mintCon.Open();
            try { ad.Fill(dsNew); }
            finally { mintCon.Close(); }

            string strMonths = "";
            Int32 idays;

            // With no matching row strMonths stays empty, so the text box is added but shows
            // nothing.
            if (dsNew.Tables[0].Rows.Count > 0)
            {
                DateTime dt = Convert.ToDateTime(dsNew.Tables[0].Rows[0]["dob"]);
                dt = dt.AddYears(60);
                idays = dt.Subtract(DateTime.Today).Days;

                // Days are converted to months using 30.4375, the average month length of a
                // 365.25-day year, then rounded with Math.Round's default to-even rounding. For
                // example, 400 days gives 13.14, which becomes "In 13 Months".
                double retireMths = Math.Round(idays / 30.4375, 0);
                // A birthday that is today or already past gives zero or fewer months, which
                // leaves the text blank instead of showing a negative count.
                if (retireMths > 0)
                    strMonths = "In " + retireMths.ToString() + " Months";
                else
                    strMonths = "";

            }
            ImageFile = HostingEnvironment.MapPath("/resources/PPTImage/pyramid.png");

            rect = new RectangleF(100, 100, presentationSet1.SlideSize.Size.Width - 300, presentationSet1.SlideSize.Size.Height - 100);
            // The same picture is placed both as a shape inside rect and as the slide's background
            // fill.
            presentationSet1.Slides[s].SlideBackground.Fill.FillType = FillFormatType.Picture;
            image = presentationSet1.Slides[s].Shapes.AppendEmbedImage(ShapeType.Rectangle, ImageFile, rect);
            presentationSet1.Slides[s].SlideBackground.Fill.PictureFill.Picture.EmbedImage = image as IImageData;

            IAutoShape shape;
            // A 200 by 30 centred text box at (350, 340) overlays the pyramid picture.
            shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(350, 340, 200, 30));
            shape.TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Center;
            shape.Fill.FillType = FillFormatType.None;
            shape.Line.FillType = FillFormatType.None;
            shape.TextFrame.Text = strMonths;
            shape.Fill.SolidColor.Color = Color.Black;
            shape.TextFrame.TextRange.LatinFont = new TextFont("Arial");
            shape.TextFrame.TextRange.FontHeight = 24;
            shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
            shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;


        }

        /// <summary>
        /// Appends a slide with an 11-row by 5-column table built from cashFlowSummary. Table row 0
        /// holds the column titles, and rows 1 to 10 hold data rows 0 to 9, each taken from data
        /// columns 1 to 5.
        /// </summary>
        public void slideAllocation(Int32 s, string xType, string xHeading, string xAppid)
        {
            DataTable dsNew = new System.Data.DataTable();
            presentationSet1.Slides.Append();
            string asOnDate, xDate1, xDate2, startCY, endCY;
            DateTime aDt = DateTime.Today;
            aDt = aDt.AddDays(-1);
            asOnDate = aDt.ToString("yyyy-MM-dd");

            aDt = DateTime.Today;

            aDt = aDt.AddYears(-1);
            // This moves back to April of the previous year, then to day 1. For example, in July
            // the offset is 3 months back, giving 1 April of last year, the start of the last
            // completed financial year.
            aDt = aDt.AddMonths((DateTime.Today.Month - 4) * -1);
            aDt = aDt.AddDays((aDt.Day - 1) * -1);
            xDate1 = aDt.ToString("yyyy-MM-dd");

            aDt = DateTime.Today;

            // From January to March the current financial year began last April, so the completed
            // one began two years back. In February, for example, the offset is +2 months after
            // going back two years, which lands on April two years ago.
            if (aDt.Month < 4)
            {
                aDt = DateTime.Today;

                aDt = aDt.AddYears(-2);
                aDt = aDt.AddMonths((DateTime.Today.Month - 4) * -1);
                aDt = aDt.AddDays((aDt.Day - 1) * -1);
                xDate1 = aDt.ToString("yyyy-MM-dd");

            }

            // xDate2 is the day before xDate1's anniversary, which is 31 March closing that year.
            // startCY, the anniversary itself, opens the current financial year.
            aDt = Convert.ToDateTime(xDate1);
            aDt = aDt.AddYears(1);
            aDt = aDt.AddDays(-1);
            xDate2 = aDt.ToString("yyyy-MM-dd");

            aDt = Convert.ToDateTime(xDate1);
            aDt = aDt.AddYears(1);
            startCY = aDt.ToString("yyyy-MM-dd");

            aDt = Convert.ToDateTime(xDate2);
            aDt = aDt.AddYears(1);
            endCY = aDt.ToString("yyyy-MM-dd");


            // An unrecognised xType keeps the passed heading and leaves dsNew as an empty table,
            // so the body loop's first Rows[i] access throws.
            if (xType == "LastYear")
            {
                dsNew = cashFlowSummary(xAppid, xDate1, xDate2, false);

                xHeading = "Portfolio from " + Convert.ToDateTime(xDate1).ToString("dd/MM/yyyy") + " To " + Convert.ToDateTime(xDate2).ToString("dd/MM/yyyy");
            }
            else
            if (xType == "YTD")
            {
                dsNew = cashFlowSummary(xAppid, startCY, asOnDate, false);
                xHeading = "Current Year - YTD";
            }

            else
            if (xType == "SinceInception")
            {
                // The since-inception range starts at a fixed early date and is the only call
                // passing true.
                dsNew = cashFlowSummary(xAppid, "1900-01-01", asOnDate, true);
                xHeading = "Since Inception";
            }


            HeaderFooterSet1(s, xHeading);
            // Five columns totalling 800 points start at x = 100, which centres the table on a
            // 1000-point slide. The 11 rows are one title row plus ten data rows.
            double[] w_columns = new double[] { 200, 150, 150, 150, 150 };
            double[] h_rows = new double[] { 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15 };
            ITable table = presentationSet1.Slides[s].Shapes.AppendTable(100, 120, w_columns, h_rows);

            //Set Style PrebuildIn
            table.StylePreset = TableStylePreset.None;

            // Setting Table Column and Rows Title
            table[0, 0].TextFrame.Text = "";
            table[1, 0].TextFrame.Text = "Equity";
            table[2, 0].TextFrame.Text = "Hybrid";
            table[3, 0].TextFrame.Text = "Debt & Others";
            table[4, 0].TextFrame.Text = "Total";

            // Title row 0 and the last row 10 are shaded green with white text across all five
            // columns.
            for (int i = 0; i < 5; i++)
            {

                table[i, 0].FillFormat.FillType = FillFormatType.Solid;
                table[i, 0].FillFormat.SolidColor.Color = Color.Green;
                table[i, 0].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                table[i, 0].TextFrame.TextRange.Fill.SolidColor.Color = Color.White;

                table[i, 10].FillFormat.FillType = FillFormatType.Solid;
                table[i, 10].FillFormat.SolidColor.Color = Color.Green;
                table[i, 10].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                table[i, 10].TextFrame.TextRange.Fill.SolidColor.Color = Color.White;
            }

            // Fill Data in Body
            for (int i = 0; i < 10; i++)
                for (int j = 0; j < 5; j++)
                {
                    // Column 0 carries the row label from data column 1 and is left-aligned. The
                    // other columns are numbers and are right-aligned. The body needs at least 10
                    // data rows and 6 data columns, or the indexing throws.
                    if (j == 0)
                    {
                        table[j, i + 1].TextFrame.Text = dsNew.Rows[i][j + 1].ToString();
                        table[j, i + 1].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Left;
                    }
                    else
                    {
                        // Data rows 0–8 are shown as whole numbers with grouping. Data row 9 is
                        // shown with two decimals. An empty value leaves the cell blank.
                        if (dsNew.Rows[i][j + 1].ToString() != "" && i < 9)
                            table[j, i + 1].TextFrame.Text = Convert.ToDouble(dsNew.Rows[i][j + 1]).ToString("##,##,###");
                        else if (dsNew.Rows[i][j + 1].ToString() != "")
                            table[j, i + 1].TextFrame.Text = Convert.ToDouble(dsNew.Rows[i][j + 1]).ToString("##,##,##0.00");

                        table[j, i + 1].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Right;

                    }

                    // Table rows 1 and 9 (data rows 0 and 8) get a blue fill with yellow text.
                    // These rows use index i rather than i + 1, so they are styled on the passes
                    // for i equal to 1 and 9.
                    if (i == 1 || i == 9)
                    {
                        table[j, i].FillFormat.FillType = FillFormatType.Solid;
                        table[j, i].FillFormat.SolidColor.Color = ColorTranslator.FromHtml("#0066CC");
                        table[j, i].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        table[j, i].TextFrame.TextRange.Fill.SolidColor.Color = Color.Yellow;

                    }
                    table[j, i + 1].TextFrame.Paragraphs[0].TextRanges[0].LatinFont = new TextFont("Arial Narrow");

                }
            for (int j = 0; j < 5; j++)
            {

                table[j, 0].TextFrame.Paragraphs[0].Alignment = Spire.Presentation.TextAlignmentType.Center;
            }

            // The bottom-right cell overrides the green set in the first loop with an orange fill
            // and 30-point white text.
            table[4, 10].FillFormat.FillType = FillFormatType.Solid;
            table[4, 10].FillFormat.SolidColor.Color = ColorTranslator.FromHtml("#cc7a00");
            table[4, 10].TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
            table[4, 10].TextFrame.TextRange.FontHeight = 30;
            table[4, 10].TextFrame.TextRange.Fill.SolidColor.Color = Color.White;




        }
    }
}

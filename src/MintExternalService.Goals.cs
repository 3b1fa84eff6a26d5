/*
 * Builds the goals section of a slide deck for one application id. It fetches the matching goal
 * ids, runs one valuation query per goal, derives a projected corpus, a shortfall and three capped
 * percentages, and stores them as strings in an in-memory table. It then draws the goals as tiles,
 * two per row and at most six per slide, on the slide at index s and, when there are more than six
 * or twelve goals, on one or two continuation slides. The shared connection mintCon is opened and
 * closed around each fill, and the class members xStr, ImageFile, rect, image and nSlideNo are
 * overwritten along the way. When no goal is found, no slide is appended and nSlideNo is stepped
 * back by one.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using System.Drawing;
using Spire.Presentation;
using Spire.Presentation.Drawing;

namespace MintES
{
    public partial class MintExternalService : IMintExternalService
    {
        #region Goals
        /// <summary>
        /// Takes three inputs: the application id bound into both queries, the index of the slide
        /// the first page is drawn on, and the heading passed to HeaderFooterSet1, which gets a "
        /// Continue..." suffix on continuation slides. All shapes of the first page go to
        /// presentationSet1.Slides[s], so s must be the index that the first Slides.Append gives.
        /// Nothing is returned. The output is the slides appended to presentationSet1 and the
        /// change to nSlideNo.
        /// </summary>
        public void slideGoals(string xAppid, int s, string xHeading)
        {
            // The filter column depends on the shared appCategory member. By default the goal's
            // client is matched through the hierarchy row fh; for category "A" the client row c
            // itself must carry the application id. Both variants bind the same @appid parameter,
            // so only the column name differs, and only one of these two fixed strings is ever
            // spliced into the SQL.
            string appcond = "fh.appid=@appid ";
            if (appCategory == "A") appcond = "c.appid=@appid ";

            // Collects only goal ids; each goal's figures come from the separate per-goal query
            // below. A goal survives when its category exists in goalCategories, its client row
            // has the fixed bid value, a reportingHierarchies row has that client's uid at
            // level100, and the level98 uid resolves to a client row fh. These are inner joins, so
            // a goal missing any of these rows never reaches the slides. No ORDER BY is given, so
            // tile order follows whatever order the server returns.
            xStr = "select goalid FROM  investmentGoals g" +
               " JOIN goalCategories gc  ON g.categoryid=gc.categoryid " +
            " JOIN clients c On g.appid = c.appid " +
            " JOIN reportingHierarchies rh ON rh.level100 = c.uid " +
            "   JOIN clients fh ON rh.level98 = fh.uid AND fh.appid" +
            " where c.bid = 103139 AND " + appcond + " /*and goalid=148*/";

            DataTable dtGoalId = new DataTable();
            // xStr is a shared member reused for both queries in this method, and the command
            // takes its text at construction, so reassigning xStr inside the loop later does not
            // affect this command.
            MySqlCommand cmGoalId = new MySqlCommand(xStr, mintCon);
            cmGoalId.Parameters.AddWithValue("@appid", xAppid);
            // A CommandTimeout of 0 removes the time limit, so a slow query holds this call open
            // rather than failing with a timeout.
            cmGoalId.CommandTimeout = 0;
            MySqlDataAdapter daeGoalId = new MySqlDataAdapter(cmGoalId);
            // mintCon is shared. It is opened only for this fill, and the finally block closes it
            // even when Fill throws, so each later query finds it closed and opens it again
            // itself.
            mintCon.Open();
            try { daeGoalId.Fill(dtGoalId); }
            finally { mintCon.Close(); }

            DataTable dtClient = new DataTable(); dtClient.Columns.Add(new DataColumn("GoalID", typeof(string)));
            dtClient.Columns.Add(new DataColumn("GoalName", typeof(string)));
            dtClient.Columns.Add(new DataColumn("GoalCategory", typeof(string)));
            dtClient.Columns.Add(new DataColumn("TDate", typeof(string)));
            dtClient.Columns.Add(new DataColumn("ExpectedCorpus", typeof(string)));
            dtClient.Columns.Add(new DataColumn("CurrentValue", typeof(string)));
            // GoalPic holds a site-relative virtual path, not image data; it is mapped to a disk
            // file only when the tile is drawn.
            dtClient.Columns.Add(new DataColumn("GoalPic", typeof(string)));
            dtClient.Columns.Add(new DataColumn("ShortFall", typeof(string)));
            dtClient.Columns.Add(new DataColumn("CompletionPercentage", typeof(string)));
            dtClient.Columns.Add(new DataColumn("ProjectedPercentage", typeof(string)));
            dtClient.Columns.Add(new DataColumn("ShortfallPercentage", typeof(string)));

            // These are running totals across all goals: ExpCorpus sums each projected corpus and
            // CurVal each current value. They are printed at the top of every slide this method
            // draws, so continuation slides repeat the same grand totals rather than per-page
            // sums.
            double ExpCorpus = 0; double CurVal = 0;
            // Runs one valuation query per goal id. The connection is opened and closed inside
            // each pass, so N goals cost N + 1 round trips, counting the id query.
            foreach (DataRow dr in dtGoalId.Rows)
            {
                // Creates a fresh table per goal so that Rows[0] is this goal's row. The query
                // filters on one goal id and groups by ig.goalid, so it returns at most one row. A
                // goal id that returns no row makes Rows[0] throw IndexOutOfRangeException, which
                // ends the whole method before any slide is appended.
                DataTable Goal = new DataTable();

                xStr = "SELECT ig.annualExpense as expense, gc.name category, gc.imagePath, ig.name goalName, ig.goalid,    ig.amountReqFutureVal, ig.startDate, ig.requirementDate, ig.expectedReturn, gc.categoryid,  ig.amountReqTodayVal, " +
                    "    ig.startDate, ig.requirementDate, ig.expectedReturn, ig.lifeExpectancy,  TIMESTAMPDIFF(YEAR, ig.startDate, NOW()) + ig.startAge as presentAge, ig.retirementAge, ig.monthlyExpenses, " +
                    " ig.currentSavings, ig.savingsPerMonth, ig.preRetirementReturn, ig.postRetirementReturn, ig.monthlyExpensesFuture, ig.inflationRate,    IFNULL((      SELECT sum(assetAmount.currentValue) currentValue " +
                    " from(        SELECT sum(sb.units* navLast.nav* gf.folioAllocation/ 100) currentValue   " +
                    " FROM goalsFolios gf " +
                    "        LEFT JOIN shareAndBondTxns sb ON gf.id = sb.snbid  " +
                    "       AND gf.assetType = 'S'        LEFT JOIN navLast ON sb.schid = navLast.schid        WHERE gf.goalid = @goalid        GROUP BY gf.goalid, sb.snbid " +
                    "        UNION ALL        SELECT sum(folios.balanceUnits * navLast.nav * gf.folioAllocation / 100) currentValue  " +
                    "        FROM goalsFolios gf        LEFT JOIN folios ON gf.id = folios.folioid  " +
                    "          AND gf.assetType = 'M'        LEFT JOIN navLast ON folios.schid = navLast.schid        WHERE gf.goalid = @goalid   " +
                    "     GROUP BY gf.goalid        UNION ALL        SELECT sum(assetPrice.price * gf.folioAllocation / 100) currentValue  " +
                    "          FROM goalsFolios gf        LEFT JOIN assetHead ON gf.id = assetHead.assetid  " +
                    "          AND gf.assetType = 'A'        LEFT JOIN( " +
                    "         SELECT DISTINCT(ap1.assetid), ap1.price, ap1.priceDate from assetPrice ap1            INNER JOIN (" +
                    "              SELECT assetid, MAX(priceDate) priceDate from assetPrice              group by assetid " +
                    "           ) ap2 ON ap1.assetid = ap2.assetid AND ap1.priceDate = ap2.priceDate " +
                    "       )        assetPrice ON assetPrice.assetid = assetHead.assetid        WHERE gf.goalid = @goalid     " +
                    "   GROUP BY gf.goalid, gf.assetType        UNION ALL        " +
                    "   SELECT sum(i.currentValue * gf.folioAllocation / 100) currentValue " +
                    "         FROM goalsFolios gf" +
                    "        LEFT JOIN insurance i ON gf.id = i.id        " +
                    "        AND gf.assetType = 'I'        WHERE gf.goalid = @goalid     " +
                    "   GROUP BY gf.goalid, gf.assetType        ) assetAmount    ),0) currentValue,    " +
                    " IFNULL((        " +
                    "   select sum(amount) as amount from sipTxns JOIN goalsFolios gf ON sipTxns.folioid = gf.id  WHERE txnType = 'SIP' " +
                    "   AND endDate >= CURRENT_DATE        AND(cancelled is null OR cancelled <> 1) " +
                    "   AND((ceaseDate is not null && ceaseDate >= CURRENT_DATE) ||        ceaseDate is null) AND(          " +
                    "   (            sipTxns.regDate is not null    " +
                    "    AND sipTxns.regDate <= CURRENT_DATE            AND sipTxns.startDate <= DATE_ADD(CURRENT_DATE, INTERVAL 3 MONTH)          ) OR(            sipTxns.regDate is null " +
                    "   AND sipTxns.startDate <= CURRENT_DATE)) AND gf.goalid = @goalid	),0) sipAmount,  " +
                    "  (      SELECT sum(fd.amount) principalAmount        FROM goalsFolios gf        JOIN investmentGoals ig on ig.goalid = gf.goalid        " +
                    "  JOIN fixedAssetTxns fd ON gf.id = fd.fixedAssetTxnid        WHERE gf.goalid = @goalid AND gf.assetType = 'F'        " +
                    "  AND ig.startDate <= fd.endDate    " +
                    ") principalAmount,    (      SELECT sum(assetAmount.currentValue) assuredCurrentValue from(  " +
                    "   SELECT sum(fdAssuredValue.currentValue) currentValue, fdAssuredValue.assetType " +
                    "       from (          SELECT sum(IFNULL(fd.amount* POWER((1 + (fd.rateOfInterest / (fd.compoundingPeriod * 100))),          " +
                    "    (fd.compoundingPeriod * (DATEDIFF(ig.requirementDate, fd.startDate)) / 365)), fd.amount)*gf.folioAllocation / 100) currentValue , gf.assetType " +
                    "                  FROM goalsFolios gf            JOIN investmentGoals ig on ig.goalid = gf.goalid  " +
                    "            LEFT JOIN fixedAssetTxns fd ON gf.id = fd.fixedAssetTxnid              AND gf.assetType = 'F'            WHERE gf.goalid = @goalid            " +
                    "  AND ig.startDate <= fd.endDate            GROUP BY gf.goalid, gf.assetType " +
                    "   ) fdAssuredValue        GROUP BY fdAssuredValue.assetType      )assetAmount    " +
                    " ) assuredCurrentValue    FROM investmentGoals ig    LEFT JOIN goalsFolios gf ON ig.goalid = gf.goalid    " +
                    "  INNER JOIN goalCategories gc ON ig.categoryid = gc.categoryid    WHERE ig.goalid =@goalid  " +
                    "  GROUP BY ig.goalid;";
                // The same SQL also returns principalAmount and assuredCurrentValue for assetType
                // F rows. assuredCurrentValue compounds each deposit as amount × (1 + rate /
                // (periods × 100)) raised to the power (periods × days from start to
                // requirementDate / 365), then scales it by allocation. Example: 100000 at rate 8
                // with 4 periods over 730 days gives 100000 × 1.02^8 ≈ 117166. Both sums count
                // only deposits whose endDate is on or after the goal's startDate.
                MySqlCommand cmdGoal = new MySqlCommand(xStr, mintCon);
                // @goalid appears several times in the SQL text, and one named parameter binds
                // every occurrence. The value passed is the boxed goalid that the id query
                // returned.
                cmdGoal.Parameters.AddWithValue("@goalid", dr["goalid"]);
                cmdGoal.CommandTimeout = 0;
                MySqlDataAdapter daeGoal = new MySqlDataAdapter(cmdGoal);
                // Opens the connection per goal and closes it in finally. An exception in one
                // goal's query leaves the connection closed and propagates out of the method with
                // no slide appended yet.
                mintCon.Open();
                try { daeGoal.Fill(Goal); }
                finally { mintCon.Close(); }
                double Amount = Convert.ToDouble(Goal.Rows[0]["amountReqFutureVal"]);
                // Cannot be a database NULL, because the query wraps it in IFNULL(..., 0). It is
                // the present value of the holdings and is not compounded.
                double currentValue = Convert.ToDouble(Goal.Rows[0]["currentValue"]);
                // sipAmount sums the SIP amounts linked to the goal's folios. A SIP counts only
                // when its txnType is SIP, its endDate is today or later, it is not cancelled, and
                // its ceaseDate is null or not yet passed. It must also either be registered by
                // today with a startDate within the next three months, or be unregistered with a
                // startDate already reached. IFNULL makes the sum 0 when none qualify.
                double currentSIP = Convert.ToDouble(Goal.Rows[0]["sipAmount"]);
                double InflationRate = Convert.ToDouble(Goal.Rows[0]["InflationRate"]);
                // Name lookup on a DataRow falls back to a case-insensitive match, so
                // "InflationRate" and "ExpectedReturn" find the inflationRate and expectedReturn
                // aliases. The query lists expectedReturn twice; Fill gives the repeat a numbered
                // name, and this lookup reads the first.
                double expectedReturnRate = Convert.ToDouble(Goal.Rows[0]["ExpectedReturn"]);
                // Years to the target, measured from yesterday and divided by 365, then rounded to
                // four places. Example: a target 729 days after today is 730 days from yesterday,
                // which gives 2.0000 years.
                double yearsToGoal = Math.Round((Convert.ToDateTime(Goal.Rows[0]["requirementDate"]) - (DateTime.Today.AddDays(-1)).Date).TotalDays / 365, 4);
                // Receives the current SIP sum, the expected return in percent (the same figure
                // divided by 100 for compounding below), and the fractional years from
                // yearsToGoal. Its result is the SIP's share of the projected corpus.
                double sipFutureValue = CalculateFVofSIP(currentSIP, expectedReturnRate, yearsToGoal);
                // Compounds the holdings once per year at the expected return: value × (1 + rate /
                // 100)^years. Example: 100000 at 10 over 2.0 years gives 100000 × 1.21 = 121000. A
                // requirement date already passed makes years negative, so this shrinks the value
                // instead of growing it.
                double existingInvestment = currentValue * Math.Pow((1 + expectedReturnRate / 100), yearsToGoal);

                // The projected corpus at the target date is SIP growth plus the grown holdings.
                // For example, 279000 from the SIP plus 121000 from holdings projects 400000.
                double ExpectedCR = sipFutureValue + existingInvestment;
                // ShortFall is left unclamped and signed: a goal projected above its target gets a
                // negative shortfall, which is stored and printed with a minus sign. Example: a
                // target of 500000 less a projected 400000 gives 100000.
                double ShortFall = Amount - ExpectedCR;
                // This is the share of the target already held, capped at 100 but not floored.
                // Example: 100000 of 500000 gives 20. A zero target makes the division give
                // positive infinity, which the cap turns into 100, or NaN when the value is also
                // zero, which passes the cap unchanged.
                double CompletionPercentage = (currentValue / Amount) * 100; if (CompletionPercentage > 100) CompletionPercentage = 100;
                // This is the projected share of the target, capped at 100. Example: 400000 of
                // 500000 gives 80. Because the projection includes the holdings already counted in
                // completion, the three percentages do not split one whole; here they total 20 +
                // 80 + 20 = 120.
                double ProjectedPercentage = ExpectedCR / Amount * 100; if (ProjectedPercentage > 100) ProjectedPercentage = 100;
                // The shortfall share is clamped to 0..100, so an over-funded goal shows 0 here
                // even though ShortFall itself stays negative. Example: 100000 of 500000 gives 20.
                double ShortfallPercentage = ShortFall / Amount * 100; if (ShortfallPercentage < 0) ShortfallPercentage = 0; if (ShortfallPercentage > 100) ShortfallPercentage = 100;
                // The totals add every goal, including any from index 18 on that get no tile on
                // the slides.
                ExpCorpus += ExpectedCR; CurVal += currentValue;

                // Each goal becomes one row of strings; the slide code below reads only this
                // table, never the query table.
                DataRow drClient = dtClient.NewRow();
                drClient["GoalID"] = Goal.Rows[0]["goalid"].ToString();
                drClient["GoalName"] = Goal.Rows[0]["goalName"].ToString();
                drClient["GoalCategory"] = Goal.Rows[0]["category"].ToString();
                // requirementDate is stored through DateTime.ToString() under the current culture;
                // the slide code later cuts the year out of this text by character position.
                drClient["TDate"] = Goal.Rows[0]["requirementDate"].ToString();
                // The unrounded value is stored here; rounding happens only when the slides format
                // it.
                drClient["ExpectedCorpus"] = ExpectedCR.ToString();
                drClient["CurrentValue"] = currentValue.ToString();
                // Builds a site-relative virtual path from the category's imagePath. MapPath later
                // turns it into the file path from which the icon is loaded.
                drClient["GoalPic"] = "/resources/Images/GoalIcon/" + Goal.Rows[0]["imagePath"].ToString();
                // The shortfall is stored signed; only ShortfallPercentage is clamped.
                drClient["ShortFall"] = ShortFall.ToString();
                // Percentages are stored already clamped, so each bar drawn from them is at most
                // 100 points wide, except for the NaN case noted above.
                drClient["CompletionPercentage"] = CompletionPercentage.ToString();
                drClient["ProjectedPercentage"] = ProjectedPercentage.ToString();
                drClient["ShortfallPercentage"] = ShortfallPercentage.ToString();

                dtClient.Rows.Add(drClient);
            }
            // With no goals nothing is drawn, and the else branch steps nSlideNo back by one.
            if (dtClient.Rows.Count > 0)
            {
                // Appends the first page. s must be the index this slide gets, since every shape
                // below addresses Slides[s] directly.
                presentationSet1.Slides.Append();
                // Called right after Append, so the slide at index s exists when HeaderFooterSet1
                // receives s and the heading.
                HeaderFooterSet1(s, xHeading);
                // Draws the headline row: the grand projected corpus in large dark green text at
                // the top left, with its caption 20 points below. The grand current value and its
                // caption sit at x = 350. Each box is 250 × 20 points.
                IAutoShape shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 90, 250, 20));
                shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                // With fill and outline set to none the rectangle itself is invisible and only its
                // text shows. The later SolidColor on the fill has no visible effect while the
                // fill type is none; the text colour comes from TextRange.Fill.
                shape.Fill.FillType = FillFormatType.None;
                shape.Line.FillType = FillFormatType.None;
                // The custom format "##,##,###" turns on digit grouping, but .NET groups by the
                // current culture's group sizes, not by where the commas sit in the pattern. It
                // also rounds to a whole number and prints nothing for zero, so a zero total shows
                // the currency sign alone. Example: 1234567.6 under a culture grouping by threes
                // gives "1,234,568".
                shape.TextFrame.Text = "₹ " + ExpCorpus.ToString("##,##,###");
                shape.Fill.SolidColor.Color = Color.DarkGreen;
                shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 26;
                shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                // Places the caption directly under the corpus figure at y = 110, in 16-point
                // black text.
                shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 110, 250, 20));
                shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                shape.Fill.FillType = FillFormatType.None;
                shape.Line.FillType = FillFormatType.None;
                shape.TextFrame.Text = "Target Goal";
                shape.Fill.SolidColor.Color = Color.Black;
                shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 16;
                shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                // Starts the second headline column at x = 350, using the same 250 × 20 box as the
                // first.
                shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(350, 90, 250, 20));
                shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                shape.Fill.FillType = FillFormatType.None;
                shape.Line.FillType = FillFormatType.None;
                // The grand current value uses the same grouping format. Its text is black, set
                // through TextRange.Fill, because the dark green on the shape fill does not show.
                shape.TextFrame.Text = "₹ " + CurVal.ToString("##,##,###");
                shape.Fill.SolidColor.Color = Color.DarkGreen;
                shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 20;
                shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(350, 110, 250, 20));
                shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                shape.Fill.FillType = FillFormatType.None;
                shape.Line.FillType = FillFormatType.None;
                shape.TextFrame.Text = "Current Investments";
                shape.Fill.SolidColor.Color = Color.Black;
                shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 16;
                shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                // t is the top of the current tile row and l its left edge. t starts at 30, so the
                // first even index moves it to 180, below the headline row. j is declared outside
                // the loop because the continuation loops resume from where this one stops.
                int t = 30, l = 20, j;
                // Draws at most six goals on the first slide, indexes 0 to 5, as three rows of two
                // tiles.
                for (j = 0; j < Math.Min(dtClient.Rows.Count, 6); j++)
                {
                    // Maps the virtual icon path to a file on the server. Image.FromFile throws if
                    // that file is missing or is not a readable image, which ends the method with
                    // this slide partly drawn.
                    ImageFile = System.Web.Hosting.HostingEnvironment.MapPath(dtClient.Rows[j]["GoalPic"].ToString());
                    // Adds the icon to the presentation's image collection, and the using block
                    // disposes the loaded Image as soon as Append returns.
                    using (Image goalIcon = Image.FromFile(ImageFile)) presentationSet1.Images.Append(goalIcon);
                    // Even indexes start a new row at the left (l = 20, t += 150), and odd indexes
                    // sit beside them at l = 515 on the same row. Trace: j = 0 → (20, 180), j = 1
                    // → (515, 180), j = 2 → (20, 330), j = 3 → (515, 330), j = 4 → (20, 480), j =
                    // 5 → (515, 480).
                    switch (j)
                    {
                        case 1:
                        case 3:
                        case 5:
                        case 7:
                        case 9:
                        case 11:
                        case 13:
                        case 15:
                        case 17:
                            l = 515;
                            break;
                        default:
                            l = 20;
                            t = t + 150;
                            break;
                    }

                    // Places a 75 × 75 icon square at the tile's top-left corner; the tile's text
                    // columns start 80 points to its right.
                    rect = new RectangleF(l, t, 75, 75);
                    presentationSet1.Slides[s].SlideBackground.Fill.FillType = FillFormatType.Picture;
                    image = presentationSet1.Slides[s].Shapes.AppendEmbedImage(ShapeType.Rectangle, ImageFile, rect);
                    presentationSet1.Slides[s].SlideBackground.Fill.PictureFill.Picture.EmbedImage = image as IImageData;

                    // Tile text rows step down from t: the goal name at t, category and year at t
                    // + 20, column captions at t + 40, amounts at t + 55, percentage labels at t +
                    // 80 and bars at t + 100. The three text columns sit at l + 80, l + 215 and l
                    // + 350.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80, t, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    // Places the goal name as stored, without trimming, in 18-point type at the
                    // top of the tile.
                    shape.TextFrame.Text = dtClient.Rows[j]["GoalName"].ToString();
                    shape.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 18;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    // The category line reads as the category name with the target year in
                    // brackets, for example "Retirement (Required In 2030)".
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80, t + 20, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    // Substring(6, 4) takes the year from the stored date text. This assumes a
                    // short date that starts with a two-digit day and month and then a four-digit
                    // year, as in "25/12/2030 00:00:00" → "2030". Under another pattern it picks
                    // other characters, and a text shorter than ten characters throws
                    // ArgumentOutOfRangeException.
                    shape.TextFrame.Text = dtClient.Rows[j]["GoalCategory"].ToString() + " (Required In " + dtClient.Rows[j]["TDate"].ToString().Substring(6, 4) + ")";
                    shape.Fill.SolidColor.Color = Color.DarkGray;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 14;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGray;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    // The caption at l + 80 heads the ExpectedCorpus amount printed 15 points
                    // lower in the same column.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80, t + 2 * 20, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "Inflated/Target";
                    shape.Fill.SolidColor.Color = Color.Gray;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Gray;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    // The middle caption at l + 215 heads the CurrentValue amount, and the right
                    // one at l + 350 heads ShortFall.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80 + 135, t + 2 * 20, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "Current Investments";
                    shape.Fill.SolidColor.Color = Color.Gray;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Gray;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80 + 135 + 135, t + 2 * 20, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "ShortFall";
                    shape.Fill.SolidColor.Color = Color.Gray;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Gray;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    // Puts the amount row at t + 55 rather than t + 60, so each 20-point box
                    // overlaps the caption box above it by 5 points.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80, t + 3 * 20 - 5, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "₹" + Convert.ToDouble(dtClient.Rows[j]["ExpectedCorpus"]).ToString("##,##,###");
                    shape.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    // Shows the current value of holdings as returned by the query, not
                    // compounded.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80 + 135, t + 3 * 20 - 5, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "₹" + Convert.ToDouble(dtClient.Rows[j]["CurrentValue"]).ToString("##,##,###");
                    shape.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    // Shows the signed shortfall in red. An over-funded goal shows a negative
                    // amount here while its percentage label below shows 0.00%.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80 + 135 + 135, t + 3 * 20 - 5, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "₹" + Convert.ToDouble(dtClient.Rows[j]["ShortFall"]).ToString("##,##,###");
                    shape.Fill.SolidColor.Color = Color.Red;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Red;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    // Percentage labels use "##0.00", which always prints at least one integer
                    // digit and two decimals: 20 → "20.00", 5.5 → "5.50". They start at l, below
                    // the icon, rather than beside it, at x = l, l + 170 and l + 340.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l, t + 4 * 20, 200, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "Completed (" + Convert.ToDouble(dtClient.Rows[j]["CompletionPercentage"]).ToString("##0.00") + "%)";
                    shape.Fill.SolidColor.Color = Color.DarkGreen;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    // Places the projected label at l + 170. Its visible text colour is the one
                    // set through TextRange.Fill.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 170, t + 4 * 20, 200, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "Projected (" + Convert.ToDouble(dtClient.Rows[j]["ProjectedPercentage"]).ToString("##0.00") + "%)";
                    shape.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Orange;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    // Places the shortfall label at l + 340. In the right column (l = 515) it
                    // starts at x = 855, and its 200-point box ends at 1055.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 170 + 170, t + 4 * 20, 200, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "Shortfall (" + Convert.ToDouble(dtClient.Rows[j]["ShortfallPercentage"]).ToString("##0.00") + "%)";
                    shape.Fill.SolidColor.Color = Color.Red;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Red;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    // The three percentages become bar widths in points, so each value from 0 to
                    // 100 maps to at most 100 points. Single.Parse reads text written by
                    // double.ToString() under the same culture, so the round trip holds as long as
                    // the culture does not change between the two steps.
                    Single first = Single.Parse(dtClient.Rows[j]["CompletionPercentage"].ToString());
                    Single second = Single.Parse(dtClient.Rows[j]["ProjectedPercentage"].ToString());
                    Single third = Single.Parse(dtClient.Rows[j]["ShortfallPercentage"].ToString());

                    // Draws a stacked bar 10 points high at t + 100: green completion from l,
                    // orange projection from l + first, red shortfall from l + first + second.
                    // Example with 20, 80 and 20: green spans l..l+20, orange l+20..l+100, red
                    // l+100..l+120.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l, t + 5 * 20, first, 10));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.Solid;
                    shape.Line.FillType = FillFormatType.None;//Outline Color
                    // Empty text makes these shapes plain coloured bars; the font settings on them
                    // have nothing to render.
                    shape.TextFrame.Text = "";
                    shape.Fill.SolidColor.Color = Color.Green;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    // The orange segment starts where the green one ends, at l + first.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + first, t + 5 * 20, second, 10));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.Solid;
                    shape.Line.FillType = FillFormatType.None;//Outline Color
                    shape.TextFrame.Text = "";
                    shape.Fill.SolidColor.Color = Color.Orange;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    // The red segment starts after both earlier widths; with 20 and 80 it begins
                    // at l + 100.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + first + second, t + 5 * 20, third, 10));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.Solid;
                    shape.Line.FillType = FillFormatType.None;//Outline Color
                    shape.TextFrame.Text = "";
                    shape.Fill.SolidColor.Color = Color.Red;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                }

                // Goals 7 to 12 go on a continuation slide. The slide is numbered by advancing the
                // shared nSlideNo and reassigning s, so all shapes below address the new slide.
                if (dtClient.Rows.Count > 6)
                {
                    nSlideNo++;
                    s = nSlideNo;
                    // Uses the same header call, with " Continue..." appended to the heading.
                    presentationSet1.Slides.Append(); HeaderFooterSet1(s, xHeading + " Continue...");
                    // Repeats the headline totals. These are grand totals over all goals, not sums
                    // of the tiles on this page.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 90, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "₹ " + ExpCorpus.ToString("##,##,###");
                    shape.Fill.SolidColor.Color = Color.DarkGreen;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 26;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 110, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "Target Goal";
                    shape.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 16;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(350, 90, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "₹ " + CurVal.ToString("##,##,###");
                    shape.Fill.SolidColor.Color = Color.DarkGreen;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 20;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(350, 110, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "Current Investments";
                    shape.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 16;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    // Resets the row cursor so that the first tile here, j = 6 (even), lands at
                    // (20, 180), just like j = 0 on the first page.
                    t = 30; l = 20;

                    // j carries over from the first loop, which always ends at 6 when this branch
                    // runs, so this loop draws indexes 6 to 11. Trace: j = 6 → (20, 180), j = 7 →
                    // (515, 180), j = 8 → (20, 330), j = 10 → (20, 480), j = 11 → (515, 480).
                    for (; j < Math.Min(dtClient.Rows.Count, 12); j++)
                    {
                        // Loads the icon for j = 6 from row 6 of dtClient, the seventh goal, using
                        // the same mapping and load as on the first page.
                        ImageFile = System.Web.Hosting.HostingEnvironment.MapPath(dtClient.Rows[j]["GoalPic"].ToString());
                        using (Image goalIcon = Image.FromFile(ImageFile)) presentationSet1.Images.Append(goalIcon);
                        // The odd-index list here runs to 23, but within 6 to 11 only 7, 9 and 11
                        // match, and those give the right-hand column.
                        switch (j)
                        {
                            case 1:
                            case 3:
                            case 5:
                            case 7:
                            case 9:
                            case 11:
                            case 13:
                            case 15:
                            case 17:
                            case 19:
                            case 21:
                            case 23:
                                l = 515;
                                break;
                            default:
                                l = 20;
                                t = t + 150;
                                break;
                        }

                        rect = new RectangleF(l, t, 75, 75);
                        presentationSet1.Slides[s].SlideBackground.Fill.FillType = FillFormatType.Picture;
                        image = presentationSet1.Slides[s].Shapes.AppendEmbedImage(ShapeType.Rectangle, ImageFile, rect);
                        presentationSet1.Slides[s].SlideBackground.Fill.PictureFill.Picture.EmbedImage = image as IImageData;

                        // For j = 7 the name box lands at (515 + 80, 180) = (595, 180).
                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80, t, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = dtClient.Rows[j]["GoalName"].ToString();
                        shape.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 18;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80, t + 20, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = dtClient.Rows[j]["GoalCategory"].ToString() + " (Required In " + dtClient.Rows[j]["TDate"].ToString().Substring(6, 4) + ")";
                        shape.Fill.SolidColor.Color = Color.DarkGray;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGray;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80, t + 2 * 20, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "Inflated/Target";
                        shape.Fill.SolidColor.Color = Color.Gray;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Gray;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80 + 135, t + 2 * 20, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "Current Investments";
                        shape.Fill.SolidColor.Color = Color.Gray;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Gray;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80 + 135 + 135, t + 2 * 20, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "ShortFall";
                        shape.Fill.SolidColor.Color = Color.Gray;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Gray;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        // For j = 9 (l = 515, t = 330) the amounts line is at y = 385, and the
                        // three amounts start at x = 595, 730 and 865.
                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80, t + 3 * 20 - 5, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "₹" + Convert.ToDouble(dtClient.Rows[j]["ExpectedCorpus"]).ToString("##,##,###");
                        shape.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80 + 135, t + 3 * 20 - 5, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "₹" + Convert.ToDouble(dtClient.Rows[j]["CurrentValue"]).ToString("##,##,###");
                        shape.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80 + 135 + 135, t + 3 * 20 - 5, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "₹" + Convert.ToDouble(dtClient.Rows[j]["ShortFall"]).ToString("##,##,###");
                        shape.Fill.SolidColor.Color = Color.Red;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Red;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        // For j = 10 (l = 20, t = 480) the percentage labels sit at y = 560,
                        // starting at x = 20, 190 and 360.
                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l, t + 4 * 20, 200, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "Completed (" + Convert.ToDouble(dtClient.Rows[j]["CompletionPercentage"]).ToString("##0.00") + "%)";
                        shape.Fill.SolidColor.Color = Color.DarkGreen;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 170, t + 4 * 20, 200, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "Projected (" + Convert.ToDouble(dtClient.Rows[j]["ProjectedPercentage"]).ToString("##0.00") + "%)";
                        shape.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkOrange;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 170 + 170, t + 4 * 20, 200, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "Shortfall (" + Convert.ToDouble(dtClient.Rows[j]["ShortfallPercentage"]).ToString("##0.00") + "%)";
                        shape.Fill.SolidColor.Color = Color.Red;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Red;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        // Takes the bar widths from the same stored percentage strings as on the
                        // first page, so each is again at most 100 points.
                        Single first = Single.Parse(dtClient.Rows[j]["CompletionPercentage"].ToString());
                        Single second = Single.Parse(dtClient.Rows[j]["ProjectedPercentage"].ToString());
                        Single third = Single.Parse(dtClient.Rows[j]["ShortfallPercentage"].ToString());

                        // For j = 11 the bar row is at y = 580 (t = 480 plus 100), starting at x =
                        // 515.
                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l, t + 5 * 20, first, 10));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.Solid;
                        shape.Line.FillType = FillFormatType.None;//Outline Color
                        shape.TextFrame.Text = "";
                        shape.Fill.SolidColor.Color = Color.Green;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + first, t + 5 * 20, second, 10));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.Solid;
                        shape.Line.FillType = FillFormatType.None;//Outline Color
                        shape.TextFrame.Text = "";
                        shape.Fill.SolidColor.Color = Color.Orange;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + first + second, t + 5 * 20, third, 10));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.Solid;
                        shape.Line.FillType = FillFormatType.None;//Outline Color
                        shape.TextFrame.Text = "";
                        shape.Fill.SolidColor.Color = Color.Red;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    }
                }

                // Goals 13 to 18 get a third slide built the same way. Goals from index 18 on are
                // counted in the totals but drawn on no slide.
                if (dtClient.Rows.Count > 12)
                {
                    // Advances nSlideNo again, so by the time this slide exists the counter has
                    // moved twice within this call.
                    nSlideNo++;
                    s = nSlideNo;
                    presentationSet1.Slides.Append(); HeaderFooterSet1(s, xHeading + " Continue...");
                    // Shows the headline totals again, identical to the first two pages because
                    // ExpCorpus and CurVal were complete before drawing began.
                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 90, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "₹ " + ExpCorpus.ToString("##,##,###");
                    shape.Fill.SolidColor.Color = Color.DarkGreen;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 26;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(20, 110, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "Target Goal";
                    shape.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 16;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(350, 90, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "₹ " + CurVal.ToString("##,##,###");
                    shape.Fill.SolidColor.Color = Color.DarkGreen;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 20;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                    shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(350, 110, 250, 20));
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    shape.Fill.FillType = FillFormatType.None;
                    shape.Line.FillType = FillFormatType.None;
                    shape.TextFrame.Text = "Current Investments";
                    shape.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 16;
                    shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                    shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                    shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    // Resets the row cursor: j = 12 is even, so the first tile is again at (20,
                    // 180).
                    t = 30; l = 20;
                    // Continues from j = 12, where the second loop left off, and stops at 18 at
                    // most, so indexes 12 to 17 form three rows of two.
                    for (; j < Math.Min(dtClient.Rows.Count, 18); j++)
                    {
                        // For j = 12 the icon is the thirteenth goal's picture.
                        ImageFile = System.Web.Hosting.HostingEnvironment.MapPath(dtClient.Rows[j]["GoalPic"].ToString());
                        using (Image goalIcon = Image.FromFile(ImageFile)) presentationSet1.Images.Append(goalIcon);
                        // Within 12 to 17, the odd cases 13, 15 and 17 match and place their tiles
                        // at l = 515.
                        switch (j)
                        {
                            case 1:
                            case 3:
                            case 5:
                            case 7:
                            case 9:
                            case 11:
                            case 13:
                            case 15:
                            case 17:
                            case 19:
                            case 21:
                            case 23:
                                l = 515;
                                break;
                            default:
                                l = 20;
                                t = t + 150;
                                break;
                        }

                        rect = new RectangleF(l, t, 75, 75);
                        presentationSet1.Slides[s].SlideBackground.Fill.FillType = FillFormatType.Picture;
                        image = presentationSet1.Slides[s].Shapes.AppendEmbedImage(ShapeType.Rectangle, ImageFile, rect);
                        presentationSet1.Slides[s].SlideBackground.Fill.PictureFill.Picture.EmbedImage = image as IImageData;

                        // For j = 13 (t = 180, l = 515) the goal name starts at (595, 180).
                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80, t, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = dtClient.Rows[j]["GoalName"].ToString();
                        shape.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 18;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80, t + 20, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = dtClient.Rows[j]["GoalCategory"].ToString() + " (Required In " + dtClient.Rows[j]["TDate"].ToString().Substring(6, 4) + ")";
                        shape.Fill.SolidColor.Color = Color.DarkGray;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Copperplate Gothic Light"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGray;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80, t + 2 * 20, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "Inflated/Target";
                        shape.Fill.SolidColor.Color = Color.Gray;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Gray;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80 + 135, t + 2 * 20, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "Current Investments";
                        shape.Fill.SolidColor.Color = Color.Gray;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Gray;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80 + 135 + 135, t + 2 * 20, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "ShortFall";
                        shape.Fill.SolidColor.Color = Color.Gray;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Gray;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        // For j = 15 (t = 330, l = 515) the amounts sit at y = 385, starting at x
                        // = 595.
                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80, t + 3 * 20 - 5, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "₹" + Convert.ToDouble(dtClient.Rows[j]["ExpectedCorpus"]).ToString("##,##,###");
                        shape.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80 + 135, t + 3 * 20 - 5, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "₹" + Convert.ToDouble(dtClient.Rows[j]["CurrentValue"]).ToString("##,##,###");
                        shape.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 80 + 135 + 135, t + 3 * 20 - 5, 250, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "₹" + Convert.ToDouble(dtClient.Rows[j]["ShortFall"]).ToString("##,##,###");
                        shape.Fill.SolidColor.Color = Color.Red;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Red;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        // For j = 16 (t = 480, l = 20) the percentage labels start at (20, 560).
                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l, t + 4 * 20, 200, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "Completed (" + Convert.ToDouble(dtClient.Rows[j]["CompletionPercentage"]).ToString("##0.00") + "%)";
                        shape.Fill.SolidColor.Color = Color.DarkGreen;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 170, t + 4 * 20, 200, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "Projected (" + Convert.ToDouble(dtClient.Rows[j]["ProjectedPercentage"]).ToString("##0.00") + "%)";
                        shape.Fill.SolidColor.Color = Color.Black;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkOrange;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + 170 + 170, t + 4 * 20, 200, 20));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.None;
                        shape.Line.FillType = FillFormatType.None;
                        shape.TextFrame.Text = "Shortfall (" + Convert.ToDouble(dtClient.Rows[j]["ShortfallPercentage"]).ToString("##0.00") + "%)";
                        shape.Fill.SolidColor.Color = Color.Red;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.Red;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        Single first = Single.Parse(dtClient.Rows[j]["CompletionPercentage"].ToString());
                        Single second = Single.Parse(dtClient.Rows[j]["ProjectedPercentage"].ToString());
                        Single third = Single.Parse(dtClient.Rows[j]["ShortfallPercentage"].ToString());

                        // The bars for the last possible tile, j = 17, start at x = 515 on y =
                        // 580.
                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l, t + 5 * 20, first, 10));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.Solid;
                        shape.Line.FillType = FillFormatType.None;//Outline Color
                        shape.TextFrame.Text = "";
                        shape.Fill.SolidColor.Color = Color.Green;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + first, t + 5 * 20, second, 10));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.Solid;
                        shape.Line.FillType = FillFormatType.None;//Outline Color
                        shape.TextFrame.Text = "";
                        shape.Fill.SolidColor.Color = Color.Orange;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;

                        shape = presentationSet1.Slides[s].Shapes.AppendShape(ShapeType.Rectangle, new RectangleF(l + first + second, t + 5 * 20, third, 10));
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                        shape.Fill.FillType = FillFormatType.Solid;
                        shape.Line.FillType = FillFormatType.None;//Outline Color
                        shape.TextFrame.Text = "";
                        shape.Fill.SolidColor.Color = Color.Red;
                        shape.TextFrame.TextRange.LatinFont = new TextFont("Arial"); shape.TextFrame.TextRange.FontHeight = 14;
                        shape.TextFrame.TextRange.Fill.FillType = FillFormatType.Solid;
                        shape.TextFrame.TextRange.Fill.SolidColor.Color = Color.DarkGreen;
                        shape.TextFrame.Paragraphs[0].Alignment = TextAlignmentType.Left;
                    }
                }
            }
            else nSlideNo--;
        }
        #endregion
    }
}

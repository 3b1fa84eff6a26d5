// The deck through HTTP POST to the IIS stand-in (test.sh serves src/ on :8081).
// Figures from tests/data/mint.sql; yesterday's NAVs: 101: 20, 102: 50, 103: 20, 104: 110.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using DocumentFormat.OpenXml.Packaging;
using MySql.Data.MySqlClient;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using C = DocumentFormat.OpenXml.Drawing.Charts;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MintES.Tests
{
    public class DeckTests
    {
        const string Base = "http://127.0.0.1:8081/";
        static readonly Lazy<(string Status, string Msg)> Group = new Lazy<(string, string)>(() => Post("103139", "5001", "F", "YOUR_SECRET_KEY"));

        // The site's pptFiles/ folder, where the service saves the decks.
        static readonly string PptFiles = FindPptFiles();

        static string FindPptFiles()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "src", "pptFiles")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "src", "pptFiles");
        }

        static (string Status, string Msg) Post(string bid, string appid, string category, string key)
        {
            string json = "{\"Bid\":\"" + bid + "\",\"appid\":\"" + appid + "\",\"appCategory\":\"" + category + "\",\"secretKey\":\"" + key + "\"}";
            using (var http = new HttpClient { Timeout = TimeSpan.FromMinutes(3) })
            {
                var response = http.PostAsync(Base + "MintExternalService.svc/MintES", new StringContent(json, Encoding.UTF8, "application/json")).Result;
                var answer = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result);
                Assert.Equal(new[] { "Status", "ServiceMSG" }, answer.Keys);
                return (answer["Status"], answer["ServiceMSG"]);
            }
        }

        // Runs a statement on MariaDB, which holds the back office tables as backoffice.*.
        static void Sql(string statement)
        {
            using (var con = new MySqlConnection(ConfigurationManager.ConnectionStrings["MySql"].ConnectionString))
            {
                con.Open();
                new MySqlCommand(statement, con).ExecuteNonQuery();
            }
        }

        // The texts of each slide, in presentation order.
        static List<List<string>> Slides(string path)
        {
            using (var doc = PresentationDocument.Open(path, false))
            {
                var part = doc.PresentationPart;
                return part.Presentation.SlideIdList.Elements<DocumentFormat.OpenXml.Presentation.SlideId>()
                    .Select(id => ((SlidePart)part.GetPartById(id.RelationshipId)).Slide.Descendants<A.Text>().Select(t => t.Text).ToList())
                    .ToList();
            }
        }

        // The category slots of the chart on the slide whose first text is the title: each label,
        // or null for an empty slot.
        static string[] ChartCategories(string path, string title)
        {
            using (var doc = PresentationDocument.Open(path, false))
            {
                var slide = doc.PresentationPart.SlideParts.Single(p => p.Slide.Descendants<A.Text>().First().Text == title);
                var cache = slide.ChartParts.Single().ChartSpace.Descendants<C.CategoryAxisData>().Single().Descendants<C.StringCache>().Single();
                var labels = new string[cache.PointCount.Val.Value];
                foreach (var point in cache.Elements<C.StringPoint>()) labels[point.Index.Value] = point.NumericValue.Text;
                return labels;
            }
        }

        // The cached texts and values of the chart on a slide whose first text starts with title.
        static List<string> ChartTexts(string path, string title)
        {
            using (var doc = PresentationDocument.Open(path, false))
                return doc.PresentationPart.SlideParts.First(p => p.Slide.Descendants<A.Text>().First().Text.StartsWith(title))
                    .ChartParts.Single().ChartSpace.Descendants<C.NumericValue>().Select(v => v.Text).ToList();
        }

        static List<List<string>> Deck((string Status, string Msg) answer)
        {
            Assert.Equal("True", answer.Status);
            Assert.True(File.Exists(Path.Combine(PptFiles, answer.Msg)), answer.Msg);
            return Slides(Path.Combine(PptFiles, answer.Msg));
        }

        // The goal card's three percentage labels that follow the goal's name.
        static string[] Card(List<string> slide, string goal)
        {
            int i = slide.IndexOf(goal);
            Assert.True(i >= 0, goal);
            return slide.Skip(i).Where(t => Regex.IsMatch(t, "^(Completed|Projected|Shortfall) \\(")).Take(3).ToArray();
        }

        [Fact]
        public void GroupDeckShowsTheSampleFigures()
        {
            var deck = Deck(Group.Value);
            // The answer names the deck in pptFiles/, not the server's path to it.
            Assert.Equal("103139_5001.pptx", Group.Value.Msg);
            Assert.Equal(22, deck.Count);
            var cagr = deck[7];
            Assert.StartsWith("Portfolio As On ", cagr[0]);
            // Open lots at cost: lot 1's 500 unredeemed units x 10 = 5000, 16000, 1818, 10500, 1100,
            // four SIPs of 5000, 10400 = 64818; at yesterday's NAV: 500x20 + 1100x20 + 110x110 +
            // 200x50 + 200x50 + 100x110 = 75100; gain 75100 - 64818 = 10282.
            Assert.Contains("(₹)64,818", cagr);
            Assert.Contains("(₹)75,100", cagr);
            Assert.Contains("(₹)10,282", cagr);
            // Schemes 101 and 102 are marked G in backoffice.sql; 101's open lot: 500 x 10 / 500 x 20.
            var green = deck.Single(s => s[0] == "Category – Green Schemes");
            Assert.Contains("Alpha Bluechip Fund - Growth", green);
            Assert.Equal("5,000", green[green.IndexOf("Alpha Bluechip Fund - Growth") + 1]);
            // College Fund: 50 % of folio 1 (500 x 20) + folio 4 (200 x 50) = 15000 of 2000000 = 0.75 %.
            var goals = deck.Single(s => s[0] == "Goal Summary");
            Assert.Contains("₹15,000", goals);
            Assert.Equal("Completed (0.75%)", Card(goals, "College Fund")[0]);
        }

        [Fact]
        public void GroupDeckChartsAndSipTableShowEveryRow()
        {
            // Each client's name row (its SIP sum) comes before that client's scheme rows.
            var sip = Deck(Group.Value).Single(s => s[0] == " Current SIP");
            Assert.Equal(new[] { "Jamie Morgan", "₹ 5,000", "Alpha Midcap Fund - Growth", "₹ 5,000",
                                 "Riley Morgan", "₹ 5,000", "Alpha Midcap Fund - Growth", "₹ 5,000", "Grand Total" },
                         sip.Skip(sip.IndexOf("Sum of Amount (₹)") + 1).Take(9));
            // Gold: 10 % of 103 (22000); other: 10 % of 102 (20000).
            var pie = ChartCategories(Path.Combine(PptFiles, Group.Value.Msg), "Portfolio By Asset Allocation");
            Assert.Equal(new[] { "Equity", "Debt", "Gold", "Other" }, pie.Select(c => c.Substring(0, c.IndexOf(' '))));
            // The group holds all four fact sheets: eight sectors, fewer than the ten slots.
            var sectors = ChartCategories(Path.Combine(PptFiles, Group.Value.Msg), "Top Sectors");
            Assert.Equal(new[] { "AAA", "Automobile", "Consumer", "Energy", "Financials", "Healthcare", "Information Technology", "Sovereign" },
                         sectors.OrderBy(c => c, StringComparer.Ordinal));
        }

        [Fact]
        public void GoalCardCapsPercentagesOfAnOverFundedGoal()
        {
            // Flat Repairs: 10 % of the flat at 300000 = 30000 against 25000 (120 %); projected
            // 30000 x 1.08 = 32400 (129.6 %); shortfall 25000 - 32400 < 0, so clamped to 0.
            var goals = Deck(Group.Value).Single(s => s[0] == "Goal Summary");
            Assert.Equal(new[] { "Completed (100.00%)", "Projected (100.00%)", "Shortfall (0.00%)" }, Card(goals, "Flat Repairs"));
        }

        [Fact]
        public void CategoryAGivesTheApplicantsOwnFigures()
        {
            var answer = Post("103139", "5002", "A", "YOUR_SECRET_KEY");
            var cagr = Deck(answer)[7];
            // Jamie's lots only (folios 1-4): 5000 + 16000 + 1818 + 10500 + 1100 + 5000 + 5000 = 44418
            // at cost, 10000 + 22000 + 12100 + 10000 = 54100 now; the group's 64818 / 75100 add Riley's
            // 5000 + 5000 + 10400 / 10000 + 11000.
            Assert.Contains("(₹)44,418", cagr);
            Assert.Contains("(₹)54,100", cagr);
            Assert.DoesNotContain("(₹)75,100", cagr);
        }

        [Fact]
        public void ClientWithoutHoldingsGetsADeckOfZeros()
        {
            // Casey (5004) has no folios: every sum of the journey, CAGR and cap queries is NULL.
            var deck = Deck(Post("103139", "5004", "A", "YOUR_SECRET_KEY"));
            string path = Path.Combine(PptFiles, "103139_5004.pptx");
            Assert.Contains("Market Value [ Rs.  ]", ChartTexts(path, "My Journey"));
            Assert.Equal(new[] { "(₹)", "(₹)", "(₹)", "0.00%" }, deck[7].Skip(deck[7].IndexOf("CAGR %") + 1).Take(4));
            Assert.Contains("Large Cap : 0.00 %", ChartTexts(path, "Category Allocation"));
        }

        [Fact]
        public void GreenSlideWithNoGreenSchemeIsEmpty()
        {
            Sql("UPDATE backoffice.schMarking SET schType = 'X' WHERE schType = 'G'");
            try
            {
                var green = Deck(Post("103139", "5002", "A", "YOUR_SECRET_KEY")).Single(s => s[0] == "Category – Green Schemes");
                Assert.DoesNotContain("Alpha Bluechip Fund - Growth", green);
                Assert.Equal(new[] { "Total", "0.00", "0.00" }, green.SkipWhile(t => t != "Total").Take(3));
            }
            finally { Sql("UPDATE backoffice.schMarking SET schType = 'G' WHERE schType = 'X'"); }
        }

        [Fact]
        public void WrongKeyIsRefused()
        {
            Assert.Equal(("False", "Invalid Secret Key"), Post("103139", "5001", "F", "WRONG_KEY"));
        }

        [Fact]
        public void TraversalInBidIsRefusedAndWritesNothing()
        {
            // pptFiles/ + "../" + "_5001.pptx" would land in src/.
            string escaped = Path.Combine(PptFiles, "..", "_5001.pptx");
            Assert.Equal(("False", "Invalid file name."), Post("../", "5001", "F", "YOUR_SECRET_KEY"));
            Assert.False(File.Exists(escaped), escaped);
        }
    }
}

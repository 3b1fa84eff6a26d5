// The service class called directly. Figures from tests/data/*.sql (day d = CURDATE() - (1001 - d)).
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Xunit;

namespace MintES.Tests
{
    public class AllocationTests
    {
        static DateTime Day(int d) => DateTime.Today.AddDays(d - 1001);
        static string Ymd(DateTime d) => d.ToString("yyyy-MM-dd");
        static double Cell(DataTable t, int row, string column) => Convert.ToDouble(t.Rows[row][column]);

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AllocationOverAllTimeFromTheBackOffice(bool sinceInception)
        {
            var svc = new MintExternalService();
            string from = Ymd(Day(0)), to = Ymd(Day(1000));
            var t = sinceInception ? svc.AllocationSinceInception("103139", "10005001", from, to)
                                   : svc.AllocationYTD("103139", "10005001", from, to);
            Assert.Equal(new[] { "Opening Balance", "Purchase", "Switch In", "Switch Out", "Div. PayOut", "Redemption",
                                 "Net Addition", "Closing Balance", "Net Gain", "XIRR Return(%) :" },
                         t.Rows.Cast<DataRow>().Select(r => r["Head"].ToString()));
            // Purchases 10000 + 16000 + 1818 + 10500 + 1100 + 4 x 5000 + 10400 = 69818; payouts
            // 500 + 500; redemption 8000; closing 500x20 + 200x50 + 200x50 + 1100x20 + 110x110 + 100x110.
            Assert.Equal(69818, Cell(t, 1, "TOTAL"));
            Assert.Equal(69818 - 1000 - 8000, Cell(t, 6, "TOTAL"));
            Assert.Equal(75100, Cell(t, 7, "TOTAL"));
            Assert.Equal(75100 + 8000 + 1000 - 0 - 69818, Cell(t, 8, "TOTAL"));

            // The same dated flows from backoffice.sql: purchases negative, the sale and payouts
            // positive, the closing value at toDate. The reported rate (rounded to 4 places of the
            // fraction) must bracket the root of their net present value.
            var month = DateTime.Today.AddMonths(-1);
            var sip = new DateTime(month.Year, month.Month, 1);
            var flows = new[] {
                (Day(0), -10000.0), (Day(200), -16000), (Day(636), -1818), (Day(500), -10500), (Day(1000), -1100),
                (Day(900), -5000), (sip, -5000), (Day(900), -5000), (sip, -5000), (Day(400), -10400),
                (Day(600), 8000), (Day(636), 500), (Day(1000), 500), (Day(1000), 75100) };
            Func<double, double> npv = r => flows.Sum(f => f.Item2 / Math.Pow(1 + r, (f.Item1 - Day(0)).TotalDays / 365));
            double rate = Cell(t, 9, "TOTAL") / 100;
            Assert.True(npv(rate - 0.0002) > 0 && npv(rate + 0.0002) < 0, "XIRR " + rate);
        }

        [Fact]
        public void AllocationYTDReadsDayFirstDatesInADayFirstCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                var ymd = new MintExternalService().AllocationYTD("103139", "10005001", Ymd(Day(0)), Ymd(Day(1000)));
                CultureInfo.CurrentCulture = new CultureInfo("en-IN");
                // toDate is yesterday, so the closing balance is valued from navexl.
                var dmy = new MintExternalService().AllocationYTD("103139", "10005001", Day(0).ToString("dd-MM-yyyy"), Day(1000).ToString("dd-MM-yyyy"));
                Func<DataTable, string[]> rows = t => t.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
                Assert.Equal(75100, Cell(dmy, 7, "TOTAL"));
                Assert.Equal(rows(ymd), rows(dmy));
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void AllocationSinceInceptionValuesTheClosingBalanceAtToDate()
        {
            // All units at day 900's NAVs (101: 19, 102: 50, 103: 19.5, 104: 109):
            // 500x19 + 400x50 + 1100x19.5 + 210x109 = 9500 + 20000 + 21450 + 22890.
            var t = new MintExternalService().AllocationSinceInception("103139", "10005001", Ymd(Day(0)), Ymd(Day(900)));
            Assert.Equal("Closing Balance", t.Rows[7]["Head"]);
            Assert.Equal(new double[] { 29500, 21450, 22890, 73840 }, new[] { "EQUITY", "HYBRID", "DEBT", "TOTAL" }.Select(c => Cell(t, 7, c)));
        }

        [Fact]
        public void CashFlowSummaryOverAWindowWithASaleAPurchaseAndAPayout()
        {
            // Days 600-636 hold the sale of 500 units of 101 at 16 (8000), 100 units of 103 at 18.18
            // (1818) and a 500 payout on 103.
            var t = new MintExternalService().cashFlowSummary("5001", Ymd(Day(600)), Ymd(Day(636)), false);
            Assert.Equal(new[] { "Opening Balance :", "Purchase", "Switch", "SwitchOut", "divPayout", "Redemption",
                                 "Net Addition :", "Closing Balance :", "Net Gain :", "XIRR :" },
                         t.Rows.Cast<DataRow>().Select(r => r["head"].ToString()));
            // Opening at day 599: 1000 x 15.99 + 1000 x 17.995 + 2 x 100 x 105.99 = 55183.
            // Closing at day 636: 500 x 16.36 + 1100 x 18.18 + 2 x 100 x 106.36 = 49450.
            double[] expected = { 55183, 1818, 0, 0, 500, 8000, 1818 - 500 - 8000, 49450, 49450 + 8000 + 500 - 55183 - 1818 };
            Assert.Equal(expected, Enumerable.Range(0, 9).Select(i => Cell(t, i, "total")));
            // Equity alone: 8180 + 8000 - 15990.
            Assert.Equal(190, Cell(t, 8, "equity"));
        }

        [Theory]
        [InlineData(500, 6, 2.5, 30)]   // j = 1 .. 30 (2.5 x 12)
        [InlineData(1000, 12, 0, 0)]
        public void FutureValueOfSipSumsMonthlyCompoundingOverYrsTimes12(double sip, double rate, double yrs, int terms)
        {
            // Geometric sum q + q^2 + ... + q^terms with q = 1 + rate / 1200.
            double q = 1 + rate / 1200;
            double expected = terms == 0 ? 0 : sip * q * (Math.Pow(q, terms) - 1) / (q - 1);
            Assert.Equal(expected, new MintExternalService().CalculateFVofSIP(sip, rate, yrs), 6);
        }
    }
}

/*
 * Builds a table of portfolio movements and returns between two dates for the given bid and client
 * group. AllocationYTD runs one SQL query that yields opening balance, purchases, switches,
 * dividend payouts, redemptions and closing balance. Each of these is split into equity, hybrid
 * and debt by the scheme's objective text. It then inserts computed Net Addition and Net Gain
 * rows. Next it fetches dated cash flows for each class and for all classes, places each series
 * between the opening and closing balances, and passes it to Xirr.Algorithms.CalculateXIRR to
 * build a final return row. Every query gets the same four parameters from
 * AddAllocationParameters, and each one opens and then closes the shared Con connection in turn.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Xirr;

namespace MintES
{
    public partial class MintExternalService : IMintExternalService
    {
        private static void AddAllocationParameters(SqlCommand cmd, string xBid, string xCid, string fromDate, string toDate)
        {
            cmd.Parameters.AddWithValue("@bid", xBid ?? "");
            cmd.Parameters.AddWithValue("@bidcid", xBid + xCid);
            // The dates go to the server as strings, not as DateTime values, so how they compare
            // with navdt and payout_date depends on those column types and on the server's
            // conversion rules.
            cmd.Parameters.AddWithValue("@fromDate", fromDate ?? "");
            cmd.Parameters.AddWithValue("@toDate", toDate ?? "");
        }

        /// <summary>
        /// Returns a ten-row table in ord order: the seven aggregate rows from SQL, plus Net
        /// Addition (ord 7), Net Gain (ord 9) and XIRR Return (ord 10) inserted at their places.
        /// fromDate and toDate must also parse with Convert.ToDateTime under the current culture,
        /// because both become cash-flow dates. Con must be closed on entry, since every query here
        /// calls Con.Open, and SqlConnection.Open throws on a connection that is already open.
        /// </summary>
        public DataTable AllocationYTD(string xBid, string xCid, string fromDate, string toDate)
        {
            string exlcon;
            string fcodecon;
            string eqty = ""; string hybrid = "";
            string debt = "";
            string total = "";
            // fcodecon is a single space that is spliced into every query where a further
            // condition could go, so it adds no filter.
            fcodecon = " ";
            // toDate must be at least 10 characters, with day at 0-1, month at 3-4 and year at
            // 6-9. A shorter value throws ArgumentOutOfRangeException. The separator is normalised
            // to '-' so it can be compared with yesterday.
            string cdate = toDate.Substring(0, 2) + "-" + toDate.Substring(3, 2) + "-" + toDate.Substring(6, 4);          
            // This is yesterday as dd-MM-yyyy. For example, if today is 05-03-2024, yesterday is
            // 04-03-2024.
            string yesterday = String.Concat (DateTime.Today.AddDays (-1).Day.ToString().PadLeft(2,'0'),"-", DateTime.Today.AddDays(-1).Month.ToString().PadLeft(2,'0'), "-", DateTime.Today.AddDays(-1).Year.ToString());
            // When toDate is yesterday, the closing balance values units with the navexl table.
            // Otherwise it builds a derived table of navexlc rows, each at the latest navdate on
            // or before @toDate for its exlcode, limited to exlcodes of schemes this group has
            // purchased.
            if (cdate != yesterday)
            exlcon= " (select t.exlcode,t.navdate,t.nav from navexlc t,(select distinct fcode,scode from purchase WITH (NOLOCK) "
                           + " where " + "   bid=@bid" + " and  cid in (select right(userid,8) from login WITH (NOLOCK) "
                           + " where  (grp_lead=@bidcid or userid=@bidcid)) " + ") p,schmst s "
                           + "  where s.exlcode=t.exlcode and p.fcode=s.fcode and p.scode = s.scode and " + " navdate = (select max(navdate) from navexlc "
                           + ",(select distinct fcode,scode from purchase WITH (NOLOCK) "
                           + " where " + "   bid=@bid" + " and  cid in (select right(userid,8) from login WITH (NOLOCK) "
                           + " where  (grp_lead=@bidcid or userid=@bidcid)) " + ") p,schmst s "
                           + "  where s.exlcode=t.exlcode and p.fcode=s.fcode and p.scode = s.scode and " + "" + " navexlc.exlcode=t.exlcode and navdate<=@toDate " + "" + " " + " " + " " + ")" + " " + " " + " " + ")";
            else
                exlcon = " navexl ";

            // One UNION query that yields rows for ord 1 Opening Balance, 2 Purchase, 3 Switch In,
            // 4 Switch Out, 5 Div. PayOut, 6 Redemption and 8 Closing Balance. Each branch
            // aggregates without GROUP BY, so it returns one row even when nothing matches, and
            // the outer isnull turns those NULL sums into 0. The positional Rows[n] indexing later
            // depends on this fixed count of seven rows. Objective text containing 'Equity:'
            // counts as EQUITY, 'Hybrid:' as HYBRID, and anything else as DEBT. The outer floor
            // drops fractions, so 1234.99 becomes 1234.
            string sqlComm = "" + "  " + "select ord,Head,EQUITY=isnull(floor(EQUITY),0.00),HYBRID=isnull(floor(HYBRID),0.00),DEBT=isnull(floor(DEBT),0.00),TOTAL=isnull(floor(TOTAL),0.00) from ( " + "" + "  select ord=1,Head='Opening Balance',  EQUITY=round(sum(case when s.objective like '%Equity:%' then CurrAmt else 0 end),2) ,HYBRID=round(sum(case when s.objective like '%Hybrid:%' then CurrAmt else 0 end),2) ,DEBT=round(sum(case when s.objective Not like '%Equity:%' and s.objective Not like '%Hybrid:%' then CurrAmt else 0 end),2) ,TOTAL=sum(CurrAmt)  from ( select   " + " t.fcode,t.scode,foliono,CurrAmt= case when n.nav=0 then dbo.fsfcost(@bid,t.fcode,t.scode,t.foliono) else sum(units)*n.nav end  from   (select fcode,scode,foliono,units=isnull(units,0) from Purchase WITH (NOLOCK) "
                    + " where   navdt<@fromDate" + "   and bid=@bid and cid in (select right(userid,8) from login WITH (NOLOCK) "
                    + " where  (grp_lead=@bidcid or userid=@bidcid) ) " + fcodecon + " " + "" + " union all  " + " " + "  select  fcode,scode,foliono,units=isnull(units,0)*-1 from sell WITH (NOLOCK) "
                    + " where  bid=@bid" + "  and navdt<@fromDate" + "   and cid in (select right(userid,8) from login WITH (NOLOCK) "
                    + " where  (grp_lead=@bidcid or userid=@bidcid)) " + fcodecon + " " + ")t,  " + "" + " "
                    + "(select t.exlcode,t.navdate,t.nav from navexlc t,(select distinct fcode,scode from purchase WITH (NOLOCK) "
                    + " where " + "   bid=@bid" + fcodecon + " and  cid in (select right(userid,8) from login WITH (NOLOCK) "
                    + " where  (grp_lead=@bidcid or userid=@bidcid)) " + ") p,schmst s "
                    + "  where s.exlcode=t.exlcode and p.fcode=s.fcode and p.scode = s.scode and " + " navdate = (select max(navdate) from navexlc "
                    + ",(select distinct fcode,scode from purchase WITH (NOLOCK) "
                    + " where " + "   bid=@bid" + fcodecon + " and  cid in (select right(userid,8) from login WITH (NOLOCK) "
                    + " where  (grp_lead=@bidcid or userid=@bidcid)) " + ") p,schmst s "
                    + "  where s.exlcode=t.exlcode and p.fcode=s.fcode and p.scode = s.scode and " + "" + " navexlc.exlcode=t.exlcode and navdate<@fromDate " + "" + " )" + "    )n,schmst s WITH (NOLOCK) "
                    + " where  s.fcode=t.fcode and s.scode=t.scode and s.exlcode=n.exlcode  " + " group by t.fcode,t.scode,foliono,n.nav  having sum(units)>0)z,schmst s WITH (NOLOCK) "
                    + " where  z.fcode=s.fcode and z.scode=s.scode  " + ""
                    + " union  " + "" + " " + " select  ord=2,Head='Purchase',EQUITY=round(sum(case when s.objective like '%Equity:%' then amount else 0 end),2),HYBRID=round(sum(case when s.objective like '%Hybrid:%' then amount else 0 end),2) ,DEBT=round(sum(case when s.objective Not like '%Equity:%' and  s.objective Not like '%Hybrid:%'  then amount else 0 end),2) ,TOTAL=sum(amount) from purchase p,schmst s WITH (NOLOCK) " + "" + " "
                    + " where  p.fcode=s.fcode and p.scode=s.scode and bid=@bid" + " and cid in  " + "" + " (select right(userid,8) from login WITH (NOLOCK) "
                    + " where  (grp_lead=@bidcid or userid=@bidcid) ) and navdt between @fromDate and @toDate" + " and cancelled in ('NOR','SIP','PRP','NEW','RVS','SRV','BON') " + fcodecon + " " + "" + "  " + " union  " + "" + " " + " select  ord=3,Head='Switch In',EQUITY=round(sum(case when s.objective like '%Equity:%' then amount else 0 end),2),HYBRID=round(sum(case when s.objective like '%Hybrid:%' then amount else 0 end),2) ,DEBT=round(sum(case when s.objective Not like '%Equity:%' and s.objective Not like '%Hybrid:%'  then amount else 0 end),2) ,TOTAL=sum(amount) from purchase p,schmst s WITH (NOLOCK) " + "" + " "
                    + " where  p.fcode=s.fcode and p.scode=s.scode and bid=@bid" + " and cid in  " + "" + " (select right(userid,8) from login WITH (NOLOCK) "
                    + " where  (grp_lead=@bidcid or userid=@bidcid) ) and navdt between @fromDate and @toDate " + " and cancelled in ('SWI','STI','STP') " + fcodecon + " " + "" + " " + " union  " + "" + " " + " select  ord=4,Head='Switch Out',EQUITY=round(sum(case when s.objective like '%Equity:%' then amount else 0 end),2),HYBRID=round(sum(case when s.objective like '%Hybrid:%' then amount else 0 end),2) ,DEBT=round(sum(case when s.objective Not like '%Equity:%'  and s.objective Not like '%Hybrid:%' then amount else 0 end),2) ,TOTAL=sum(amount) from sell p,schmst s WITH (NOLOCK) " + "" + " "
                    + " where  p.fcode=s.fcode and p.scode=s.scode and bid=@bid" + " and cid in  " + "" + " (select right(userid,8) from login WITH (NOLOCK) "
                    + " where  (grp_lead=@bidcid or userid=@bidcid) ) and navdt between @fromDate and @toDate " + " and cancelled in ('SWO','STO','SWI','STP') " + fcodecon + " " + "" + " " + " union  " + "" + " " + " select  ord=5,Head='Div. PayOut',EQUITY=round(sum(case when s.objective like '%Equity:%' then Div_Amount else 0 end),2),HYBRID=round(sum(case when s.objective like '%Hybrid:%' then DIV_amount else 0 end),2) ,DEBT=round(sum(case when s.objective Not like '%Equity:%' and s.objective Not like '%Hybrid:%' then Div_Amount else 0 end),2) ,TOTAL=sum(Div_Amount) from DivPayOut p,schmst s WITH (NOLOCK) " + "" + " "
                    + " where  p.fund_code=s.fcode and p.scheme_code=s.scode and bid=@bid" + " and cid in  " + "" + " (select right(userid,8) from login WITH (NOLOCK) "
                    + " where  (grp_lead=@bidcid or userid=@bidcid) ) and payout_date between @fromDate and @toDate " + "   " + fcodecon + " " + "" + " " + " union  " + "" + " " + " select  ord=6,Head='Redemption',EQUITY=round(sum(case when s.objective like '%Equity:%' then amount else 0 end),2),HYBRID=round(sum(case when s.objective like '%Hybrid:%' then amount else 0 end),2) ,DEBT=round(sum(case when s.objective Not like '%Equity:%' and  s.objective Not like '%Hybrid:%' then amount else 0 end),2) ,TOTAL=sum(amount) from sell p,schmst s WITH (NOLOCK) " + "" + " "
                    + " where  p.fcode=s.fcode and p.scode=s.scode and bid=@bid" + " and cid in   " + "" + " (select right(userid,8) from login WITH (NOLOCK) "
                    + " where  (grp_lead=@bidcid or userid=@bidcid) ) and navdt between @fromDate and @toDate " + " and cancelled in ('NOR','RVP','SWP') " + fcodecon + " " + "" + " " + " union  " + "" + " " + " select  ord=8,Head='Closing Balance',EQUITY=round(sum(case when s.objective like '%Equity:%' then CurrAmt else 0 end),2),HYBRID=round(sum(case when s.objective like '%Hybrid:%' then CurrAmt else 0 end),2) ,DEBT=round(sum(case when s.objective Not like '%Equity:%' and  s.objective Not like '%Hybrid:%' then CurrAmt else 0 end),2) ,TOTAL=sum(CurrAmt)  " + " " + " from (  select t.fcode,t.scode,foliono,CurrAmt= case when n.nav=0 then dbo.fsfcost(@bid,t.fcode,t.scode,t.foliono) else sum(units)*n.nav end from   (select fcode,scode,foliono,units=isnull(units,0) from Purchase WITH (NOLOCK) "
+ " where   navdt<=@toDate" + "  and   bid=@bid and cid in (select right(userid,8) from login WITH (NOLOCK) "
+ " where  (grp_lead=@bidcid or userid=@bidcid) ) " + fcodecon + " " + "" + " union all  " + " " + "  select  fcode,scode,foliono,units=isnull(units,0)*-1 from sell WITH (NOLOCK) "
+ " where    navdt<=@toDate" + "  and bid=@bid and cid in  "
+ " (select right(userid,8) from login WITH (NOLOCK) "
+ " where  (grp_lead=@bidcid or userid=@bidcid)) " + fcodecon + " " + ")t,  " + "" + " " + exlcon + " n,schmst s WITH (NOLOCK) "
+ " where  s.fcode=t.fcode and s.scode=t.scode and s.exlcode=n.exlcode  " + " group by t.fcode,t.scode,foliono,n.nav  having sum(units)>0 )x,schmst s WITH (NOLOCK) "
+ " where  x.fcode=s.fcode and x.scode=s.scode " + " " + "  ) zz order by ord  ";
            DataSet ds = new DataSet();
            // Both balance branches net purchase units against negated sell units per fund, scheme
            // and folio, and keep only folios with net units above zero. They value each folio as
            // units times NAV, or use dbo.fsfcost when the NAV is 0. Opening uses transactions and
            // NAVs dated before @fromDate; closing uses transactions up to @toDate and the NAV
            // source chosen in exlcon.
            SqlCommand cmd1 = new SqlCommand(sqlComm, Con);
            // A timeout of 0 lets this query run without limit; the later cash-flow adapters keep
            // the default SqlCommand timeout of 30 seconds.
            cmd1.CommandTimeout = 0;
            // All four names used in the text, @bid, @bidcid, @fromDate and @toDate, must be bound
            // before Fill, or the server rejects the query.
            AddAllocationParameters(cmd1, xBid, xCid, fromDate, toDate);
            SqlDataAdapter da1 = new SqlDataAdapter(cmd1);

            // Open and Close wrap each Fill in try/finally, so Con is closed again even when the
            // query throws. Every later Con.Open in this method relies on that.
            Con.Open();
            try { da1.Fill(ds); }
            finally { Con.Close(); }
            // Net Addition = Purchase + Switch In - Switch Out - Div. PayOut - Redemption, read
            // from rows 1 to 5. For example, 1000 + 200 - 100 - 50 - 300 gives 750.
            DataRow dr = ds.Tables[0].NewRow();
            dr["ord"] = "7";
            dr["Head"] = "Net Addition";
            dr["EQUITY"] = ((Convert.ToDouble(ds.Tables[0].Rows[1]["EQUITY"])) + (Convert.ToDouble(ds.Tables[0].Rows[2]["EQUITY"])) - (Convert.ToDouble(ds.Tables[0].Rows[3]["EQUITY"])) - (Convert.ToDouble(ds.Tables[0].Rows[4]["EQUITY"])) - (Convert.ToDouble(ds.Tables[0].Rows[5]["EQUITY"])));
            dr["HYBRID"] = ((Convert.ToDouble(ds.Tables[0].Rows[1]["HYBRID"])) + (Convert.ToDouble(ds.Tables[0].Rows[2]["HYBRID"])) - (Convert.ToDouble(ds.Tables[0].Rows[3]["HYBRID"])) - (Convert.ToDouble(ds.Tables[0].Rows[4]["HYBRID"])) - (Convert.ToDouble(ds.Tables[0].Rows[5]["HYBRID"])));
            dr["DEBT"] = ((Convert.ToDouble(ds.Tables[0].Rows[1]["DEBT"])) + (Convert.ToDouble(ds.Tables[0].Rows[2]["DEBT"])) - (Convert.ToDouble(ds.Tables[0].Rows[3]["DEBT"])) - (Convert.ToDouble(ds.Tables[0].Rows[4]["DEBT"]))- (Convert.ToDouble(ds.Tables[0].Rows[5]["DEBT"])));
            dr["TOTAL"] = ((Convert.ToDouble(ds.Tables[0].Rows[1]["TOTAL"])) + (Convert.ToDouble(ds.Tables[0].Rows[2]["TOTAL"])) - (Convert.ToDouble(ds.Tables[0].Rows[3]["TOTAL"])) - (Convert.ToDouble(ds.Tables[0].Rows[4]["TOTAL"])) - (Convert.ToDouble(ds.Tables[0].Rows[5]["TOTAL"])));
            // Inserting at index 6 puts Net Addition before Closing Balance, which moves from
            // index 6 to index 7. Every later use of Rows[7] depends on this insert having run
            // first.
            ds.Tables[0].Rows.InsertAt(dr, 6);

            DataRow dr1 = ds.Tables[0].NewRow();
            dr1["ord"] = "9";
            dr1["Head"] = "Net Gain";

            // Net Gain = Closing + Redemption + Div. PayOut + Switch Out - Opening - Purchase -
            // Switch In, with Closing now at index 7. For example, closing 5000, redemption 300,
            // dividends 50, switch out 100, opening 4000, purchase 1000 and switch in 200 give
            // 250.
            dr1["EQUITY"] = ((Convert.ToDouble(ds.Tables[0].Rows[7]["EQUITY"])) + (Convert.ToDouble(ds.Tables[0].Rows[5]["EQUITY"]))+ (Convert.ToDouble(ds.Tables[0].Rows[4]["EQUITY"])) + (Convert.ToDouble(ds.Tables[0].Rows[3]["EQUITY"])) - (Convert.ToDouble(ds.Tables[0].Rows[0]["EQUITY"])) - (Convert.ToDouble(ds.Tables[0].Rows[1]["EQUITY"])) - (Convert.ToDouble(ds.Tables[0].Rows[2]["EQUITY"])));
            dr1["HYBRID"] = ((Convert.ToDouble(ds.Tables[0].Rows[7]["HYBRID"])) + (Convert.ToDouble(ds.Tables[0].Rows[5]["HYBRID"]))+ (Convert.ToDouble(ds.Tables[0].Rows[4]["HYBRID"])) + (Convert.ToDouble(ds.Tables[0].Rows[3]["HYBRID"])) - (Convert.ToDouble(ds.Tables[0].Rows[0]["HYBRID"])) - (Convert.ToDouble(ds.Tables[0].Rows[1]["HYBRID"])) - (Convert.ToDouble(ds.Tables[0].Rows[2]["HYBRID"])));
            dr1["DEBT"] = ((Convert.ToDouble(ds.Tables[0].Rows[7]["DEBT"])) + (Convert.ToDouble(ds.Tables[0].Rows[5]["DEBT"])) + (Convert.ToDouble(ds.Tables[0].Rows[4]["DEBT"])) + (Convert.ToDouble(ds.Tables[0].Rows[3]["DEBT"])) - (Convert.ToDouble(ds.Tables[0].Rows[0]["DEBT"])) - (Convert.ToDouble(ds.Tables[0].Rows[1]["DEBT"])) - (Convert.ToDouble(ds.Tables[0].Rows[2]["DEBT"])));
            dr1["TOTAL"] = ((Convert.ToDouble(ds.Tables[0].Rows[7]["TOTAL"])) + (Convert.ToDouble(ds.Tables[0].Rows[5]["TOTAL"])) + (Convert.ToDouble(ds.Tables[0].Rows[4]["TOTAL"])) + (Convert.ToDouble(ds.Tables[0].Rows[3]["TOTAL"])) - (Convert.ToDouble(ds.Tables[0].Rows[0]["TOTAL"])) - (Convert.ToDouble(ds.Tables[0].Rows[1]["TOTAL"])) - (Convert.ToDouble(ds.Tables[0].Rows[2]["TOTAL"])));
            // Inserted at index 8, after Closing Balance, which leaves rows 0 to 8 holding ord 1
            // to 9 in order.
            ds.Tables[0].Rows.InsertAt(dr1, 8);






            // eps and imax are passed unchanged to each of the four CalculateXIRR calls below.
            double eps = 1e-4;                //         precision (.0001)
            //-------------------------------------------------------- variables
            int imax = 100;

            double equtxirr = 0;
            double hybxirr = 0;
            double debtxirr = 0;
            double xirr = 0;
            int j = 0;
            // k counts the two extra cash-flow slots for the opening and closing balances around
            // the fetched transactions. Both j and k are reset before each new series is built.
            int k = 2;

            // A class whose Opening + Purchase + Switch In is zero gets "0.00" without any query;
            // otherwise its XIRR is computed. These values are already floored whole numbers from
            // the query, so comparing them with 0 is exact.
            if (((Convert.ToDouble(ds.Tables[0].Rows[0]["EQUITY"])) + ((Convert.ToDouble(ds.Tables[0].Rows[1]["EQUITY"])) + ((Convert.ToDouble(ds.Tables[0].Rows[2]["EQUITY"])))) == 0))
                eqty = "0.00";
            else
            {
                // Fetches equity cash flows in the period, ordered by date. Purchase amounts are
                // negated and exclude the codes DRI and DIR; sell amounts and dividend payouts
                // stay positive. Rows are limited to clients whose login matches @bidcid through
                // grp_lead or userid, and to schemes whose objective contains 'Equity:'.
                SqlDataAdapter da11 = new SqlDataAdapter("select cid,amount,tdate,s.fcode,s.scode,foliono from "
    + " (select cid,amount,tdate,fcode,scode,foliono from (  "
    + "  select cid,amount=amount*-1,tdate=navdt,fcode,scode,foliono  from Purchase WITH (NOLOCK) "
    + " where  bid=@bid" + fcodecon + " and navdt between @fromDate and @toDate  " 
    + "  and cancelled not in ('DRI','DIR') "
    + " union all  " + " " + "  select cid,amount,tdate=navdt,fcode,scode,foliono  from sell WITH (NOLOCK) "
    + " where   bid=@bid" + fcodecon + " and navdt between @fromDate and @toDate  " + "" + " union all"
    + " select cid,amount=div_amount,tdate=payout_date,fcode=fund_code,scode=scheme_code,"
    + " foliono=folio_no from DivPayOut  WITH (NOLOCK) "
    + " where  bid=@bid" + " " + fcodecon + " " + "" + " and payout_date between @fromDate and @toDate" + ") a , login l "
    + " where (grp_lead=@bidcid or userid=@bidcid) and a.cid=right(l.userid,8) "
    + " " + " ) zz,schmst s where zz.fcode=s.fcode and zz.scode=s.scode and "
    + " s.objective like '%Equity:%'"
    + " order by tdate ", Con);
                AddAllocationParameters(da11.SelectCommand, xBid, xCid, fromDate, toDate);
                DataSet ds11 = new DataSet();
                Con.Open();
                try { da11.Fill(ds11); }
                finally { Con.Close(); }
                j = 0;
                k = 2;

                // The array holds one slot per fetched row plus k, so every slot gets filled:
                // index 0 for the opening balance, 1 to n for the transactions, and n+1 for the
                // closing balance.
                CashFlow[] cf = new CashFlow[ds11.Tables[0].Rows.Count + k];
                // The opening balance goes in negated at fromDate, the same sign as a purchase,
                // and the closing balance goes in positive at toDate. For example, opening 1000,
                // one purchase of 500 and closing 1600 give the flows -1000, -500 and +1600.
                cf[j] = new CashFlow(Convert.ToDecimal(ds.Tables[0].Rows[0]["EQUITY"]) * (-1), Convert.ToDateTime(fromDate));
                j = j + 1;

                foreach (DataRow dr12 in ds11.Tables[0].Rows)
                {
                    cf[j] = new CashFlow(Convert.ToDecimal(dr12["amount"]), Convert.ToDateTime(dr12["tdate"]));
                    j = j + 1;
                }


                // Rows[7] is Closing Balance only because Net Addition was inserted at index 6
                // earlier.
                cf[j] = new CashFlow(Convert.ToDecimal(ds.Tables[0].Rows[7]["EQUITY"]), Convert.ToDateTime(toDate));
                j = j + 1;

                var x = Xirr.Algorithms.CalculateXIRR(cf, eps, imax);
                // The rate is rounded to four decimal places and then multiplied by 100, so
                // 0.123456 becomes 0.1235 and then about 12.35, with the exact digits subject to
                // double arithmetic.
                equtxirr = Math.Round(x.Value, 4) * 100;
                // The rate string is kept when the period had transactions or when the three
                // inflow rows sum above zero. A zero sum never reaches this branch, so "0.00" here
                // only results from no transactions together with a negative sum.
                if (ds11.Tables[0].Rows.Count > 0 || (Convert.ToDouble(ds.Tables[0].Rows[0]["EQUITY"]) + Convert.ToDouble(ds.Tables[0].Rows[1]["EQUITY"]) + Convert.ToDouble(ds.Tables[0].Rows[2]["EQUITY"])) > 0)
                    eqty = equtxirr.ToString();
                else
                    eqty = "0.00";
            }            
            // Hybrid repeats the equity steps with the HYBRID columns and a query filtered on
            // objective containing 'HYBRID:'.
            if ((Convert.ToDouble(ds.Tables[0].Rows[0]["HYBRID"]) + ((Convert.ToDouble(ds.Tables[0].Rows[1]["HYBRID"])) + ((Convert.ToDouble(ds.Tables[0].Rows[2]["HYBRID"])))) == 0))
                hybrid = "0.00";
            else
            {
                SqlDataAdapter da13 = new SqlDataAdapter("select cid,amount,tdate,s.fcode,s.scode,foliono from "
    + " (select cid,amount,tdate,fcode,scode,foliono from (  "
    + "  select cid,amount=amount*-1,tdate=navdt,fcode,scode,foliono  from Purchase WITH (NOLOCK) "
    + " where  bid=@bid" + fcodecon + " and navdt between @fromDate and @toDate  " 
    + "  and cancelled not in ('DRI','DIR') "
    + " union all  " + " " + "  select cid,amount,tdate=navdt,fcode,scode,foliono  from sell WITH (NOLOCK) "
    + " where   bid=@bid" + fcodecon + " and navdt between @fromDate and @toDate  " + "" + " union all"
    + " select cid,amount=div_amount,tdate=payout_date,fcode=fund_code,scode=scheme_code,"
    + " foliono=folio_no from DivPayOut  WITH (NOLOCK) "
    + " where  bid=@bid" + " " + fcodecon + " " + "" + " and payout_date between @fromDate and @toDate" + ") a , login l "
    + " where (grp_lead=@bidcid or userid=@bidcid) and a.cid=right(l.userid,8) "
    + " " + " ) zz,schmst s where zz.fcode=s.fcode and zz.scode=s.scode and "
    + " s.objective like '%HYBRID:%'"
    + " order by tdate ", Con);
                AddAllocationParameters(da13.SelectCommand, xBid, xCid, fromDate, toDate);

                DataSet ds13 = new DataSet();
                Con.Open();
                try { da13.Fill(ds13); }
                finally { Con.Close(); }
                j = 0;
                k = 2;
                // Same layout as the equity series: opening HYBRID negated at fromDate, then each
                // fetched flow, then closing HYBRID from Rows[7] at toDate.
                CashFlow[] cf9 = new CashFlow[ds13.Tables[0].Rows.Count + k];
                cf9[j] = new CashFlow(Convert.ToDecimal(ds.Tables[0].Rows[0]["HYBRID"]) * (-1), Convert.ToDateTime(fromDate));
                j = j + 1;

                foreach (DataRow dr14 in ds13.Tables[0].Rows)
                {
                    cf9[j] = new CashFlow(Convert.ToDecimal(dr14["amount"]), Convert.ToDateTime(dr14["tdate"]));
                    j = j + 1;
                }


                cf9[j] = new CashFlow(Convert.ToDecimal(ds.Tables[0].Rows[7]["HYBRID"]), Convert.ToDateTime(toDate));
                j = j + 1;

                var x = Xirr.Algorithms.CalculateXIRR(cf9, eps, imax);
                hybxirr = Math.Round(x.Value, 4) * 100;
                if (ds13.Tables[0].Rows.Count > 0 || (Convert.ToDouble(ds.Tables[0].Rows[0]["HYBRID"]) + Convert.ToDouble(ds.Tables[0].Rows[1]["HYBRID"]) + Convert.ToDouble(ds.Tables[0].Rows[2]["HYBRID"])) > 0)
                    hybrid = hybxirr.ToString();
                else
                    hybrid = "0.00";

            }


            // Debt covers every scheme whose objective contains neither 'Equity:' nor 'Hybrid:',
            // matching the DEBT column of the main query.
            if ((Convert.ToDouble(ds.Tables[0].Rows[0]["DEBT"]) + ((Convert.ToDouble(ds.Tables[0].Rows[1]["DEBT"])) + ((Convert.ToDouble(ds.Tables[0].Rows[2]["DEBT"])))) == 0))
                debt = "0.00";
            else
            {
                SqlDataAdapter da20 = new SqlDataAdapter("select cid,amount,tdate,s.fcode,s.scode,foliono from "
    + " (select cid,amount,tdate,fcode,scode,foliono from (  "
    + "  select cid,amount=amount*-1,tdate=navdt,fcode,scode,foliono  from Purchase WITH (NOLOCK) "
    + " where  bid=@bid" + fcodecon + " and navdt between @fromDate and @toDate  " 
    + "  and cancelled not in ('DRI','DIR') "
    + " union all  " + " " + "  select cid,amount,tdate=navdt,fcode,scode,foliono  from sell WITH (NOLOCK) "
    + " where   bid=@bid" + fcodecon + " and navdt between @fromDate and @toDate  " + "" + " union all"
    + " select cid,amount=div_amount,tdate=payout_date,fcode=fund_code,scode=scheme_code,"
    + " foliono=folio_no from DivPayOut  WITH (NOLOCK) "
    + " where  bid=@bid" + " " + fcodecon + " " + "" + " and payout_date between @fromDate and @toDate" + ") a , login l"
    + " where (grp_lead=@bidcid or userid=@bidcid) and a.cid=right(l.userid,8) "
    + " " + " ) zz,schmst s WITH (NOLOCK) where zz.fcode=s.fcode and zz.scode=s.scode and "
    + " s.objective not like '%Equity:%' and "
    + " s.objective not like '%Hybrid:%'"
    + " order by tdate ", Con);
                AddAllocationParameters(da20.SelectCommand, xBid, xCid, fromDate, toDate);

                DataSet ds20 = new DataSet();
                Con.Open();
                try { da20.Fill(ds20); }
                finally { Con.Close(); }
                j = 0;
                k = 2;
                CashFlow[] cf1 = new CashFlow[ds20.Tables[0].Rows.Count + k];
                // The column is looked up as "Debt" here although the query names it DEBT.
                // DataColumnCollection ignores case when finding a column by name, so both names
                // resolve to the same column.
                cf1[j] = new CashFlow(Convert.ToDecimal(ds.Tables[0].Rows[0]["Debt"]) * (-1), Convert.ToDateTime(fromDate));
                j = j + 1;

                foreach (DataRow dr50 in ds20.Tables[0].Rows)
                {
                    cf1[j] = new CashFlow(Convert.ToDecimal(dr50["amount"]), Convert.ToDateTime(dr50["tdate"]));
                    j = j + 1;
                }


                cf1[j] = new CashFlow(Convert.ToDecimal(ds.Tables[0].Rows[7]["Debt"]), Convert.ToDateTime(toDate));
                j = j + 1;

                var xd = Xirr.Algorithms.CalculateXIRR(cf1, eps, imax);
                debtxirr = Math.Round(xd.Value, 4) * 100;
                if (ds20.Tables[0].Rows.Count > 0 || (Convert.ToDouble(ds.Tables[0].Rows[0]["DEBT"]) + Convert.ToDouble(ds.Tables[0].Rows[1]["DEBT"]) + Convert.ToDouble(ds.Tables[0].Rows[2]["DEBT"])) > 0)
                    debt = debtxirr.ToString();
                else
                    debt = "0.00";
            }

            // The all-class series always runs, with no schmst join, so it takes every cash flow
            // in the period for the group. Unlike the class branches, it has no zero check before
            // the XIRR call.
            SqlDataAdapter da19 = new SqlDataAdapter("select cid,amount,tdate,fcode,scode,foliono from "
                    + " (select cid,amount,tdate,fcode,scode,foliono from (  "
                    + "  select cid,amount=amount*-1,tdate=navdt,fcode,scode,foliono  from Purchase WITH (NOLOCK) "
                    + " where  bid=@bid" + fcodecon + " and navdt between @fromDate and @toDate  "
                    + "  and cancelled not in ('DRI','DIR') "
                    + " union all  " + " " + "  select cid,amount,tdate=navdt,fcode,scode,foliono  from sell WITH (NOLOCK) "
                    + " where   bid=@bid" + fcodecon + " and navdt between @fromDate and @toDate  " + "" + " union all"
                    + " select cid,amount=div_amount,tdate=payout_date,fcode=fund_code,scode=scheme_code,"
                    + " foliono=folio_no from DivPayOut  WITH (NOLOCK) "
                    + " where  bid=@bid" + " " + fcodecon + " " + "" + " and payout_date between @fromDate and @toDate" + ") a , login l"
                    + " where (grp_lead=@bidcid or userid=@bidcid) and a.cid=right(l.userid,8) "
                    + " " + " ) zz order by tdate ", Con);
            AddAllocationParameters(da19.SelectCommand, xBid, xCid, fromDate, toDate);


            DataSet ds19 = new DataSet();
            Con.Open();
            try { da19.Fill(ds19); }
            finally { Con.Close(); }
            j = 0;
            k = 2;
            CashFlow[] cf10 = new CashFlow[ds19.Tables[0].Rows.Count + k];
            // Uses the TOTAL column of the opening and closing rows; "Total" resolves to TOTAL
            // through the same case-insensitive lookup.
            cf10[j] = new CashFlow(Convert.ToDecimal(ds.Tables[0].Rows[0]["Total"]) * (-1), Convert.ToDateTime(fromDate));
            j = j + 1;

            foreach (DataRow dr15 in ds19.Tables[0].Rows)
            {
                cf10[j] = new CashFlow(Convert.ToDecimal(dr15["amount"]), Convert.ToDateTime(dr15["tdate"]));
                j = j + 1;
            }


            cf10[j] = new CashFlow(Convert.ToDecimal(ds.Tables[0].Rows[7]["Total"]), Convert.ToDateTime(toDate));
            j = j + 1;

            var x1 = Xirr.Algorithms.CalculateXIRR(cf10, eps, imax);
            xirr = Math.Round(x1.Value, 4) * 100;
            total = xirr.ToString();
            // The XIRR row assigns the four result strings to the value columns. It is inserted at
            // index 9 with ord 10, after Net Gain, which completes the ten-row table.
            DataRow dr11 = ds.Tables[0].NewRow();
            dr11["ord"] = "10";
            dr11["Head"] = "XIRR Return(%) :";
            
            dr11["EQUITY"] = eqty;
            dr11["HYBRID"] = hybrid;
            dr11["DEBT"] = debt;
            dr11["TOTAL"] = total;
            ds.Tables[0].Rows.InsertAt(dr11, 9);
            

            // Only the first table of the DataSet is returned; the separate cash-flow DataSets are
            // left unused once their rates are computed.
            return ds.Tables[0];
        }

    }
}

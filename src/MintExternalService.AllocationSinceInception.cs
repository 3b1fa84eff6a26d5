/*
 * Builds a since-inception performance statement for the clients linked to one branch-and-client
 * key, split into equity, hybrid and debt-or-other columns by the text of each scheme's objective.
 * A single batched query returns seven summary rows: opening balance, purchases, switch-ins,
 * switch-outs, dividend payouts, redemptions and closing value. The method then derives Net
 * Addition and Net Gain rows from those seven and fills the asset table from the closing row. For
 * each asset class, and for the total, it queries the dated cash flows and runs an XIRR solver on
 * them. It appends the returns as a final row and returns the ten-row table.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace MintES
{

    public partial class MintExternalService : IMintExternalService
    {
        #region Fund Performance
        /// <summary>
        /// Returns the statement table with rows in this order: opening, purchase, switch in,
        /// switch out, dividend payout, redemption, net addition, closing, net gain, XIRR. Along
        /// the way it replaces the dtAssets field with a fresh table. Con must be closed on entry,
        /// because each query opens and closes it. toDate must be at least ten characters long, or
        /// the Substring calls below throw ArgumentOutOfRangeException. toDate and fromDate must
        /// also parse with Convert.ToDateTime under the current culture.
        /// </summary>
        public DataTable AllocationSinceInception(string xBid, string xCid, string fromDate, string toDate)


        {
            // NAV source joined as alias n in the closing-balance part of the main query. It must
            // expose exlcode and nav columns.
            string exlcon = "";
            string schcode = "";
            string totalXirr = "";
            string equityXirr = "", hybridXirr = "", debtXirr = "";
            string yesterday;
            // Tolerance and iteration cap passed unchanged to all four XIRR calls.
            double tolrat = 0.0001; int iteration = 100;

            // Padding for the cash-flow arrays. There are two extra slots, one for the opening
            // balance and one for the closing value around the transaction rows.
            int xnEQ = 0, xnHY = 0;

            double xirrHybrid = 0;
            int xn = 0;

            // Spliced into every query where a scheme filter would go. As a single space, it adds
            // no condition, so all schemes of the group are included.
            schcode = " ";


            // Rebuilds toDate as day-month-year with dashes, assuming the day is at positions 0-1,
            // the month at 3-4 and the year at 6-9. For example, "05/03/2024" becomes
            // "05-03-2024", which is the same layout as yesterday below.
            string cdate = toDate.Substring(0, 2) + "-" + toDate.Substring(3, 2) + "-" + toDate.Substring(6, 4);

            // Yesterday's date as zero-padded dd-MM-yyyy, so it can be compared as a string with
            // cdate.
            yesterday = DateTime.Today.AddDays(-1).Day.ToString().PadLeft(2, '0') + "-" + DateTime.Today.AddDays(-1).Month.ToString().PadLeft(2, '0') + "-" + DateTime.Today.AddDays(-1).Year.ToString();

            // When toDate is not yesterday, closing values use a derived table instead. For each
            // exlcode held by the group, it takes the navexlc row with the latest navdate on or
            // before toDate. When toDate is yesterday, the navexl table is used as it is. toDate
            // is concatenated into this SQL text rather than passed as a parameter.
            if (cdate != yesterday)
                exlcon = "(select t.exlcode,t.navdate,t.nav from navexlc t,(select distinct fcode,scode from purchase WITH (NOLOCK)   " +
                          "where    bid='" + xBid + "' " +
 "and  cid in (select right(userid,8) from login WITH (NOLOCK)   where  (grp_lead='" + xBid + xCid + "' or userid='" + xBid + xCid + "')) " +
                          ") p,schmst s  where s.exlcode=t.exlcode and p.fcode=s.fcode and p.scode = s.scode and  " +
                          "navdate = (select max(navdate) from navexlc ,(select distinct fcode,scode from purchase WITH (NOLOCK)   where    bid='" + xBid + "' " +
 "and  cid in (select right(userid,8) from login WITH (NOLOCK)   where  (grp_lead='" + xBid + xCid + "' or userid='" + xBid + xCid + "')) " +
                          ") p,schmst s  where s.exlcode=t.exlcode and p.fcode=s.fcode and p.scode = s.scode and   navexlc.exlcode=t.exlcode " +
                          "and navdate<='" + toDate + "' )  )";
            else
                exlcon = " navexl ";

            // Each UNION branch is an aggregate with no GROUP BY, so each yields exactly one row
            // even with no matching data. The result therefore has seven rows, ordered 1 to 6 and
            // then 8. The outer isnull turns an empty sum into 0, and floor drops the fraction.
            // The opening balance counts only units dated on or before the fixed literal date,
            // priced at the latest NAV before it; it does not use fromDate. The closing value
            // prices net units per folio with positive holdings at the chosen NAV. Where that NAV
            // is 0, it falls back to dbo.fsfcost.
            String Sql =

            "  select ord,Head,EQUITY=isnull(floor(EQUITY),0.00),HYBRID=isnull(floor(HYBRID),0.00),DEBT=isnull(floor(DEBT),0.00),TOTAL=isnull(floor(TOTAL),0.00) from (" +
            "  select ord=1,Head='Opening Balance',  " +
            "  EQUITY=round(sum(case when s.objective like '%Equity:%' then CurrAmt else 0 end),2) ," +
            "HYBRID=round(sum(case when s.objective like '%Hybrid:%' then CurrAmt else 0 end),2) ," +
            "DEBT=round(sum(case when s.objective Not like '%Equity:%' and s.objective Not like '%Hybrid:%' then CurrAmt else 0 end),2) ,TOTAL=sum(CurrAmt)  from ( " +
            "select   t.fcode,t.scode,foliono,CurrAmt=sum(units)*n.nav from   " +
            "(select fcode,scode,foliono,units=isnull(units,0) from Purchase WITH (NOLOCK)   where   navdt<='1950-01-01'   and bid=@bid and cid in (select right(userid,8) from login WITH (NOLOCK)   where  (grp_lead=@grp or userid=@grp) ) " + schcode + " " +
            "union all    select  fcode,scode,foliono,units=isnull(units,0)*-1 from sell WITH (NOLOCK)   where  bid=@bid  and navdt<='1950-01-01'  " + schcode + " and cid in (select right(userid,8) from login WITH (NOLOCK)   where  (grp_lead=@grp or userid=@grp))  )t,  (select t.exlcode,t.navdate,t.nav from navexlc t,(select distinct fcode,scode from purchase WITH (NOLOCK)   where     bid=@bid" + schcode + " and  cid in (select right(userid,8) from login WITH (NOLOCK)   where  (grp_lead=@grp or userid=@grp)) ) p,schmst s   where s.exlcode=t.exlcode and p.fcode=s.fcode and p.scode = s.scode and   navdate = (select max(navdate) from navexlc ,(select distinct fcode,scode from purchase WITH (NOLOCK)   where     bid=@bid" + schcode + " and  cid in (select right(userid,8) from login WITH (NOLOCK)   where  (grp_lead=@grp or userid=@grp)) ) p,schmst s    where s.exlcode=t.exlcode and p.fcode=s.fcode and p.scode = s.scode and   navexlc.exlcode=t.exlcode and navdate<'1950-01-01' )    )n,schmst s WITH (NOLOCK)   where  s.fcode=t.fcode and s.scode=t.scode and s.exlcode=n.exlcode   group by t.fcode,t.scode,foliono,n.nav  having sum(units)>0)z,schmst s WITH (NOLOCK)   where  z.fcode=s.fcode and z.scode=s.scode   " +

            "union   select  ord=2,Head='Purchase',EQUITY=round(sum(case when s.objective like '%Equity:%' then amount else 0 end),2),HYBRID=round(sum(case when s.objective like '%Hybrid:%' then amount else 0 end),2) ,DEBT=round(sum(case when s.objective Not like '%Equity:%' and  s.objective Not like '%Hybrid:%'  then amount else 0 end),2) ,TOTAL=sum(amount) from purchase p,schmst s WITH (NOLOCK)   where  p.fcode=s.fcode and p.scode=s.scode and bid=@bid and cid in   (select right(userid,8) from login WITH (NOLOCK)   where  (grp_lead=@grp or userid=@grp) ) and cancelled in ('NOR','SIP','PRP','NEW','RVS','SRV','BON') " + schcode + " " +
            "union   select  ord=3,Head='Switch In',EQUITY=round(sum(case when s.objective like '%Equity:%' then amount else 0 end),2),HYBRID=round(sum(case when s.objective like '%Hybrid:%' then amount else 0 end),2) ,DEBT=round(sum(case when s.objective Not like '%Equity:%' and s.objective Not like '%Hybrid:%'  then amount else 0 end),2) ,TOTAL=sum(amount) from purchase p,schmst s WITH (NOLOCK)   where  p.fcode=s.fcode and p.scode=s.scode and bid=@bid and cid in   (select right(userid,8) from login WITH (NOLOCK)   where  (grp_lead=@grp or userid=@grp) ) and cancelled in ('SWI','STI','STP') " + schcode + " " +
            "union   select  ord=4,Head='Switch Out',EQUITY=round(sum(case when s.objective like '%Equity:%' then amount else 0 end),2),HYBRID=round(sum(case when s.objective like '%Hybrid:%' then amount else 0 end),2) ,DEBT=round(sum(case when s.objective Not like '%Equity:%'  and s.objective Not like '%Hybrid:%' then amount else 0 end),2) ,TOTAL=sum(amount) from sell p,schmst s WITH (NOLOCK)   where  p.fcode=s.fcode and p.scode=s.scode and bid=@bid and cid in   (select right(userid,8) from login WITH (NOLOCK)   where  (grp_lead=@grp or userid=@grp) ) and  cancelled in ('SWO','STO','SWI','STP') " + schcode + " " +
            "union   select  ord=5,Head='Div. PayOut',EQUITY=round(sum(case when s.objective like '%Equity:%' then Div_Amount else 0 end),2),HYBRID=round(sum(case when s.objective like '%Hybrid:%' then DIV_amount else 0 end),2) ,DEBT=round(sum(case when s.objective Not like '%Equity:%' and s.objective Not like '%Hybrid:%' then Div_Amount else 0 end),2) ,TOTAL=sum(Div_Amount) from DivPayOut p,schmst s WITH (NOLOCK)   where  p.fund_code=s.fcode and p.scheme_code=s.scode and bid=@bid and cid in   (select right(userid,8) from login WITH (NOLOCK)   where  (grp_lead=@grp or userid=@grp) )  " + schcode + " " +
            "union   select  ord=6,Head='Redemption',EQUITY=round(sum(case when s.objective like '%Equity:%' then amount else 0 end),2),HYBRID=round(sum(case when s.objective like '%Hybrid:%' then amount else 0 end),2) ,DEBT=round(sum(case when s.objective Not like '%Equity:%' and  s.objective Not like '%Hybrid:%' then amount else 0 end),2) ,TOTAL=sum(amount) from sell p,schmst s WITH (NOLOCK)   where  p.fcode=s.fcode and p.scode=s.scode and bid=@bid and cid in    (select right(userid,8) from login WITH (NOLOCK)   where  (grp_lead=@grp or userid=@grp) ) and cancelled in ('NOR','RVP','SWP') " + schcode + " " +

            "union   select  ord=8,Head='Closing Balance',EQUITY=round(sum(case when s.objective like '%Equity:%' then CurrAmt else 0 end),2),HYBRID=round(sum(case when s.objective like '%Hybrid:%' then CurrAmt else 0 end),2) ,DEBT=round(sum(case when s.objective Not like '%Equity:%' and  s.objective Not like '%Hybrid:%' then CurrAmt else 0 end),2) ,TOTAL=sum(CurrAmt)      from (  " +
            "select t.fcode,t.scode,foliono,CurrAmt=case when n.nav=0 then dbo.fsfcost(@bid,t.fcode,t.scode,t.foliono) else sum(units)*n.nav end from   " +
            "(select fcode,scode,foliono,units=isnull(units,0) from Purchase   WITH (NOLOCK)   where  bid=@bid and cid in (select right(userid,8) from login WITH (NOLOCK)   where  (grp_lead=@grp or userid=@grp) ) " + schcode + " " +
            "union all    select  fcode,scode,foliono,units=isnull(units,0)*-1 from sell WITH (NOLOCK)   where  bid=@bid and cid in   (select right(userid,8) from login WITH (NOLOCK)   where  (grp_lead=@grp or userid=@grp)) " + schcode + " " +
            ")t, " + exlcon + " n,schmst s WITH (NOLOCK)   where  s.fcode=t.fcode and s.scode=t.scode and s.exlcode=n.exlcode    group by t.fcode,t.scode,foliono,n.nav  having sum(units)>0 )x,schmst s where x.fcode=s.fcode and x.scode=s.scode   ) zz order by ord  ";



            DataSet ds = new DataSet();
            // Both parameters feed every branch. @bid filters the purchase, sell and dividend
            // tables, and @grp matches login rows by grp_lead or userid.
            SqlCommand cmd = new SqlCommand(Sql, Con);
            // A timeout of 0 lets the batch run without a time limit.
            cmd.CommandTimeout = 0;
            cmd.Parameters.AddWithValue("@bid", xBid ?? "");
            // The group key is the branch id followed by the client id. If either argument is
            // null, C# concatenation treats it as empty.
            cmd.Parameters.AddWithValue("@grp", xBid + xCid);
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            // The connection is closed in finally, so a failed fill still leaves Con closed for
            // the next query.
            Con.Open();
            try { da.Fill(ds); }
            finally { Con.Close(); }



            // Asset-mix table built from the closing row. Only Assets and Amount are filled; Share
            // and MyVal stay empty here.
            dtAssets = new DataTable();
            dtAssets.Columns.Add(new DataColumn("Assets", typeof(string)));
            dtAssets.Columns.Add(new DataColumn("Amount", typeof(string)));
            dtAssets.Columns.Add(new DataColumn("Share", typeof(string)));
            dtAssets.Columns.Add(new DataColumn("MyVal", typeof(string)));
            DataRow drAssets = dtAssets.NewRow();
            drAssets["Assets"] = "Equity";
            // Row 6 is still the closing balance here, because the derived rows have not yet been
            // inserted.
            drAssets["Amount"] = ds.Tables[0].Rows[6]["EQUITY"].ToString();
            dtAssets.Rows.Add(drAssets);

            drAssets = dtAssets.NewRow();
            drAssets["Assets"] = "Hybrid";
            drAssets["Amount"] = ds.Tables[0].Rows[6]["Hybrid"].ToString();
            dtAssets.Rows.Add(drAssets);

            drAssets = dtAssets.NewRow();
            drAssets["Assets"] = "Debt & Others";
            drAssets["Amount"] = ds.Tables[0].Rows[6]["Debt"].ToString();
            dtAssets.Rows.Add(drAssets);

            // Net Addition is purchases plus switch-ins, minus switch-outs, dividend payouts and
            // redemptions. For example, 1000 + 200 - 100 - 50 - 300 = 750.
            var drNA = ds.Tables[0].NewRow();
            drNA["ord"] = "7";
            drNA["Head"] = "Net Addition";
            drNA["EQUITY"] = Convert.ToDouble(ds.Tables[0].Rows[1]["EQUITY"]) + Convert.ToDouble(ds.Tables[0].Rows[2]["EQUITY"]) - Convert.ToDouble(ds.Tables[0].Rows[3]["EQUITY"]) - Convert.ToDouble(ds.Tables[0].Rows[4]["EQUITY"]) - Convert.ToDouble(ds.Tables[0].Rows[5]["EQUITY"]);
            drNA["HYBRID"] = Convert.ToDouble(ds.Tables[0].Rows[1]["HYBRID"]) + Convert.ToDouble(ds.Tables[0].Rows[2]["HYBRID"]) - Convert.ToDouble(ds.Tables[0].Rows[3]["HYBRID"]) - Convert.ToDouble(ds.Tables[0].Rows[4]["HYBRID"]) - Convert.ToDouble(ds.Tables[0].Rows[5]["HYBRID"]);
            drNA["DEBT"] = Convert.ToDouble(ds.Tables[0].Rows[1]["DEBT"]) + Convert.ToDouble(ds.Tables[0].Rows[2]["DEBT"]) - Convert.ToDouble(ds.Tables[0].Rows[3]["DEBT"]) - Convert.ToDouble(ds.Tables[0].Rows[4]["DEBT"]) - Convert.ToDouble(ds.Tables[0].Rows[5]["DEBT"]);
            drNA["TOTAL"] = Convert.ToDouble(ds.Tables[0].Rows[1]["TOTAL"]) + Convert.ToDouble(ds.Tables[0].Rows[2]["TOTAL"]) - Convert.ToDouble(ds.Tables[0].Rows[3]["TOTAL"]) - Convert.ToDouble(ds.Tables[0].Rows[4]["TOTAL"]) - Convert.ToDouble(ds.Tables[0].Rows[5]["TOTAL"]);
            // Inserting at 6 pushes the closing balance from index 6 to index 7. The Net Gain
            // formula below relies on that shift.
            ds.Tables[0].Rows.InsertAt(drNA, 6);

            var drNG = ds.Tables[0].NewRow();
            drNG["ord"] = "9";
            drNG["Head"] = "Net Gain";

            // Net Gain is closing value plus redemptions, dividends and switch-outs, minus
            // opening, purchases and switch-ins. With opening 0 and closing 900, the figures above
            // give 900 + 300 + 50 + 100 - 0 - 1000 - 200 = 150.
            drNG["EQUITY"] = Convert.ToDouble(ds.Tables[0].Rows[7]["EQUITY"]) + Convert.ToDouble(ds.Tables[0].Rows[5]["EQUITY"]) + Convert.ToDouble(ds.Tables[0].Rows[4]["EQUITY"]) + Convert.ToDouble(ds.Tables[0].Rows[3]["EQUITY"]) - Convert.ToDouble(ds.Tables[0].Rows[0]["EQUITY"]) - Convert.ToDouble(ds.Tables[0].Rows[1]["EQUITY"]) - Convert.ToDouble(ds.Tables[0].Rows[2]["EQUITY"]);
            drNG["HYBRID"] = Convert.ToDouble(ds.Tables[0].Rows[7]["HYBRID"]) + Convert.ToDouble(ds.Tables[0].Rows[5]["HYBRID"]) + Convert.ToDouble(ds.Tables[0].Rows[4]["HYBRID"]) + Convert.ToDouble(ds.Tables[0].Rows[3]["HYBRID"]) - Convert.ToDouble(ds.Tables[0].Rows[0]["HYBRID"]) - Convert.ToDouble(ds.Tables[0].Rows[1]["HYBRID"]) - Convert.ToDouble(ds.Tables[0].Rows[2]["HYBRID"]);
            drNG["DEBT"] = Convert.ToDouble(ds.Tables[0].Rows[7]["DEBT"]) + Convert.ToDouble(ds.Tables[0].Rows[5]["DEBT"]) + Convert.ToDouble(ds.Tables[0].Rows[4]["DEBT"]) + Convert.ToDouble(ds.Tables[0].Rows[3]["DEBT"]) - Convert.ToDouble(ds.Tables[0].Rows[0]["DEBT"]) - Convert.ToDouble(ds.Tables[0].Rows[1]["DEBT"]) - Convert.ToDouble(ds.Tables[0].Rows[2]["DEBT"]);
            drNG["TOTAL"] = Convert.ToDouble(ds.Tables[0].Rows[7]["TOTAL"]) + Convert.ToDouble(ds.Tables[0].Rows[5]["TOTAL"]) + Convert.ToDouble(ds.Tables[0].Rows[4]["TOTAL"]) + Convert.ToDouble(ds.Tables[0].Rows[3]["TOTAL"]) - Convert.ToDouble(ds.Tables[0].Rows[0]["TOTAL"]) - Convert.ToDouble(ds.Tables[0].Rows[1]["TOTAL"]) - Convert.ToDouble(ds.Tables[0].Rows[2]["TOTAL"]);
            // After this insert, the XIRR row can go at index 9, directly after Net Gain.
            ds.Tables[0].Rows.InsertAt(drNG, 8);


            double xirrDebt = 0;
            double xirrTotal = 0;


            // If nothing went into equity (opening + purchases + switch-ins sum to exactly 0), the
            // solver is skipped and the return is reported as 0.
            if (Convert.ToDouble(ds.Tables[0].Rows[0]["EQUITY"]) + Convert.ToDouble(ds.Tables[0].Rows[1]["EQUITY"]) + Convert.ToDouble(ds.Tables[0].Rows[2]["EQUITY"]) == 0)
            {
                equityXirr = "0.00";
            }
            else
            {

                // Cash flows are signed for XIRR. Purchases, except those with cancelled DRI or
                // DIR, are negated as money in. Sales and WebDivPayOut dividends are positive as
                // money out. Rows are limited to the group's clients and to schemes whose
                // objective contains "Equity:", and are ordered by date. No fromDate or toDate
                // filter is applied.
                SqlDataAdapter da3 = new SqlDataAdapter("select cid,amount,tdate,s.fcode,s.scode,foliono from " +
                         " (select cid,amount,tdate,fcode,scode,foliono from (" +
                         "  select cid,amount=amount*-1,tdate=navdt,fcode,scode,foliono  from Purchase WITH (NOLOCK)   where  bid=@bid " + schcode + "  and cancelled not in ('DRI','DIR')  union all   select cid,amount,tdate=navdt,fcode,scode,foliono  from sell WITH (NOLOCK)   where   bid=@bid " + schcode + "  union all  select cid,amount=div_amount,tdate=payout_date,fcode=fund_code,scode=scheme_code,  foliono=folio_no from WebDivPayOut  WITH (NOLOCK)   where  bid=@bid  " + schcode + " ) a , login l  where (grp_lead=@grp or userid=@grp) and a.cid=right(l.userid,8)  )  zz,schmst s where zz.fcode=s.fcode and zz.scode=s.scode and  s.objective like '%Equity:%' order by tdate ", Con);
                da3.SelectCommand.Parameters.AddWithValue("@bid", xBid ?? "");
                da3.SelectCommand.Parameters.AddWithValue("@grp", xBid + xCid);
                DataSet ds3 = new DataSet();

                Con.Open();
                try { da3.Fill(ds3); }
                finally { Con.Close(); }
                xn = 0;
                // The arrays hold the query rows plus two slots: index 0 for the opening balance
                // and the last index for the closing value.
                xnEQ = 2;

                decimal[] amount3 = new decimal[ds3.Tables[0].Rows.Count + xnEQ];
                DateTime[] navdt3 = new DateTime[ds3.Tables[0].Rows.Count + xnEQ];

                // The opening balance is treated as an investment at fromDate, so its sign is
                // flipped to negative.
                amount3[xn] = Convert.ToDecimal(ds.Tables[0].Rows[0]["EQUITY"]) * -1;
                navdt3[xn] = Convert.ToDateTime(fromDate);
                xn++;

                // Convert.ToDecimal and Convert.ToDateTime throw on a DBNull amount or date, so
                // every transaction row needs both values.
                foreach (DataRow dr in ds3.Tables[0].Rows)
                {
                    amount3[xn] = Convert.ToDecimal(dr["amount"]);
                    navdt3[xn] = Convert.ToDateTime(dr["tdate"]);
                    xn = xn + 1;
                }

                // The closing value, now at row 7 after the Net Addition insert, acts as a final
                // positive flow dated toDate. xn ends equal to the array length.
                amount3[xn] = Convert.ToDecimal(ds.Tables[0].Rows[7]["EQUITY"]);
                navdt3[xn] = Convert.ToDateTime(toDate);
                xn = xn + 1;

                var cf3 = new Xirr.CashFlow[amount3.Length];

                for (int i = 0; i < amount3.Length; i++)
                { cf3[i] = new Xirr.CashFlow(amount3[i], navdt3[i]); }

                // Each amount is paired with its date by index, so the two arrays must stay the
                // same length and in the same order.
                var rt3 = Xirr.Algorithms.CalculateXIRR(cf3, tolrat, iteration);

                // The rate is rounded to four places and scaled to a percentage. For example,
                // 0.123456 becomes 0.1235 and then roughly 12.35.
                equityXirr = Math.Round(rt3.Value, 4) * 100 + "";

                // This branch is reached only when the opening sum is non-zero. The rate is
                // therefore kept unless there are no transactions and the sum is negative.
                if (ds3.Tables[0].Rows.Count > 0
                    || (Convert.ToDouble(ds.Tables[0].Rows[0]["EQUITY"]) + Convert.ToDouble(ds.Tables[0].Rows[1]["EQUITY"]) + Convert.ToDouble(ds.Tables[0].Rows[2]["EQUITY"])) > 0)
                {
                    equityXirr = equityXirr + "";
                }
                else
                {
                    equityXirr = "0.0";
                }


            }


            // Same guard as for equity, applied to the hybrid columns.
            if (Convert.ToDouble(ds.Tables[0].Rows[0]["HYBRID"]) + Convert.ToDouble(ds.Tables[0].Rows[1]["HYBRID"]) + Convert.ToDouble(ds.Tables[0].Rows[2]["HYBRID"]) == 0)
            {
                hybridXirr = "0.00";
            }
            else
            {

                // Same cash-flow query as for equity, but limited to objectives matching
                // "HYBRID:". SQL Server's LIKE follows the column collation, so case sensitivity
                // depends on it.
                SqlDataAdapter da3 = new SqlDataAdapter("select cid,amount,tdate,s.fcode,s.scode,foliono from " +
                         " (select cid,amount,tdate,fcode,scode,foliono from (" +
                         "  select cid,amount=amount*-1,tdate=navdt,fcode,scode,foliono  from Purchase WITH (NOLOCK)   where  bid=@bid " + schcode + "  and cancelled not in ('DRI','DIR')  union all   select cid,amount,tdate=navdt,fcode,scode,foliono  from sell WITH (NOLOCK)   where   bid=@bid " + schcode + "  union all  select cid,amount=div_amount,tdate=payout_date,fcode=fund_code,scode=scheme_code,  foliono=folio_no from WebDivPayOut  WITH (NOLOCK)   where  bid=@bid  " + schcode + " ) a , login l  where (grp_lead=@grp or userid=@grp) and a.cid=right(l.userid,8)  )  zz,schmst s where zz.fcode=s.fcode and zz.scode=s.scode and  s.objective like '%HYBRID:%' order by tdate ", Con);
                da3.SelectCommand.Parameters.AddWithValue("@bid", xBid ?? "");
                da3.SelectCommand.Parameters.AddWithValue("@grp", xBid + xCid);
                DataSet ds3 = new DataSet();

                Con.Open();
                try { da3.Fill(ds3); }
                finally { Con.Close(); }
                xn = 0;
                // Again the arrays are sized to the query rows plus opening and closing slots.
                xnHY = 2;

                decimal[] amountHY = new decimal[ds3.Tables[0].Rows.Count + xnHY];
                DateTime[] navdtHY = new DateTime[ds3.Tables[0].Rows.Count + xnHY];

                amountHY[xn] = Convert.ToDecimal(ds.Tables[0].Rows[0]["HYBRID"]) * -1;
                navdtHY[xn] = Convert.ToDateTime(fromDate);
                xn = xn + 1;


                foreach (DataRow dr in ds3.Tables[0].Rows)
                {
                    amountHY[xn] = Convert.ToDecimal(dr["amount"]);
                    navdtHY[xn] = Convert.ToDateTime(dr["tdate"]);
                    xn = xn + 1;

                }

                amountHY[xn] = Convert.ToDecimal(ds.Tables[0].Rows[7]["HYBRID"]);
                navdtHY[xn] = Convert.ToDateTime(toDate);
                xn = xn + 1;

                var cf3 = new Xirr.CashFlow[amountHY.Length];
                for (int i = 0; i < amountHY.Length; i++)
                { cf3[i] = new Xirr.CashFlow(amountHY[i], navdtHY[i]); }

                var rt3 = Xirr.Algorithms.CalculateXIRR(cf3, tolrat, iteration);

                // The rate is kept as a double here and converted to text only if the check below
                // passes.
                xirrHybrid = Math.Round(rt3.Value, 4) * 100d;

                if (ds3.Tables[0].Rows.Count > 0
                    || (Convert.ToDouble(ds.Tables[0].Rows[0]["HYBRID"]) + Convert.ToDouble(ds.Tables[0].Rows[1]["HYBRID"]) + Convert.ToDouble(ds.Tables[0].Rows[2]["HYBRID"])) > 0)
                {
                    hybridXirr = xirrHybrid + "";
                }
                else
                {
                    hybridXirr = "0.00";
                }

            }

            // Debt covers every scheme whose objective matches neither "Equity:" nor "Hybrid:".
            // This is the same split used in the main query's DEBT column.
            if (Convert.ToDouble(ds.Tables[0].Rows[0]["DEBT"]) + Convert.ToDouble(ds.Tables[0].Rows[1]["DEBT"]) + Convert.ToDouble(ds.Tables[0].Rows[2]["DEBT"]) == 0)
            {
                debtXirr = "0.0";
            }
            else
            {

                // Excludes equity and hybrid objectives, so these flows match the DEBT column
                // rather than any named debt category.
                SqlDataAdapter da5 = new SqlDataAdapter("select cid,amount,tdate,s.fcode,s.scode,foliono from " +
                         " (select cid,amount,tdate,fcode,scode,foliono from (" +
                         "  select cid,amount=amount*-1,tdate=navdt,fcode,scode,foliono  from Purchase WITH (NOLOCK)   where  bid=@bid " + schcode + "  and cancelled not in ('DRI','DIR')  union all   select cid,amount,tdate=navdt,fcode,scode,foliono  from sell WITH (NOLOCK)   where   bid=@bid " + schcode + "  union all  select cid,amount=div_amount,tdate=payout_date,fcode=fund_code,scode=scheme_code,  foliono=folio_no from WebDivPayOut  WITH (NOLOCK)   where  bid=@bid  " + schcode + " ) a , login l  where (grp_lead=@grp or userid=@grp) and a.cid=right(l.userid,8)  ) zz,schmst s where zz.fcode=s.fcode and zz.scode=s.scode and  s.objective not like '%Equity:%' and  s.objective not like '%Hybrid:%' order by tdate ", Con);
                da5.SelectCommand.Parameters.AddWithValue("@bid", xBid ?? "");
                da5.SelectCommand.Parameters.AddWithValue("@grp", xBid + xCid);
                DataSet ds5 = new DataSet();

                Con.Open();
                try { da5.Fill(ds5); }
                finally { Con.Close(); }
                xn = 0;
                // xnEQ is reused as the two-slot padding for the debt arrays.
                xnEQ = 2;

                decimal[] amount5 = new decimal[ds5.Tables[0].Rows.Count + xnEQ];
                DateTime[] navdt5 = new DateTime[ds5.Tables[0].Rows.Count + xnEQ];

                // Row 0's opening Debt value becomes the negative flow at fromDate, as for the
                // other classes.
                amount5[xn] = Convert.ToDecimal(ds.Tables[0].Rows[0]["Debt"]) * -1;
                navdt5[xn] = Convert.ToDateTime(fromDate);
                xn = xn + 1;

                foreach (DataRow dr in ds5.Tables[0].Rows)
                {
                    amount5[xn] = Convert.ToDecimal(dr["amount"]);
                    navdt5[xn] = Convert.ToDateTime(dr["tdate"]);
                    xn = xn + 1;
                }

                // Closing Debt value from row 7 becomes the final positive flow at toDate.
                amount5[xn] = Convert.ToDecimal(ds.Tables[0].Rows[7]["Debt"]);
                navdt5[xn] = Convert.ToDateTime(toDate);
                xn = xn + 1;

                var cf5 = new Xirr.CashFlow[amount5.Length];

                for (int i = 0; i < amount5.Length; i++)
                { cf5[i] = new Xirr.CashFlow(amount5[i], navdt5[i]); }

                // Same tolerance and iteration cap as for equity and hybrid.
                var rt5 = Xirr.Algorithms.CalculateXIRR(cf5, tolrat, iteration);

                xirrDebt = Math.Round(rt5.Value, 4) * 100d;

                if (ds5.Tables[0].Rows.Count > 0
                    || (Convert.ToDouble(ds.Tables[0].Rows[0]["DEBT"]) + Convert.ToDouble(ds.Tables[0].Rows[1]["DEBT"]) + Convert.ToDouble(ds.Tables[0].Rows[2]["DEBT"])) > 0)
                {
                    debtXirr = xirrDebt + "";
                }
                else
                {
                    debtXirr = "0.00";
                }

            }






            // The total-return flows cover all schemes, with no schmst join or objective filter.
            // Unlike the per-class returns, this runs without a zero-balance guard.
            SqlDataAdapter da2 = new SqlDataAdapter("select cid,amount,tdate,fcode,scode,foliono from " +
                     " (select cid,amount,tdate,fcode,scode,foliono from (" +
                     "  select cid,amount=amount*-1,tdate=navdt,fcode,scode,foliono  from Purchase WITH (NOLOCK)   where  bid=@bid " + schcode + "  and cancelled not in ('DRI','DIR')  union all   select cid,amount,tdate=navdt,fcode,scode,foliono  from sell WITH (NOLOCK)   where   bid=@bid " + schcode + "  union all  select cid,amount=div_amount,tdate=payout_date,fcode=fund_code,scode=scheme_code,  foliono=folio_no from WebDivPayOut  WITH (NOLOCK)   where  bid=@bid  " + schcode + " ) a , login l  where (grp_lead=@grp or userid=@grp) and a.cid=right(l.userid,8)  ) zz order by tdate ", Con);
            da2.SelectCommand.Parameters.AddWithValue("@bid", xBid ?? "");
            da2.SelectCommand.Parameters.AddWithValue("@grp", xBid + xCid);
            DataSet ds2 = new DataSet();
            Con.Open();
            try { da2.Fill(ds2); }
            finally { Con.Close(); }
            xn = 0;
            xnEQ = 2;

            // Same layout: opening total at index 0, transactions in date order, closing total
            // last.
            decimal[] amount = new decimal[ds2.Tables[0].Rows.Count + xnEQ];
            DateTime[] navdt = new DateTime[ds2.Tables[0].Rows.Count + xnEQ];
            amount[xn] = Convert.ToDecimal(ds.Tables[0].Rows[0]["Total"]) * -1;
            navdt[xn] = Convert.ToDateTime(fromDate);
            xn = xn + 1;
            foreach (DataRow dr in ds2.Tables[0].Rows)
            {
                amount[xn] = Convert.ToDecimal(dr["amount"]);
                navdt[xn] = Convert.ToDateTime(dr["tdate"]);
                xn = xn + 1;

            }

            amount[xn] = Convert.ToDecimal(ds.Tables[0].Rows[7]["Total"]);
            navdt[xn] = Convert.ToDateTime(toDate);
            xn = xn + 1;

            var cf = new Xirr.CashFlow[amount.Length];
            for (int i = 0; i < amount.Length; i++)
            { cf[i] = new Xirr.CashFlow(amount[i], navdt[i]); }

            var rt = Xirr.Algorithms.CalculateXIRR(cf, tolrat, iteration);

            // Rounded and scaled the same way as the per-class rates, then stored as text in the
            // TOTAL column.
            xirrTotal = Math.Round(rt.Value, 4) * 100d;
            totalXirr = xirrTotal + "";


            // add xirr to data record
            DataRow drXIRR = ds.Tables[0].NewRow();
            // The XIRR row is given ord 10 and stores each column's percentage as text.
            drXIRR["ord"] = "10";
            drXIRR["Head"] = "XIRR Return(%) :";
            drXIRR["EQUITY"] = equityXirr;
            drXIRR["HYBRID"] = hybridXirr;
            drXIRR["DEBT"] = debtXirr;
            drXIRR["TOTAL"] = totalXirr;
            // Insert at index 9
            ds.Tables[0].Rows.InsertAt(drXIRR, 9);

            // The returned table has ten rows: the seven queried rows, the two derived rows, and
            // the XIRR row in the layout listed above.
            return ds.Tables[0];
        }
        #endregion
    }

}

/*
 * Builds and mails a daily HTML reconciliation report from rows of FAR_GSTR_2A_DASHBOARD, with one
 * copy per division code and a combined copy. Loading the form drives everything: a stored
 * procedure call runs first, then DivisionWiseMail runs for codes 9, 4, 1, 5 and ALL in that
 * order, and then the form closes itself so the program ends without any user input. Each
 * DivisionWiseMail call runs its own queries. It computes the column totals first and reuses them
 * as the denominators for every percentage it renders, then joins the header, summary, detail and
 * total rows into one table. The division code picks which count, amount and percent column group
 * appears, and ALL shows all four groups. Failures are mailed to a support mailbox instead of
 * being shown on screen.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Web;
using System.Net.Mail;
using GSTR_Mailer.MailService;

namespace GSTR_Mailer
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the whole job when the form loads. It refreshes the dashboard table, then sends one
        /// mail per division code and a combined one, and closes the form. If the refresh throws,
        /// support gets the exception message instead.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {

            // The mail client is created before the try block, so the catch below can use it to
            // report the failure.
            Mail_WebServices ws = new Mail_WebServices();
            try
            {             
                operation Obj = new operation();
                // The procedure must run before the division mails, because each of them requires
                // rows in the dashboard table stamped with today's date.
                Obj.ProcExecNoParam("CREATE_GSTR_2A_DASHBOARD");      
                Obj.closecon();
                // DivisionWiseMail catches its own exceptions, so a failing division does not stop
                // the calls after it, and the catch below only sees failures from the procedure
                // step.
                DivisionWiseMail("9");
                DivisionWiseMail("4");
                DivisionWiseMail("1");
                DivisionWiseMail("5");        
                // ALL goes last and sends the combined table that shows every division's column
                // group.
                DivisionWiseMail("ALL");
            }
            catch (Exception EX)
            {
                // Only the exception message is sent, with no stack trace, so the mail shows what
                // failed but not where.
                ws.MailSend("it.support@company.example", "it.support@company.example", "", "", "GST Supplier Reco - Error ", EX.Message);
            }
            // Closing the form that was passed to Application.Run ends the message loop, so the
            // process exits as soon as the load handler returns.
            this.Close();
            this.Dispose();
            
        }
        
        /// <summary>
        /// Builds one HTML report for a division code and mails it, or mails support when today's
        /// data is missing or a step throws. The steps must run in order: a date gate check, the
        /// column totals, the matched detail rows, the unmatched detail rows, the matched and
        /// unmatched summaries, and then assembly. Codes 9, 4, 1 and 5 each select one column
        /// group, and ALL selects all four. Any other code renders no data columns and leaves the
        /// recipient empty.
        /// </summary>
        public void DivisionWiseMail(string div)
        {
            // This is created outside the try, so an exception from the constructor propagates to
            // the Form1_Load catch instead of the one here.
            Mail_WebServices ws = new Mail_WebServices();
            try
            {
                operation Obj = new operation();
                // The value is the width of the title and footnote cells: one label column plus
                // three columns per group, so 1 + 3 = 4 for one division and 1 + 4 × 3 = 13 for
                // ALL.
                int colspan_length = 4;
                if (div == "ALL")
                {
                    colspan_length = 13;
                }
                // This query only gates the report. It checks whether any row carries today's
                // audit date, while the later queries read every row of the table without
                // filtering by date.
                string sql = "SELECT * FROM FAR_GSTR_2A_DASHBOARD WHERE TRUNC(AUD_DATE)=TRUNC(SYSDATE)";
                DataSet ds = Obj.DTSET(sql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    string divwise = "";
                    string unmatch = "";
                    string divwise_p1 = "";
                    string divwise_p2 = "";

                    // total_row, divwise, unmatch, divwise_p1 and divwise_p2 collect separate HTML
                    // row blocks that are joined in a fixed order near the end.
                    string total_row = "";
                    double crpo_prec = 0;
                    double scs_prec = 0;
                    double frt_prec = 0;
                    double seaw_prec = 0;
                    // The *_total_amt values are set once in the totals step and are then read by
                    // every later step as the percentage denominator. For a single-division run,
                    // the groups not selected stay 0.
                    double crpo_total_amt = 0;
                    double scs_total_amt = 0;
                    double frt_total_amt = 0;
                    double seaw_total_amt = 0;
                    // The *_amt_num and *_prec variables are scratch values that are overwritten
                    // for each row and each section.
                    double crpo_amt_num = 0;
                    double scs_amt_num = 0;
                    double frt_amt_num = 0;
                    double seaw_amt_num = 0;
                    double crpo_cont_num = 0;
                    double scs_cont_num = 0;
                    double frt_cont_num = 0;
                    double seaw_cont_num = 0;


                    sql = @"SELECT SUM(COUNT_CRPO) COUNT_CRPO, SUM(AMOUNT_CRPO) AMOUNT_CRPO, SUM(COUNT_SCS) COUNT_SCS, SUM(AMOUNT_SCS) AMOUNT_SCS, 
						SUM(COUNT_FRT) COUNT_FRT, SUM(AMOUNT_FRT) AMOUNT_FRT, SUM(COUNT_SEAW) COUNT_SEAW, SUM(AMOUNT_SEAW) AMOUNT_SEAW, 
						SUM(COUNT_CCS) COUNT_CCS, SUM(AMOUNT_CCS) AMOUNT_CCS, SUM( COUNT_CON) COUNT_CON,SUM( AMOUNT_CON) AMOUNT_CON
						FROM FAR_GSTR_2A_DASHBOARD WHERE SR NOT IN ('I','J') ORDER BY 1";
                    // This new instance replaces the one from the gate query, and the remaining
                    // queries run through it.
                    Obj = new operation();
                    ds = Obj.DTSET(sql);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // Because the totals query yields one row, this loop runs once and
                            // produces the gray Total row followed by the lakh row.
                            total_row += @"<tr style='font-weight:bold;background-color:gray; color:white; text-align:right;'>
					<td  style='text-align:left;'>Total</td>";
                            if (div == "9" || div == "ALL")
                            {
                                crpo_cont_num = Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_CRPO"].ToString());
                                crpo_total_amt = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_CRPO"].ToString());
                                crpo_amt_num = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_CRPO"].ToString());
                                // The numerator and denominator are the same value, so this gives
                                // 100 whenever the total is non-zero. A zero total gives 0 × 100 /
                                // 0, which is NaN for doubles and not an exception, and it is
                                // rendered as NaN text.
                                crpo_prec = Math.Round(crpo_amt_num * 100 / crpo_total_amt,0);
                                // The N0 format adds group separators and drops decimals using the
                                // current culture. For example, 1234567.4 shows as 1,234,567 under
                                // en-US.
                                total_row += @"<td>" + crpo_cont_num.ToString("N0") + @"</td>
								<td>" + crpo_total_amt.ToString("N0") + @" </td>
								<td>" + crpo_prec.ToString("N0") + @"% </td>";
                            }
                            if (div == "4" || div == "ALL")
                            {
                                scs_cont_num = Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_SCS"].ToString());
                                scs_total_amt = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SCS"].ToString());
                                scs_amt_num = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SCS"].ToString());
                                scs_prec = Math.Round(scs_amt_num * 100 / scs_total_amt, 0);
                                total_row += @"<td>" + scs_cont_num.ToString("N0") + @" </td>
					<td>" + scs_total_amt.ToString("N0") + @"</td>
					<td>" + scs_prec.ToString("N0") + @"% </td>";
                            }
                            if (div == "1" || div == "ALL")
                            {
                                frt_cont_num = Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_FRT"].ToString());
                                frt_total_amt = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_FRT"].ToString());
                                frt_amt_num = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_FRT"].ToString());
                                frt_prec = Math.Round(frt_amt_num * 100 / frt_total_amt, 0);
                                total_row += @"<td>" + frt_cont_num.ToString("N0") + @" </td>
					<td>" + frt_total_amt.ToString("N0") + @" </td>
					<td>" + frt_prec.ToString("N0") + @"% </td>";
                            }
                            if (div == "5" || div == "ALL")
                            {
                                seaw_cont_num = Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_SEAW"].ToString());
                                seaw_total_amt = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SEAW"].ToString());
                                seaw_amt_num = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SEAW"].ToString());
                                seaw_prec = Math.Round(seaw_amt_num * 100 / seaw_total_amt, 0);
                                total_row += @"	<td>" + seaw_cont_num.ToString("N0") + @" </td>
					<td>" + seaw_total_amt.ToString("N0") + @" </td>
					<td>" + seaw_prec.ToString("N0") + @"% </td>";
                            }
                            total_row += "</tr>";

                            // This second footer row repeats only the amount cell of each group in
                            // lakhs, as its label says, and leaves the count and percent cells
                            // blank.
                            total_row += @"<tr style='font-weight:bold;background-color:#9e9e9e; color:white; text-align:right;'>
					<td  style='text-align:left;'>Figs in Lacs</td> ";
                            if (div == "9" || div == "ALL")
                            {
                                // The value is divided by 100000 to convert to lakhs. For example,
                                // 2,500,000 becomes 25. It is rounded to two places but N0 then
                                // prints no decimals, so 12.345 shows as 12.
                                total_row += @"<td></td>
					<td>" + Math.Round((crpo_total_amt / 100000), 2).ToString("N0") + @" </td>
					<td> </td> ";
                            }
                            if (div == "4" || div == "ALL")
                            {
                                total_row += @"<td> </td>
					<td>" + Math.Round((scs_total_amt / 100000), 2).ToString("N0") + @"</td>
					<td> </td>";
                            }
                            if (div == "1" || div == "ALL")
                            {
                                total_row += @"<td> </td>
					<td>" + Math.Round((frt_total_amt / 100000), 2).ToString("N0") + @" </td>
					<td> </td>";
                            }
                            if (div == "5" || div == "ALL")
                            {
                                total_row += @"<td> </td>
					<td>" + Math.Round((seaw_total_amt / 100000), 2).ToString("N0") + @" </td>
					<td> </td>";
                            }
                            total_row += "</tr>";
                        }
                    }


                    // SR codes A, B and C are the matched categories. Each row here becomes one
                    // detail line under the Matched summary, labelled with its MATCH_REMARKS text.
                    sql = @"SELECT SR, MATCH_REMARKS, COUNT_CRPO, AMOUNT_CRPO, PREC_CRPO, COUNT_SCS, AMOUNT_SCS, PREC_SCS, COUNT_FRT, AMOUNT_FRT, PREC_FRT, 
							COUNT_SEAW, AMOUNT_SEAW, PREC_SEAW, COUNT_CCS, AMOUNT_CCS, PREC_CCS, COUNT_CON, AMOUNT_CON, PREC_CON, AUD_DATE, AUD_USER
							FROM FAR_GSTR_2A_DASHBOARD WHERE SR IN ('A','B','C') ORDER BY 1";
                    ds = Obj.DTSET(sql);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // MATCH_REMARKS is placed into the HTML exactly as stored.
                            divwise += "<tr style='text-align:right;'><td  style='text-align:left;'>" + ds.Tables[0].Rows[i]["MATCH_REMARKS"].ToString() + @"</td>";
                            if (div == "9" || div == "ALL")
                            {
                                crpo_amt_num = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_CRPO"].ToString());
                                // The share is taken against the column total from the totals
                                // step. For example, 1,500,000 out of 2,000,000 gives 75. If the
                                // totals query returned no rows, the denominator is still 0 and
                                // the result is Infinity or NaN instead of an error.
                                crpo_prec = Math.Round(crpo_amt_num * 100 / crpo_total_amt, 0);
                                divwise += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_CRPO"].ToString()).ToString("N0") + @"</td>
								<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_CRPO"].ToString()).ToString("N0") + @" </td>
								<td>" + crpo_prec.ToString("N0") + "% </td>";
                            }
                            if (div == "4" || div == "ALL")
                            {
                                scs_amt_num = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SCS"].ToString());
                                scs_prec = Math.Round(scs_amt_num * 100 / scs_total_amt, 0);
                                divwise += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_SCS"].ToString()).ToString("N0") + @" </td>
								<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SCS"].ToString()).ToString("N0") + @"</td>
								<td>" + scs_prec.ToString("N0") + @"% </td>";
                            }
                            if (div == "1" || div == "ALL")
                            {
                                frt_amt_num = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_FRT"].ToString());
                                frt_prec = Math.Round(frt_amt_num * 100 / frt_total_amt, 0);
                                divwise += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_FRT"].ToString()).ToString("N0") + @" </td>
								<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_FRT"].ToString()).ToString("N0") + @" </td>
								<td>" + frt_prec.ToString("N0") + @"% </td>";
                            }
                            if (div == "5" || div == "ALL")
                            {
                                seaw_amt_num = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SEAW"].ToString());
                                seaw_prec = Math.Round(seaw_amt_num * 100 / seaw_total_amt, 0);
                                divwise += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_SEAW"].ToString()).ToString("N0") + @" </td>
								<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SEAW"].ToString()).ToString("N0") + @" </td>
								<td>" + seaw_prec.ToString("N0") + @"% </td>";
                            }
                            divwise += "</tr>";
                        }
                    }

                    sql = @"SELECT SR, MATCH_REMARKS, COUNT_CRPO, AMOUNT_CRPO, PREC_CRPO, COUNT_SCS, AMOUNT_SCS, PREC_SCS, COUNT_FRT, AMOUNT_FRT, PREC_FRT, 
							COUNT_SEAW, AMOUNT_SEAW, PREC_SEAW, COUNT_CCS, AMOUNT_CCS, PREC_CCS, COUNT_CON, AMOUNT_CON, PREC_CON, AUD_DATE, AUD_USER
							FROM FAR_GSTR_2A_DASHBOARD WHERE SR NOT IN ('A','B','C','I','J') ORDER BY 1";
                    ds = Obj.DTSET(sql);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // The row layout matches the matched detail rows, so the columns stay
                            // aligned under the shared header.
                            unmatch += "<tr style='text-align:right;'><td  style='text-align:left;'>" + ds.Tables[0].Rows[i]["MATCH_REMARKS"].ToString() + @"</td>";
                            if (div == "9" || div == "ALL")
                            {
                                crpo_amt_num = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_CRPO"].ToString());
                                crpo_prec = Math.Round(crpo_amt_num * 100 / crpo_total_amt, 0);
                                unmatch += @" <td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_CRPO"].ToString()).ToString("N0") + @"</td>
					<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_CRPO"].ToString()).ToString("N0") + @" </td>
					<td>" + crpo_prec.ToString("N0") + @"% </td> ";
                            }
                            if (div == "4" || div == "ALL")
                            {
                                scs_amt_num = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SCS"].ToString());
                                scs_prec = Math.Round(scs_amt_num * 100 / scs_total_amt, 0);
                                unmatch += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_SCS"].ToString()).ToString("N0") + @" </td>
					<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SCS"].ToString()).ToString("N0") + @"</td>
					<td>" + scs_prec.ToString("N0") + @"% </td>";
                            }
                            if (div == "1" || div == "ALL")
                            {
                                frt_amt_num = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_FRT"].ToString());
                                frt_prec = Math.Round(frt_amt_num * 100 / frt_total_amt, 0);
                                unmatch += @" <td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_FRT"].ToString()).ToString("N0") + @" </td>
					<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_FRT"].ToString()).ToString("N0") + @" </td>
					<td>" + frt_prec.ToString("N0") + @" % </td>";
                            }
                            if (div == "5" || div == "ALL")
                            {
                                seaw_amt_num = Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SEAW"].ToString());
                                seaw_prec = Math.Round(seaw_amt_num * 100 / seaw_total_amt, 0);
                                unmatch += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_SEAW"].ToString()).ToString("N0") + @" </td>
					<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SEAW"].ToString()).ToString("N0") + @" </td>
					<td>" + seaw_prec.ToString("N0") + @"% </td>";
                            }
                            unmatch += "</tr>";
                        }
                    }

                    // Grouping on the CASE expression gives at most two rows, MATCHED and
                    // UNMATCHED. Each row is routed by its MATCH_TYPE text, so the row order does
                    // not decide which block it lands in.
                    sql = @"SELECT CASE WHEN SR IN ('A','B','C') THEN 'MATCHED' ELSE 'UNMATCHED' END MATCH_TYPE , 
					SUM(COUNT_CRPO) COUNT_CRPO, SUM(AMOUNT_CRPO) AMOUNT_CRPO, SUM(COUNT_SCS) COUNT_SCS, SUM(AMOUNT_SCS) AMOUNT_SCS, 
					SUM(COUNT_FRT) COUNT_FRT, SUM(AMOUNT_FRT) AMOUNT_FRT, SUM(COUNT_SEAW) COUNT_SEAW, SUM(AMOUNT_SEAW) AMOUNT_SEAW, 
					SUM(COUNT_CCS) COUNT_CCS, SUM(AMOUNT_CCS) AMOUNT_CCS, SUM(COUNT_CON) COUNT_CON,SUM(AMOUNT_CON) AMOUNT_CON
					FROM FAR_GSTR_2A_DASHBOARD WHERE SR NOT IN ('I','J') GROUP BY CASE WHEN SR IN ('A', 'B', 'C') THEN 'MATCHED' ELSE 'UNMATCHED' END ORDER BY 1 ";
                    ds = Obj.DTSET(sql);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // All four percentages are computed whatever the division code. For a
                            // single-division run, the unselected totals are still 0, so those
                            // values come out as NaN or Infinity, but they are never written to
                            // the HTML.
                            crpo_prec = Math.Round((Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_CRPO"].ToString()) * 100 / crpo_total_amt), 0);
                            scs_prec = Math.Round((Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SCS"].ToString()) * 100 / scs_total_amt), 0);
                            frt_prec = Math.Round((Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_FRT"].ToString()) * 100 / frt_total_amt), 0);
                            seaw_prec = Math.Round((Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SEAW"].ToString()) * 100 / seaw_total_amt), 0);
                            // The matched summary goes into divwise_p1, which appears above the
                            // criteria row. The unmatched summary goes into divwise_p2, which
                            // appears just before the unmatched detail rows.
                            if (ds.Tables[0].Rows[i]["MATCH_TYPE"].ToString() == "MATCHED")
                            {
                                divwise_p1 += @"<tr style='font-weight:bold;background-color:#4d8c57; color:white; text-align:right;' ><td  style='text-align:left;'><b>Matched</b></td> ";
                                if (div == "9" || div == "ALL")
                                {
                                    divwise_p1 += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_CRPO"].ToString()).ToString("N0") + @"</td>
										<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_CRPO"].ToString()).ToString("N0") + @" </td>
										<td>" + crpo_prec.ToString("N0") + @"% </td>";
                                }
                                if (div == "4" || div == "ALL")
                                {
                                    divwise_p1 += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_SCS"].ToString()).ToString("N0") + @" </td>
										<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SCS"].ToString()).ToString("N0") + @"</td>
										<td>" + scs_prec.ToString("N0") + @"% </td>";
                                }
                                if (div == "1" || div == "ALL")
                                {
                                    divwise_p1 += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_FRT"].ToString()).ToString("N0") + @" </td>
										<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_FRT"].ToString()).ToString("N0") + @" </td>
										<td>" + frt_prec.ToString("N0") + @"% </td>";
                                }
                                if (div == "5" || div == "ALL")
                                {
                                    divwise_p1 += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_SEAW"].ToString()).ToString("N0") + @" </td>
										<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SEAW"].ToString()).ToString("N0") + @" </td>
										<td>" + seaw_prec.ToString("N0") + @"% </td>";
                                }
                                divwise_p1 += @"</tr>";
                            }
                            else if (ds.Tables[0].Rows[i]["MATCH_TYPE"].ToString() == "UNMATCHED")
                            {
                                // The red UnMatched row repeats the cell layout of the green
                                // Matched row so both line up with the header.
                                divwise_p2 += @"<tr style='font-weight:bold;background-color:#F50707; color:white; text-align:right;'><td  style='text-align:left;'><b>UnMatched</b></td>";
                                if (div == "9" || div == "ALL")
                                {
                                    divwise_p2 += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_CRPO"].ToString()).ToString("N0") + @"</td>
										<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_CRPO"].ToString()).ToString("N0") + @" </td>
										<td>" + crpo_prec.ToString("N0") + @"% </td>";
                                }
                                if (div == "4" || div == "ALL")
                                {
                                    divwise_p2 += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_SCS"].ToString()).ToString("N0") + @" </td>
									<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SCS"].ToString()).ToString("N0") + @"</td>
									<td>" + scs_prec.ToString("N0") + @"% </td>";
                                }
                                if (div == "1" || div == "ALL")
                                {
                                    divwise_p2 += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_FRT"].ToString()).ToString("N0") + @" </td>
									<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_FRT"].ToString()).ToString("N0") + @" </td>
									<td>" + frt_prec.ToString("N0") + @"% </td>";
                                }
                                if (div == "5" || div == "ALL")
                                {
                                    divwise_p2 += @"<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["COUNT_SEAW"].ToString()).ToString("N0") + @" </td>
									<td>" + Convert.ToDouble(ds.Tables[0].Rows[i]["AMOUNT_SEAW"].ToString()).ToString("N0") + @" </td>
									<td>" + seaw_prec.ToString("N0") + @"% </td>";
                                }
                                divwise_p2 += @"</tr>";
                                
                            }
                        }
                    }

                    // new_dt is the end of the reporting period shown in the mail heading.
                    DateTime new_dt = new DateTime();
                    // Before day 20 of the month, the period ends on the last day of the previous
                    // month. For example, a run on the 15th after a 31-day month ends the period
                    // on day 31 of that month. From day 20 onward, the period ends at the current
                    // date.
                    if (DateTime.Today.Day < 20)
                    {
                        // AddMonths(-1) handles the year change, so a run in January uses December
                        // of the previous year.
                        DateTime dt = DateTime.Now.AddMonths(-1);
                        var day = DateTime.DaysInMonth(dt.Year, dt.Month);
                        new_dt = new DateTime(dt.Year, dt.Month, day);
                    }
                    else
                    {
                        new_dt = DateTime.Now;
                    }

                    string htmlbody = @"<p style='font-size:14px; font-family: Calibri;' >Hi , </p> ";
                    // The status date is always today, while the period end comes from new_dt, so
                    // the two differ before day 20.
                    htmlbody += @"<p style='font-size:14px; font-family: Calibri;'> Status as on : " + DateTime.Today.ToString("dd-MMM-yyyy") + " | for the Period of  (<span style='color:Orange;font-weight:bold;'> 01-APR-2021 To " + new_dt.ToString("dd-MMM-yyyy") + @" </span> ) :";

                    // The title cell spans colspan_length columns. The Particulars cell has
                    // rowspan=2 so that it also covers the No./Amount/% sub-header row added
                    // below.
                    htmlbody += @"<table border=2 width=90%  
			style='border-collapse: collapse; border: 2px solid black; font-size:14px; font-family: Calibri; padding:5px; ' 
							cellpadding=5 cellspacing=0>
						<tr style='text-align:center'><td colspan=" + colspan_length + @" align='center'><b>GSTR Daily Report</b> </td></tr>
			<tr style='text-align:center'><td rowspan=2><b>Particulars</b></td> ";
                    // Each selected group adds a three-column heading, in the same order used for
                    // every data row: 9, then 4, then 1, then 5.
                    if (div == "9" || div == "ALL")
                    {
                        htmlbody +=@"<td  colspan=3><b>CRPO </b></td> ";
                    }
                    if (div == "4" || div == "ALL")
                    {
                        htmlbody += @"<td colspan=3><b> SCS </b></td>";
                    }
                    if (div == "1" || div == "ALL")
                    {
                        htmlbody += @"<td colspan=3><b> Freight</b> </td>";
                    }
                    if (div == "5" || div == "ALL")
                    {
                        htmlbody += @"<td  colspan=3><b> Seaways </b></td>";
                    }
                    
                    htmlbody += @"</tr>";
                    
                    // The sub-header row repeats No., Amount and % once for each selected group,
                    // giving three cells per group.
                    htmlbody += @"<tr style='text-align:center'>";
                    if (div == "9" || div == "ALL")
                    {
                        htmlbody +=  @"<td><b>No.</b></td>	<td><b>Amount </b></td>	<td><b> % </b></td>	";                    
                    }

                    if (div == "4" || div == "ALL")
                    {
                        htmlbody += @"<td><b>No.</b></td>	<td><b>Amount </b></td>	<td><b> % </b></td>	";

                    }
                    if (div == "1" || div == "ALL")
                    {
                        htmlbody += @"<td><b>No.</b></td>	<td><b>Amount </b></td>	<td><b> % </b></td>	";

                    }
                    if (div == "5" || div == "ALL")
                    {
                        htmlbody += @"<td><b>No.</b></td>	<td><b>Amount </b></td>	<td><b> % </b></td>	";

                    }
                    // The green Matched summary comes directly after the headers and before the
                    // matching-criteria text.
                    htmlbody += divwise_p1;
                    // The criteria row holds the label cell plus three empty cells, which fills
                    // the four columns of a single-division table.
                    htmlbody += @" <tr>
	<td>Matching Criteria : <br>
        1. GSTIN - EVDARIA & Suppliers<br>
        2. GST Type & %<br>
        3. GST Amount<br>
        4. GST Date : DDMMYYY <br>
		<b>Matched as per above criteria but :</b></td>
		<td></td><td></td><td></td>";
                    if (div == "ALL")
                    {
                        // For ALL, nine more empty cells pad the row to 12 data cells, so it
                        // matches the 13-column width.
                        htmlbody += @"<td></td><td></td><td></td><td></td><td></td><td></td><td></td><td></td><td></td>";
                    }
                    htmlbody += @"</tr>";
                    // This fixes the block order: matched detail, the UnMatched summary, unmatched
                    // detail, and then the Total and lakh rows.
                    htmlbody += divwise + divwise_p2 + unmatch + total_row;


                    // The footnote cell spans colspan_length columns and is followed by the
                    // closing table tag that ends the report table.
                    htmlbody += @"<td colspan=" + colspan_length + @" style='color:red;'>* Data Input in forms need to be improved. Options for autopopulate invoice & HSN from supplier side is to be identified.  </td>
						</table>";

                    // The sign-off text is appended after the table, so it appears below the
                    // report in the mail.
                    htmlbody += "<br><br> Regards,<br> <br> This is an auto generated mail .";

                    string MailTO = "";
                    string MailCC = "";
                    // BCC is fixed for every division, so support receives a copy of each report
                    // sent.
                    string MailBCC = "it.support@company.example";
                    
                    // Each of the five known codes sets its own To and CC lists.
                    if (div == "9")// CRPO
                    {
                        MailTO = "division9.tax@company.example";
                        MailCC = "it.support@company.example";
                    }
                    if (div == "4")// SCS
                    {
                        // This To value holds two addresses in one string separated by a
                        // semicolon, and it is passed to MailSend as given.
                        MailTO = "division4.finance@company.example;division4.accounts@company.example";
                        MailCC = "division4.review@company.example";
                        
                    }
                    if (div == "1")// Freight
                    {
                        MailTO = "division1.finance@company.example";
                        MailCC = "divisions.review@company.example";
                       
                    }
                    if (div == "5")// Seaway
                    {
                        MailTO = "division5.finance@company.example";
                        MailCC = "divisions.review@company.example";
                        
                    }
                    if (div == "ALL")
                    {
                        // The combined report has no CC, and it reaches support only through the
                        // fixed BCC.
                        MailTO = "management@company.example";
                        MailCC = "";
                    }
                 
                    // The sender is passed in display-name-plus-address form, and htmlbody is
                    // passed as the message body.
                    ws.MailSend("GSTR Supplier Reco<donotreply@company.example>",MailTO, MailCC, MailBCC, "GST Supplier Reco", htmlbody);                   
            }
                else
                {
                    // This runs when no row carries today's audit date. It sends a support error
                    // with the current timestamp and no report.
                    ws.MailSend("it.support@company.example", "it.support@company.example", "", "", "GST Supplier Reco - Error ", "No Data Found for Today" + DateTime.Now.ToString());
                }
        }
            catch (Exception EX)
            {
                // Any exception from a query, a number conversion or the send lands here. Only
                // this division's mail is lost, and Form1_Load continues with the next code.
                ws.MailSend("it.support@company.example", "it.support@company.example", "", "", "GST Supplier Reco - Error ",EX.Message);
            }
}  

    }
}

/*
 * Drives the mailer end to end and reads back what it mails. The constructor empties the dashboard
 * table and the outbox before each test, so a test sees only its own rows and mails. AddRow seeds
 * the rows, and then either the whole program or one division report runs. Mails, Header, Body and
 * Flat then pick the .eml files apart: a file's header block ends at its first blank line. The
 * static constructor runs once before the first test, so every Form1 a test makes posts to the
 * configured URL.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GSTR_Mailer.Tests
{
    /// <summary>
    /// The daily run and the division reports, with stubs/start's stand-ins running: the rows each
    /// test puts into FAR_GSTR_2A_DASHBOARD go through Form1 and the mail web service into run/outbox.
    /// </summary>
    public class MailerTests
    {
        /// <summary>
        /// Built from the folder that holds stubs, so the outbox is found however deep the test
        /// binaries sit.
        /// </summary>
        static readonly string Outbox = Path.Combine(RepositoryRoot(), "run", "outbox");

        static MailerTests()
        {
            // Mono's settings provider doesn't read the test domain's config file, so Form1's mail
            // service URL is taken from there: the test's copy of the program's App.config.
            var section = (ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/GSTR_Mailer.Properties.Settings");
            // The config stores each setting value as XML, hence InnerText. Writing through the
            // indexer changes the value in memory for this process; nothing here saves it.
            Properties.Settings.Default["GSTR_Mailer_MailService_Mail_WebServices"] =
                section.Settings.Get("GSTR_Mailer_MailService_Mail_WebServices").Value.ValueXml.InnerText;
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so this reset runs before every test.
        /// </summary>
        public MailerTests()
        {
            var Obj = new operation();
            Obj.sqdelete("DELETE FROM FAR_GSTR_2A_DASHBOARD");
            Obj.closecon();
            foreach (string mail in Directory.GetFiles(Outbox))
                File.Delete(mail);
        }

        static string RepositoryRoot()
        {
            // Walks up from the test binaries until it reaches a folder that contains stubs.
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(folder.FullName, "stubs")))
                folder = folder.Parent;
            return folder.FullName;
        }

        /// <summary>
        /// One dashboard row: its SR and remark, then count and amount for CRPO, SCS, Freight and
        /// Seaways, stamped days ago.
        /// </summary>
        static void AddRow(string sr, string remarks, int daysAgo, params string[] figures)
        {
            var Obj = new operation();
            // The figures are joined straight into the VALUES list, so a caller passes exactly
            // eight, in column order, and any SQL literal such as NULL works. AUD_DATE is the
            // current time less daysAgo days, so 0 stamps the row today and 3 gives SYSDATE -
            // INTERVAL '3' DAY.
            Obj.sqinsert(string.Format(@"INSERT INTO FAR_GSTR_2A_DASHBOARD (SR, MATCH_REMARKS, COUNT_CRPO, AMOUNT_CRPO,
                COUNT_SCS, AMOUNT_SCS, COUNT_FRT, AMOUNT_FRT, COUNT_SEAW, AMOUNT_SEAW, AUD_DATE)
                VALUES ('{0}', '{1}', {2}, SYSDATE - INTERVAL '{3}' DAY)", sr, remarks, string.Join(", ", figures), daysAgo));
            Obj.closecon();
        }

        static string[] Mails()
        {
            // Files come back in file-system order, so tests either sort the mails or pick one by
            // a header.
            return Directory.GetFiles(Outbox).Select(File.ReadAllText).ToArray();
        }

        /// <summary>
        /// The mail with each run of white space as one blank.
        /// </summary>
        static string Flat(string mail)
        {
            // Lets a test match cells that the report spreads over lines and indentation:
            // "<td>250,000" followed by a newline and indented "</td>" becomes "<td>250,000
            // </td>".
            return Regex.Replace(mail, @"\s+", " ");
        }

        static string Body(string mail)
        {
            // Index 1 is only the text up to the next blank line, so a body that contains blank
            // lines is cut there.
            return Regex.Split(mail, @"\r?\n\r?\n")[1];
        }

        static string Header(string mail, string name)
        {
            // CR is trimmed so both line endings match. SingleOrDefault gives null when the header
            // is absent, which the Cc check relies on, and throws if the header appears twice.
            return Regex.Split(mail, @"\r?\n\r?\n")[0].Split('\n').Select(line => line.TrimEnd('\r'))
                .Where(line => line.StartsWith(name + ": ")).Select(line => line.Substring(name.Length + 2)).SingleOrDefault();
        }

        [Fact]
        public void DailyRunRefreshesTheDashboardAndMailsEachDivisionThenExits()
        {
            AddRow("A", "Exact match", 3, "1", "250000", "2", "300000", "3", "400000", "4", "500000");
            AddRow("D", "Not in 2A", 3, "1", "750000", "2", "700000", "3", "600000", "4", "500000");

            // Runs the built program as its own process under mono, with the path quoted in case
            // it contains spaces.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GSTR_Mailer.exe") + "\"")
            {
                UseShellExecute = false
            };
            // If the program has not exited within two minutes, the assertion fails; the process
            // is not killed here.
            using (var program = Process.Start(start))
                Assert.True(program.WaitForExit(120000), "GSTR_Mailer did not exit by itself");

            var mails = Mails();
            // One mail per division plus one to management, compared after sorting. A division
            // with two recipients lists both in one To header.
            Assert.Equal(new[]
            {
                "division1.finance@company.example",
                "division4.finance@company.example, division4.accounts@company.example",
                "division5.finance@company.example",
                "division9.tax@company.example",
                "management@company.example"
            }, mails.Select(mail => Header(mail, "To")).OrderBy(to => to));
            Assert.All(mails, mail => Assert.Equal("GST Supplier Reco", Header(mail, "Subject")));
            var all = mails.Single(mail => Header(mail, "To") == "management@company.example");
            // The management mail has no Cc line at all, so Header returns null.
            Assert.Null(Header(all, "Cc"));
            // The full-width title spans 1 label column plus count, amount and share for each of
            // four divisions: 1 + 4 × 3 = 13.
            Assert.Contains("<td colspan=13 align='center'><b>GSTR Daily Report</b>", all);
            // The CRPO amounts are 250,000 and 750,000, so the total is 1,000,000 and row A's
            // share is 25%.
            Assert.Contains("<td>250,000 </td> <td>25% </td>", Flat(all));
        }

        [Fact]
        public void DivisionReportShowsItsBlocksAndShares()
        {
            AddRow("A", "Exact match", 0, "0", "0", "2", "300000", "0", "0", "0", "0");
            AddRow("B", "Date mismatch", 0, "0", "0", "1", "100000", "0", "0", "0", "0");
            AddRow("D", "Not in 2A", 0, "0", "0", "3", "600000", "0", "0", "0", "0");
            AddRow("I", "Left out I", 0, "0", "0", "9", "900000", "0", "0", "0", "0");
            AddRow("J", "Left out J", 0, "0", "0", "9", "900000", "0", "0", "0", "0");

            new Form1().DivisionWiseMail("4");

            var mail = Mails().Single();
            Assert.Equal("division4.review@company.example", Header(mail, "Cc"));
            // Matched adds rows A and B: 2 + 1 = 3 items and 300,000 + 100,000 = 400,000, which is
            // 40% of 1,000,000. The Figs in Lacs row shows 1,000,000 / 100,000 = 10.
            string body = Flat(mail);
            // In order: header, matched subtotal, criteria note, matched detail, unmatched subtotal
            // and detail, totals; shares are of the 1,000,000 total left after SR I and J.
            string[] blocks =
            {
                "<td colspan=4 align='center'><b>GSTR Daily Report</b>",
                "<td rowspan=2><b>Particulars</b></td> <td colspan=3><b> SCS </b></td></tr>",
                "<b>Matched</b></td> <td>3 </td> <td>400,000</td> <td>40% </td></tr>",
                "<b>Matched as per above criteria but :</b></td> <td></td><td></td><td></td></tr>",
                "Exact match</td><td>2 </td> <td>300,000</td> <td>30% </td></tr>",
                "Date mismatch</td><td>1 </td> <td>100,000</td> <td>10% </td></tr>",
                "<b>UnMatched</b></td><td>3 </td> <td>600,000</td> <td>60% </td></tr>",
                "Not in 2A</td><td>3 </td> <td>600,000</td> <td>60% </td></tr>",
                "Total</td><td>6 </td> <td>1,000,000</td> <td>100% </td></tr>",
                "Figs in Lacs</td> <td> </td> <td>10</td> <td> </td></tr><td colspan=4 "
            };
            // Each block is searched from where the previous one was found, so the blocks must
            // appear in this order. A missing block makes IndexOf return -1 and fails the
            // assertion.
            int at = 0;
            foreach (string block in blocks)
            {
                at = body.IndexOf(block, at, StringComparison.Ordinal);
                Assert.True(at >= 0, "missing in order: " + block);
            }
            Assert.DoesNotContain("Left out", body);
            Assert.DoesNotContain("CRPO", body);
        }

        [Fact]
        public void NoRowsStampedTodayMailsSupport()
        {
            // Stamped one day back, so no row is dated today.
            AddRow("A", "Exact match", 1, "1", "250000", "2", "300000", "3", "400000", "4", "500000");

            new Form1().DivisionWiseMail("9");

            var mail = Mails().Single();
            Assert.Equal("it.support@company.example", Header(mail, "To"));
            // The subject is trimmed because it may carry surrounding blanks.
            Assert.Equal("GST Supplier Reco - Error", Header(mail, "Subject").Trim());
            Assert.StartsWith("No Data Found for Today", Body(mail));
        }

        [Fact]
        public void FailureMailsSupportTheExceptionMessage()
        {
            AddRow("A", "Exact match", 0, "1", "NULL", "2", "300000", "3", "400000", "4", "500000");

            new Form1().DivisionWiseMail("9");

            var mail = Mails().Single();
            Assert.Equal("it.support@company.example", Header(mail, "To"));
            // The expected text comes from the runtime itself, so it matches the runtime's
            // wording.
            Assert.Equal(Assert.Throws<FormatException>(() => Convert.ToDouble("")).Message, Body(mail).Trim());
        }
    }
}

/*
 * Checks each query, reader, statement, procedure and transaction method of operation against the
 * running database. NewTable drops and rebuilds a three-row table under a name of the test's own,
 * and each test ends with closecon. Input OracleParameters bind in list order to the :name
 * placeholders or to the procedure's arguments. RefCursor output parameters receive the
 * procedure's result sets.
 */
using System.Data;
using System.Linq;
using Oracle.DataAccess.Client;
using Xunit;

namespace GSTR_Mailer.Tests
{
    /// <summary>
    /// operation against the running MariaDB, each test on tables of its own.
    /// </summary>
    public class OperationTests
    {
        /// <summary>
        /// A new table of IDs and names holding (1, ONE), (2, TWO) and (3, THREE), and an operation
        /// on the default target.
        /// </summary>
        static operation NewTable(string name)
        {
            var Obj = new operation();
            // Dropping first replaces any table an earlier run left behind.
            Obj.sqedit("DROP TABLE IF EXISTS " + name);
            Obj.sqedit("CREATE TABLE " + name + " (ID NUMBER(10), NAME VARCHAR2(30))");
            Obj.sqinsert("INSERT INTO " + name + " VALUES (1, 'ONE'), (2, 'TWO'), (3, 'THREE')");
            // The operation is returned still open, so the caller must end with closecon.
            return Obj;
        }

        static string[] Names(DataTable table)
        {
            // The cast to string would fail on a NULL name; every row here has one.
            return table.Rows.Cast<DataRow>().Select(row => (string)row["NAME"]).ToArray();
        }

        [Fact]
        public void QueriesFillDataSets()
        {
            var Obj = NewTable("OP_QUERY");
            Obj.closecon();
            Obj = new operation();

            // DTSET names its table DEV, TableDset uses the name it is given, and DTSETParamExec
            // uses Dev.
            Assert.Equal(new[] { "ONE", "TWO", "THREE" }, Names(Obj.DTSET("SELECT NAME FROM OP_QUERY ORDER BY ID").Tables["DEV"]));
            Assert.Equal(3, Obj.TableDset("SELECT * FROM OP_QUERY", "NAMES").Tables["NAMES"].Rows.Count);
            // ID > 1 leaves TWO and THREE, and NAME <> THREE then leaves only TWO. The values bind
            // to :low and then :name in list order.
            var ds = Obj.DTSETParamExec("SELECT NAME FROM OP_QUERY WHERE ID > :low AND NAME <> :name",
                new[] { new OracleParameter("low", 1), new OracleParameter("name", "THREE") });
            Assert.Equal(new[] { "TWO" }, Names(ds.Tables["Dev"]));
            Obj.closecon();
        }

        [Fact]
        public void ReadersReturnRows()
        {
            var Obj = NewTable("OP_READER");
            // The procedure's bare SELECT returns its rows as a result set, which ProcGetData then
            // reads.
            Obj.sqedit("CREATE OR REPLACE PROCEDURE OP_READER_NAME(P_ID NUMBER) AS BEGIN SELECT NAME FROM OP_READER WHERE ID = P_ID; END;");

            using (var dr = Obj.datadisp("SELECT NAME FROM OP_READER ORDER BY ID"))
            {
                Assert.True(dr.Read());
                Assert.Equal("ONE", dr["NAME"]);
            }
            using (var dr = Obj.datadispParamExec("SELECT NAME FROM OP_READER WHERE ID = :id", new[] { new OracleParameter("id", 2) }))
            {
                Assert.True(dr.Read());
                Assert.Equal("TWO", dr["NAME"]);
                // ID 2 matches exactly one row, so the second Read is false.
                Assert.False(dr.Read());
            }
            using (var dr = Obj.QueryParamExecGetData("SELECT NAME FROM OP_READER WHERE NAME = :name", new[] { new OracleParameter("name", "THREE") }))
                Assert.True(dr.Read());
            using (var dr = Obj.ProcGetData("OP_READER_NAME", new[] { new OracleParameter("P_ID", 3) }))
            {
                Assert.True(dr.Read());
                Assert.Equal("THREE", dr["NAME"]);
            }
            Obj.closecon();
        }

        [Fact]
        public void StatementsReturnTheirRowCounts()
        {
            var Obj = NewTable("OP_STATEMENT");

            // Trace: the insert adds 1 row. The update touches IDs 3 and 4, so 2 rows. The delete
            // removes ID 1. The parameterised insert adds ID 5. Deleting BIG removes 2 rows, which
            // leaves TWO and FIVE.
            Assert.Equal(1, Obj.sqinsert("INSERT INTO OP_STATEMENT VALUES (4, 'FOUR')"));
            Assert.Equal(2, Obj.sqedit("UPDATE OP_STATEMENT SET NAME = 'BIG' WHERE ID > 2"));
            Assert.Equal(1, Obj.sqdelete("DELETE FROM OP_STATEMENT WHERE ID = 1"));
            Assert.Equal(1, Obj.QueryParamExec("INSERT INTO OP_STATEMENT VALUES (:id, :name)",
                new[] { new OracleParameter("id", 5), new OracleParameter("name", "FIVE") }));
            Assert.Equal(2, Obj.QueryParamExecReturn("DELETE FROM OP_STATEMENT WHERE NAME = :name", new[] { new OracleParameter("name", "BIG") }));
            Assert.Equal(new[] { "TWO", "FIVE" }, Names(Obj.DTSET("SELECT NAME FROM OP_STATEMENT ORDER BY ID").Tables[0]));
            Obj.closecon();
        }

        [Fact]
        public void StoredProceduresRunAndFillRefCursors()
        {
            var Obj = NewTable("OP_PROC");
            Obj.sqedit("CREATE OR REPLACE PROCEDURE OP_PROC_CLEAR AS BEGIN DELETE FROM OP_PROC WHERE ID = 1; END;");
            Obj.sqedit("CREATE OR REPLACE PROCEDURE OP_PROC_ADD(P_ID NUMBER, P_NAME VARCHAR2) AS BEGIN INSERT INTO OP_PROC VALUES (P_ID, P_NAME); END;");
            Obj.sqedit("CREATE OR REPLACE PROCEDURE OP_PROC_FROM(P_LOW NUMBER) AS BEGIN SELECT NAME FROM OP_PROC WHERE ID >= P_LOW ORDER BY ID; END;");
            Obj.sqedit(@"CREATE OR REPLACE PROCEDURE OP_PROC_SPLIT(P_LOW NUMBER, P_HIGH NUMBER, P_NAME VARCHAR2) AS
                BEGIN
                    SELECT NAME FROM OP_PROC WHERE ID < P_LOW;
                    SELECT NAME FROM OP_PROC WHERE ID > P_HIGH OR NAME = P_NAME ORDER BY ID;
                END;");

            // CLEAR removes ID 1 and ADD puts in ID 4, so FROM with P_LOW 3 returns THREE and then
            // FOUR.
            Obj.ProcExecNoParam("OP_PROC_CLEAR");
            Obj.ProcedureExec("OP_PROC_ADD", new[] { new OracleParameter("P_ID", 4), new OracleParameter("P_NAME", "FOUR") });
            var ds = Obj.ProcGetDataSet("OP_PROC_FROM", new[]
            {
                new OracleParameter("P_LOW", 3),
                new OracleParameter("P_CURSOR", OracleDbType.RefCursor, ParameterDirection.Output)
            });
            Assert.Equal(new[] { "THREE", "FOUR" }, Names(ds.Tables[0]));

            // Three inputs, then a cursor for each result set; the third gets none and is skipped.
            ds = new operation().MultiDTSETParamExec("OP_PROC_SPLIT", new[]
            {
                new OracleParameter("P_LOW", 3),
                new OracleParameter("P_HIGH", 3),
                new OracleParameter("P_NAME", "TWO"),
                new OracleParameter("P_BELOW", OracleDbType.RefCursor, ParameterDirection.Output),
                new OracleParameter("P_ABOVE", OracleDbType.RefCursor, ParameterDirection.Output),
                new OracleParameter("P_NONE", OracleDbType.RefCursor, ParameterDirection.Output)
            }, 3);
            // BELOW takes ID < 3, and with ID 1 gone that is TWO. ABOVE takes ID > 3 or the name
            // TWO, ordered by ID: TWO, FOUR. Only two result sets come back.
            Assert.Equal(2, ds.Tables.Count);
            Assert.Equal(new[] { "TWO" }, Names(ds.Tables[0]));
            Assert.Equal(new[] { "TWO", "FOUR" }, Names(ds.Tables[1]));
            Obj.closecon();
        }

        [Fact]
        public void TransactionsRollBackOrCommitAndOtherTargetsConnect()
        {
            var Obj = NewTable("OP_TRANS");

            // The rolled-back insert leaves IDs 1 to 3. The committed delete of ID < 3 then leaves
            // only THREE, which a separate operation reads.
            Obj.Trans_Begin();
            Obj.sqinsert("INSERT INTO OP_TRANS VALUES (4, 'ROLLED BACK')");
            Obj.Trans_Rollback();
            Obj.Trans_Begin();
            Obj.sqdelete("DELETE FROM OP_TRANS WHERE ID < 3");
            Obj.Trans_Commit();
            Assert.Equal(new[] { "THREE" }, Names(new operation().DTSET("SELECT NAME FROM OP_TRANS").Tables[0]));

            // The other target's user names SCSCORE, and the connection uses that as its database,
            // so the database must exist before the connection opens.
            Obj.sqedit("CREATE DATABASE IF NOT EXISTS SCSCORE");
            Obj.closecon();
            var scs = new operation(new operation().ConnectionStringTOS);
            scs.open_con();
            // DATABASE() reports the schema in use, so this confirms which database
            // ConnectionStringTOS reaches.
            Assert.Equal("SCSCORE", scs.DTSET("SELECT DATABASE() FROM DUAL").Tables[0].Rows[0][0]);
            scs.closecon();
        }
    }
}

/*
 * Wraps one Oracle connection for running SQL text and stored procedures, returning affected-row
 * counts, open data readers or filled DataSets. Each instance owns a connection built in the
 * constructor and keeps the latest command and an optional transaction in fields. Most execute
 * methods open the connection when it is not open and leave it open. Callers therefore finish with
 * closecon, or with Trans_Commit or Trans_Rollback after Trans_Begin. Methods that return an
 * OracleDataReader do not dispose their command, because the reader still uses it.
 */
using System.Data;
using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;

public class operation
{
    private OracleConnection con;
    private OracleCommand cmd;
    private OracleTransaction trans;
    /// <summary>
    /// Pool settings appended to every connection string below. Because the field is static and
    /// shared, a change here alters all of them at once.
    /// </summary>
    private static string strConnectionPool = "Connection Lifetime=0; Pooling=true; Max Pool Size=5000; Min Pool Size=0; Enlist=true; Connection Timeout=15; Incr Pool Size=5; Decr Pool Size=100;";
    /// <summary>
    /// Default connection string used by the parameterless constructor. Instance field initializers
    /// run before constructor bodies, so this value is already set when that constructor runs.
    /// </summary>
    public string ConnectionString = "USER ID=TCIGROUP; PASSWORD=<password>; DATA SOURCE=TLOG;" + strConnectionPool;
    public string ConnectionStringTOS = "USER ID=SCSCORE; PASSWORD=<password>; DATA SOURCE=SCS;" + strConnectionPool;
    public string ConnectionStringCCS = "USER ID=CCSCORE; PASSWORD=<password>; DATA SOURCE=CCS;" + strConnectionPool;
    public string ConnectionStringCLS = "USER ID=CLSCORE; PASSWORD=<password>; DATA SOURCE=CLS;" + strConnectionPool;
    public string ConnectionStringCC = "USER ID=CCCORE; PASSWORD=<password>; DATA SOURCE=CC;" + strConnectionPool;
    public string ConnectionStringTLI = "USER ID=TLICORE; PASSWORD=<password>; DATA SOURCE=TLI;" + strConnectionPool;
    public string ConnectionStringUAT = "USER ID=TCICORE; PASSWORD=<password>; DATA SOURCE=UAT;" + strConnectionPool;
    /// <summary>
    /// SEA and ILSPL use the same data source as UAT with different user IDs. The BNG strings below
    /// all share BNGDB and differ only in user ID.
    /// </summary>
    public string ConnectionStringSEA = "USER ID=SEACORE; PASSWORD=<password>; DATA SOURCE=UAT;" + strConnectionPool;
    public string ConnectionStringILSPL = "USER ID=CORER; PASSWORD=<password>; DATA SOURCE=UAT;" + strConnectionPool;
    public string ConnectionStringINTL = "USER ID=INTLCORE; PASSWORD=<password>; DATA SOURCE=INTL;" + strConnectionPool;
    public string ConnectionStringPUMP = "USER ID=TCICOREG; PASSWORD=<password>; DATA SOURCE=TCIPMP;" + strConnectionPool;
    public string ConnectionStringTLOGBNG = "USER ID=TCIGROUP; PASSWORD=<password>; DATA SOURCE=BNGDB;" + strConnectionPool;
    public string ConnectionStringSCSBNG = "USER ID=SCSCORE; PASSWORD=<password>; DATA SOURCE=BNGDB;" + strConnectionPool;
    public string ConnectionStringCCSBNG = "USER ID=CCSCORE; PASSWORD=<password>; DATA SOURCE=BNGDB;" + strConnectionPool;
    public string ConnectionStringCLSBNG = "USER ID=CLSCORE; PASSWORD=<password>; DATA SOURCE=BNGDB;" + strConnectionPool;
    public string ConnectionStringFRTBNG = "USER ID=TCICORE; PASSWORD=<password>; DATA SOURCE=BNGDB;" + strConnectionPool;
    public string ConnectionStringSEABNG = "USER ID=SEACORE; PASSWORD=<password>; DATA SOURCE=BNGDB;" + strConnectionPool;
    public string ConnectionStringXPS = "USER ID=XPSCORE; PASSWORD=<password>; DATA SOURCE=XPS;" + strConnectionPool;
    public operation()
    {
        con = new OracleConnection(ConnectionString);
    }
    /// <summary>
    /// Uses the passed string as given; none of the connection string fields above are consulted.
    /// </summary>
    public operation(string ConnStr)
    {
        con = new OracleConnection(ConnStr);
    }
    /// <summary>
    /// Opens the connection if needed and keeps the new transaction in trans. Trans_Commit or
    /// Trans_Rollback must follow. Calling either of them without this first fails, because trans
    /// is still null.
    /// </summary>
    public void Trans_Begin()
    {
        if (!(con.State == ConnectionState.Open))
            con.Open();

        trans = con.BeginTransaction();
    }
    public void open_con()
    {
        if (!(con.State == ConnectionState.Open))
            con.Open();
    }
    /// <summary>
    /// Commits and then closes the connection. A later execute call reopens it, and that call runs
    /// outside any transaction unless Trans_Begin is called again.
    /// </summary>
    public void Trans_Commit()
    {
        trans.Commit();
        con.Close();
    }
    /// <summary>
    /// Rolls back and closes the connection, with the same Trans_Begin precondition as
    /// Trans_Commit.
    /// </summary>
    public void Trans_Rollback()
    {
        trans.Rollback();
        con.Close();
    }
    /// <summary>
    /// Ends the instance: once the connection is disposed, no other method can use it. Only the
    /// command last stored in cmd is disposed here. Readers returned by datadisp and the similar
    /// methods should be closed before this call.
    /// </summary>
    public void closecon()
    {
        con.Close();
        if ((cmd != null))
            cmd.Dispose();
        if ((trans != null))
            trans.Dispose();
        con.Dispose();
    }

    /// <summary>
    /// Does not open the connection itself. The data adapter opens a closed connection for the fill
    /// and closes it again, but leaves an already open one open. Rows go into a table named "DEV".
    /// </summary>
    public DataSet DTSET(string sqlstr)
    {
        DataSet ds = new DataSet();
        var da = new OracleDataAdapter(sqlstr, con);
        da.Fill(ds, "DEV");
        return ds;
    }

    /// <summary>
    /// Same as DTSET, except that the caller names the DataTable that receives the rows.
    /// </summary>
    public DataSet TableDset(string sqlstr, string tablestr)
    {

        DataSet ds = new DataSet();
        var da = new OracleDataAdapter(sqlstr, con);
        da.Fill(ds, tablestr);
        return ds;
    }

    public DataSet DTSETParamExec(string SqlStr, OracleParameter[] Param)
    {
        cmd = new OracleCommand(SqlStr, con);
        cmd.Parameters.Clear();
        // Adds the parameters in array order. An empty array adds none, and a null array throws.
        for (int i = 0; i <= Param.Length - 1; i++)
        {
            cmd.Parameters.Add(Param[i]);
        }
        var da = new OracleDataAdapter(cmd);
        var ds = new DataSet();
        da.Fill(ds, "Dev");
        cmd.Dispose();
        return ds;
    }
    /// <summary>
    /// The returned reader still needs the open connection and the command kept in cmd, so neither
    /// is closed here. The caller reads the rows and closes the reader before calling closecon.
    /// </summary>
    public OracleDataReader datadisp(string sqlstr)
    {
        if (!(con.State == ConnectionState.Open))
        {

            con.Open();
        }
        cmd = new OracleCommand(sqlstr, con);
        OracleDataReader dr = cmd.ExecuteReader();
        return dr;
    }

    public OracleDataReader datadispParamExec(string sqlstr, OracleParameter[] Param)
    {
        if (!(con.State == ConnectionState.Open))
        {
            con.Open();
        }
        cmd = new OracleCommand(sqlstr, con);
        cmd.Parameters.Clear();
        for (int i = 0; i <= Param.Length - 1; i++)
        {
            cmd.Parameters.Add(Param[i]);
        }
        OracleDataReader dr = cmd.ExecuteReader();
        return dr;
    }

    /// <summary>
    /// sqinsert, sqedit and sqdelete run identical code. Each accepts any statement text and
    /// returns the affected-row count from ExecuteNonQuery.
    /// </summary>
    public int sqinsert(string sqlstr)
    {
        if (!(con.State == ConnectionState.Open))
        {
            con.Open();
        }
        int recid;
        cmd = new OracleCommand(sqlstr, con);
        recid = cmd.ExecuteNonQuery();
        cmd.Dispose();
        return recid;
    }

    public int sqedit(string sqlstr)
    {
        if (!(con.State == ConnectionState.Open))
        {
            con.Open();
        }
        int recid;
        cmd = new OracleCommand(sqlstr, con);
        recid = cmd.ExecuteNonQuery();
        cmd.Dispose();
        return recid;
    }

    public int sqdelete(string sqlstr)
    {
        if (!(con.State == ConnectionState.Open))
        {
            con.Open();
        }
        int recid;
        cmd = new OracleCommand(sqlstr, con);
        recid = cmd.ExecuteNonQuery();
        cmd.Dispose();
        return recid;
    }

    /// <summary>
    /// Treats SqlStr as a stored procedure name. The caller's own parameter objects are added to
    /// the command, so output values can be read from Param after the call.
    /// </summary>
    public int ProcedureExec(string SqlStr, OracleParameter[] Param)
    {
        if (!(con.State == ConnectionState.Open))
        {
            con.Open();
        }

        cmd = new OracleCommand(SqlStr, con);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Clear();
        for (int i = 0; i <= Param.Length - 1; i++)
        {
            cmd.Parameters.Add(Param[i]);
        }
        int Count = cmd.ExecuteNonQuery();
        cmd.Dispose();
        return Count;
    }

    public int QueryParamExec(string SqlStr, OracleParameter[] Param)
    {
        if (!(con.State == ConnectionState.Open))
        {
            con.Open();
        }

        cmd = new OracleCommand(SqlStr, con);
        cmd.Parameters.Clear();
        for (int i = 0; i <= Param.Length - 1; i++)
        {
            cmd.Parameters.Add(Param[i]);
        }
        int Count = cmd.ExecuteNonQuery();
        cmd.Dispose();
        return Count;
    }

    /// <summary>
    /// Reader-returning form of ProcedureExec. Like datadisp, it leaves the command and connection
    /// open for the reader.
    /// </summary>
    public OracleDataReader ProcGetData(string SqlStr, OracleParameter[] Param)
    {
        if (!(con.State == ConnectionState.Open))
        {
            con.Open();
        }

        cmd = new OracleCommand(SqlStr, con);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Clear();
        for (int i = 0; i <= Param.Length - 1; i++)
        {
            cmd.Parameters.Add(Param[i]);
        }
        return cmd.ExecuteReader();
    }

    public DataSet ProcGetDataSet(string SqlStr, OracleParameter[] Param)
    {
        if (!(con.State == ConnectionState.Open))
        {
            con.Open();
        }

        cmd = new OracleCommand(SqlStr, con);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Clear();
        for (int i = 0; i <= Param.Length - 1; i++)
        {
            cmd.Parameters.Add(Param[i]);
        }
        var da = new OracleDataAdapter(cmd);

        // The procedure runs first so that its output ref cursor is populated. The last element of
        // Param is then read as that cursor, so it must be the cursor parameter or the cast fails.
        cmd.ExecuteNonQuery();
        var ds = new DataSet();
        da.Fill(ds, (OracleRefCursor)cmd.Parameters[Param.Length - 1].Value);
        cmd.Dispose();
        return ds;
    }

    public int ProcExecNoParam(string sqin)
    {
        // Opens only when the state is Closed, unlike the other methods, which open in any state
        // other than Open.
        if (con.State == ConnectionState.Closed)
        {
            con.Open();
        }
        cmd = new OracleCommand(sqin, con);
        cmd.CommandType = CommandType.StoredProcedure;
        int recid = cmd.ExecuteNonQuery();
        cmd.Dispose();
        return recid;
    }

    public OracleDataReader QueryParamExecGetData(string SqlStr, OracleParameter[] Param)
    {
        if (!(con.State == ConnectionState.Open))
        {
            con.Open();
        }

        cmd = new OracleCommand(SqlStr, con);
        cmd.Parameters.Clear();
        for (int i = 0; i <= Param.Length - 1; i++)
        {
            cmd.Parameters.Add(Param[i]);
        }
        return cmd.ExecuteReader();
    }

    /// <summary>
    /// Same steps as QueryParamExec; Count keeps 0 only until ExecuteNonQuery overwrites it.
    /// </summary>
    public int QueryParamExecReturn(string SqlStr, OracleParameter[] Param)
    {
        int Count = 0;
        if (!(con.State == ConnectionState.Open))
        {
            con.Open();
        }

        cmd = new OracleCommand(SqlStr, con);
        cmd.Parameters.Clear();
        for (int i = 0; i <= Param.Length - 1; i++)
        {
            cmd.Parameters.Add(Param[i]);
        }

        Count = cmd.ExecuteNonQuery();
        cmd.Dispose();
        return Count;
    }

    /// <summary>
    /// Runs a stored procedure that returns refcr output ref cursors, then fills one DataSet from
    /// each cursor in turn.
    /// </summary>
    public DataSet MultiDTSETParamExec(string SqlStr, OracleParameter[] Param, int refcr)
    {
        if (!(con.State == ConnectionState.Open))
        {
            con.Open();
        }

        OracleRefCursor[] refCursors = new OracleRefCursor [refcr];
        cmd = new OracleCommand(SqlStr, con);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Clear();
        for (int i = 0; i <= Param.Length - 1; i++)
        {
            cmd.Parameters.Add(Param[i]);
        }
        cmd.ExecuteNonQuery();
        var ds = new DataSet();
        for (int index = 0; index <= refcr - 1; index++)
        {
            // Cursors are read from Param starting at index 3, so the first three parameters are
            // not cursors. For example, with refcr 2 the loop reads Param[3] and Param[4], so
            // Param needs at least five elements.
            refCursors[index] = (OracleRefCursor)Param[index + 3].Value;
            using (var da = new OracleDataAdapter())
            {
                // Null cursors are skipped, so the DataSet can receive data from fewer than refcr
                // cursors.
                if (!refCursors[index].IsNull)
                {
                    da.Fill(ds, refCursors[index]);
                }
            }
        }
        cmd.Dispose();
        return ds;
    }
}

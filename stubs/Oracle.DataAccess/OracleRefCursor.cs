// Stand-in for Oracle's Oracle.DataAccess.Types.OracleRefCursor: one result set that a stored
// procedure returned into an output ref-cursor parameter.
using System.Data;

namespace Oracle.DataAccess.Types
{
    public sealed class OracleRefCursor
    {
        internal readonly DataTable Table;

        internal OracleRefCursor(DataTable table)
        {
            Table = table;
        }

        public bool IsNull
        {
            get { return Table == null; }
        }
    }
}

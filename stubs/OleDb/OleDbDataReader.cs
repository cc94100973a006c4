// Stand-in for the Jet OLE DB provider on dBase files: reads the rows that a command selected.
namespace System.Data.OleDb
{
    internal class OleDbDataReader
    {
        readonly DataTable rows;
        int row = -1;

        public OleDbDataReader(DataTable rows)
        {
            this.rows = rows;
        }

        public bool Read()
        {
            return ++row < rows.Rows.Count;
        }

        public object this[string name]
        {
            get { return rows.Rows[row][name]; }
        }

        public bool IsClosed { get; private set; }

        public void Close()
        {
            IsClosed = true;
        }
    }
}

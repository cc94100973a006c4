// Stand-in for the Jet OLE DB provider on dBase files: fills a DataTable from a command.
namespace System.Data.OleDb
{
    internal class OleDbDataAdapter
    {
        public OleDbDataAdapter()
        {
        }

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public OleDbCommand SelectCommand { get; set; }

        /// <summary>
        /// Appends the rows, adding any column that the table lacks.
        /// </summary>
        public int Fill(DataTable table)
        {
            var rows = SelectCommand.Select();
            table.Merge(rows, false, MissingSchemaAction.Add);
            return rows.Rows.Count;
        }
    }
}

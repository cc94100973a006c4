// Stand-in for the Jet OLE DB provider on dBase files: Data Source is a folder, each table a .dbf file in it.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    internal class OleDbConnection : IDisposable
    {
        static readonly Regex SOURCE = new Regex(@"Data Source=(?<folder>[^;]*);Extended Properties=""dBASE (?<version>\w+)""");
        readonly string folder;
        readonly bool dBaseIV;

        public OleDbConnection(string connectionString)
        {
            var match = SOURCE.Match(connectionString);
            folder = match.Groups["folder"].Value;
            dBaseIV = match.Groups["version"].Value == "IV";
        }

        public ConnectionState State { get; private set; }

        public void Open()
        {
            if (!Directory.Exists(folder)) throw new DirectoryNotFoundException(folder);
            State = ConnectionState.Open;
        }

        public void Close()
        {
            State = ConnectionState.Closed;
        }

        public void Dispose()
        {
            Close();
        }

        public OleDbCommand CreateCommand()
        {
            return new OleDbCommand(this);
        }

        /// <summary>
        /// The table is the file &lt;name&gt;.dbf, matched without regard to case as Jet does.
        /// </summary>
        internal DbfFile Table(string name)
        {
            if (State != ConnectionState.Open) throw new InvalidOperationException("The connection is not open.");
            var path = Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileName(f), name + ".dbf", StringComparison.OrdinalIgnoreCase));
            if (path == null) throw new FileNotFoundException("No table " + name + " in " + folder);
            return new DbfFile(path, dBaseIV);
        }
    }
}

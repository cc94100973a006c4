// Stand-in for the Jet OLE DB provider on dBase files: runs only the statements that this library sends.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    internal class OleDbParameterCollection : List<object>
    {
        public void AddWithValue(string name, object value)
        {
            Add(value);
        }
    }

    internal class OleDbCommand
    {
        /// <summary>
        /// This stub runs only the SELECT and UPDATE shapes that these patterns accept and throws
        /// NotSupportedException on any other statement, whereas the Jet provider accepts general
        /// SQL.
        /// </summary>
        static readonly Regex SELECT = new Regex(@"^SELECT \*(?<constants>.*?) FROM (?<table>\w+)(?: WHERE (?<where>.+))?$", RegexOptions.IgnoreCase);
        static readonly Regex CONSTANT = new Regex(@", *(?:'(?<text>[^']*)'|(?<number>\d+)) as \[?(?<name>\w+)\]?", RegexOptions.IgnoreCase);
        static readonly Regex UPDATE = new Regex(@"^UPDATE (?<table>\w+) SET (?<set>.+?) WHERE (?<where>.+)$", RegexOptions.IgnoreCase);
        static readonly Regex COMPARISON = new Regex(@"^ *(?<column>\w+) = (?:'(?<text>[^']*)'|(?<parameter>\?)) *$");
        readonly OleDbConnection connection;
        OleDbDataReader reader;
        int bound;

        public OleDbCommand(OleDbConnection connection)
        {
            this.connection = connection;
            Parameters = new OleDbParameterCollection();
        }

        public string CommandText { get; set; }

        public OleDbParameterCollection Parameters { get; private set; }

        /// <summary>
        /// As System.Data.OleDb does, refuses to run while this command's previous reader is still open.
        /// </summary>
        public OleDbDataReader ExecuteReader()
        {
            if (reader != null && !reader.IsClosed) throw new InvalidOperationException("There is already an open DataReader associated with this Command which must be closed first.");
            return reader = new OleDbDataReader(Select());
        }

        /// <summary>
        /// SELECT *, with constant columns such as 'MON' as [DAY] or 0 as ROWN, and an optional WHERE.
        /// </summary>
        internal DataTable Select()
        {
            var match = Parse(SELECT);
            var file = connection.Table(match.Groups["table"].Value);
            var constants = CONSTANT.Matches(match.Groups["constants"].Value).Cast<Match>()
                .Select(c => new KeyValuePair<string, object>(c.Groups["name"].Value, c.Groups["text"].Success ? (object)c.Groups["text"].Value : int.Parse(c.Groups["number"].Value))).ToList();
            var table = new DataTable();
            foreach (var field in file.Fields) table.Columns.Add(field.Name, field.ClrType);
            foreach (var constant in constants) table.Columns.Add(constant.Key, constant.Value.GetType());
            foreach (var record in Records(file, match.Groups["where"].Value))
                table.Rows.Add(file.Fields.Select(f => file.Read(record, f)).Concat(constants.Select(c => c.Value)).ToArray());
            return table;
        }

        /// <summary>
        /// UPDATE t SET a = ?, b = ? WHERE c = ?, written back into the .dbf file.
        /// </summary>
        public int ExecuteNonQuery()
        {
            var match = Parse(UPDATE);
            var file = connection.Table(match.Groups["table"].Value);
            var assignments = new List<KeyValuePair<DbfFile.Field, object>>();
            foreach (var assignment in match.Groups["set"].Value.Split(',').Select(a => COMPARISON.Match(a)))
            {
                if (!assignment.Groups["parameter"].Success) throw Unsupported();
                assignments.Add(new KeyValuePair<DbfFile.Field, object>(file.Named(assignment.Groups["column"].Value), Parameters[bound++]));
            }
            var records = Records(file, match.Groups["where"].Value);
            foreach (var record in records)
                foreach (var assignment in assignments) file.Write(record, assignment.Key, assignment.Value);
            file.Save();
            return records.Count;
        }

        Match Parse(Regex statement)
        {
            bound = 0;
            var match = statement.Match(CommandText.Trim());
            if (!match.Success) throw Unsupported();
            return match;
        }

        /// <summary>
        /// The records, not deleted, that match any of the comparisons joined by OR. Text is compared
        /// without regard to case or trailing blanks.
        /// </summary>
        List<int> Records(DbfFile file, string where)
        {
            var comparisons = new List<KeyValuePair<DbfFile.Field, string>>();
            foreach (var comparison in where.Split(new[] { " OR " }, StringSplitOptions.RemoveEmptyEntries).Select(c => COMPARISON.Match(c)))
            {
                if (!comparison.Success) throw Unsupported();
                comparisons.Add(new KeyValuePair<DbfFile.Field, string>(file.Named(comparison.Groups["column"].Value),
                    comparison.Groups["text"].Success ? comparison.Groups["text"].Value : Convert.ToString(Parameters[bound++], CultureInfo.InvariantCulture)));
            }
            return Enumerable.Range(0, file.Count).Where(r => !file.Deleted(r) && (comparisons.Count == 0 || comparisons.Any(c =>
                string.Equals(Convert.ToString(file.Read(r, c.Key), CultureInfo.InvariantCulture).TrimEnd(), c.Value.TrimEnd(), StringComparison.OrdinalIgnoreCase)))).ToList();
        }

        Exception Unsupported()
        {
            return new NotSupportedException("Not supported by the dBase stand-in: " + CommandText);
        }
    }
}

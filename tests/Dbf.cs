/*
 * Writes dBase table files byte by byte for the tests, in the layout that DbfFile parses: a
 * header, then 32-byte field descriptors ended by 0x0D, then fixed-width records that each start
 * with a flag byte. WriteLeague builds one league's weeks, teams, bowlers and scores from these
 * tables.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Simpler.Tenpin.Integration.ComScore.Tests
{
    /// <summary>
    /// Writes a dBase III table (or, with version 0x04, dBase IV). Fields read "NAME:C20 GAMES:N2 DATE:D8";
    /// a row may be shorter than the fields, the rest left blank.
    /// </summary>
    static class Dbf
    {
        /// <summary>
        /// Row values fill the fields in order, so WriteLeague's bowler rows set SURNAME through
        /// AVERAGE and leave the rest blank. The widths sum to 178, which gives 179-byte records.
        /// </summary>
        public const string BOWLERS = "SURNAME:C20 CHRISTIAN:C20 TEAM:C3 PHONE:C12 SEX:C1 AVERAGE:N3 COMMON:C10 BIRTHDATE:D8 ADDRESS1:C30 ADDRESS2:C20 ADDRESS3:C10 PCODE:C4 JOINDATE:C8 CARRYAVE:N3 CARRYGAMES:N3 GAMES:N3 PINS:N6 HHG:N3 HSG:N3 HHS:N4 HSS:N4";
        public const string LEAGUES = "CODE:C4 TITLE:C30 START_TIME:C5 GAMES:N2 LINEUP:N2";

        /// <summary>
        /// A league's four files, named as the scoring system names them: two teams with placeholder
        /// titles, three bowlers with placeholder phones (one TEAM right-aligned), their scores for three dated weeks and one blank.
        /// </summary>
        public static void WriteLeague(string folder, string code)
        {
            // The fourth, empty row leaves DATE and ROUND blank, so the table holds four weeks
            // while the last dated week is the third row.
            Write(Path.Combine(folder, "dates." + code), "DATE:D8 ROUND:N2",
                new object[] { new DateTime(2026, 2, 2), 1 }, new object[] { new DateTime(2026, 2, 9), 1 }, new object[] { new DateTime(2026, 2, 16), 2 }, new object[0]);
            Write(Path.Combine(folder, "teams." + code), "TITLE:C20", new object[] { "M1" }, new object[] { "F1" });
            // TEAM is three characters wide, so "1" is written as "1  " while "  2" keeps its
            // leading blanks. The tests still expect M1.1 and M1.2 on the first team and F1.1 on
            // the second.
            Write(Path.Combine(folder, "bowlers." + code), BOWLERS,
                new object[] { "", "", "1", "M1.1", "M", 150 }, new object[] { "", "", "1", "M1.2", "M", 160 }, new object[] { "", "", "  2", "F1.1", "F", 140 });
            Write(Path.Combine(folder, "scores." + code), "BOWLER:C5 WEEK:N2 SCORE1:N3 SCORE2:N3 SCORE3:N3 SCORE4:N3 SCORE5:N3 SCORE6:N3",
                new object[] { "    1", 1, 150, 160, 170 }, new object[] { "2", 2, 180 }, new object[] { "    3", 9, 100 });
        }

        public static void Write(string path, string fields, params object[][] rows)
        {
            Write(path, 0x03, fields, rows);
        }

        public static void Write(string path, byte version, string fields, params object[][] rows)
        {
            var columns = fields.Split(' ').Select(f => f.Split(':')).Select(f => new { Name = f[0], Type = f[1][0], Length = int.Parse(f[1].Substring(1)) }).ToArray();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(new byte[] { version, 126, 1, 1 });
                w.Write(rows.Length);
                // The header length is 32 header bytes, plus 32 per field, plus the 0x0D
                // terminator. For the 21 fields of BOWLERS that is 705, the offset where DbfFile
                // starts reading records.
                w.Write((short)(33 + 32 * columns.Length));
                w.Write((short)(1 + columns.Sum(c => c.Length)));
                w.Write(new byte[20]);
                foreach (var c in columns)
                {
                    w.Write(Encoding.ASCII.GetBytes(c.Name.PadRight(11, '\0')));
                    w.Write((byte)c.Type);
                    w.Write(new byte[4]);
                    // Decimals is always 0 here, so DbfFile reads every N field back as an int.
                    w.Write(new byte[] { (byte)c.Length, 0 });
                    w.Write(new byte[14]);
                }
                w.Write((byte)0x0D);
                foreach (var row in rows)
                {
                    // A blank flag byte marks a live record; DbfFile treats only * as deleted.
                    w.Write((byte)' ');
                    for (var i = 0; i < columns.Length; i++)
                    {
                        // A missing value becomes null, which Convert.ToString turns into an empty
                        // string. The field is then all blanks, and DbfFile reads a blank N, D or
                        // L field as DBNull.
                        var value = i < row.Length ? row[i] : null;
                        var text = value is DateTime ? ((DateTime)value).ToString("yyyyMMdd") : Convert.ToString(value, CultureInfo.InvariantCulture);
                        // Numbers are right-aligned and all other values left-aligned. Nothing is
                        // cut, so each value must fit its width or it shifts every later field.
                        w.Write(Encoding.ASCII.GetBytes(columns[i].Type == 'N' ? text.PadLeft(columns[i].Length) : text.PadRight(columns[i].Length)));
                    }
                }
                w.Write((byte)0x1A);
            }
        }
    }
}

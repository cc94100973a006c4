/*
 * Reads league, team, bowler and score data from dBASE tables through the Jet OLE DB provider and
 * builds LeagueDetail objects from them. The parameterless constructor probes a list of candidate
 * folders, extended with the resolved addresses of the host "comscore", while the other
 * constructor takes a folder as given. Either way Load then creates the master connection and an
 * empty temp workspace. GetLeague copies one league's files into a workspace subfolder, renaming
 * those whose extension is the league code to .dbf so Jet can open them as tables. PrepFrameData
 * copies frame and audit files from the sibling TEMP folder into FRAMETABLE and FRAMEINDEXER,
 * which GetFrames joins by DAY and row number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data.OleDb;
using System.Data;
using Simpler.Tenpin.Integration.Membership;
using Simpler.Tenpin.Integration.League;
using System.Net;
using System.Net.Sockets;

namespace Simpler.Tenpin.Integration.ComScore
{
    public class ComScoreExtractor : ILeagueDataExtractor, IDisposable
    {
        /// <summary>
        /// Points at DBFPATH, where the LEAGUES table lives; Load creates it, and ListLeagues and
        /// GetLeague open it on first use.
        /// </summary>
        private OleDbConnection MASTERCONN;
        /// <summary>
        /// Rows from the AUDIT files, each tagged with DAY and ROWN; GetFrames filters it by TITLE
        /// or CODE and BLOCK.
        /// </summary>
        private DataTable FRAMEINDEXER;
        /// <summary>
        /// Rows from the BOWLING and AUDIT2 files; ROWN numbers rows within each DAY so an index
        /// row can point at one through its RES_TIME value.
        /// </summary>
        private DataTable FRAMETABLE;
        private static List<string> DBASEVERS = new List<string>() { "III", "IV" };
        /// <summary>
        /// dBASE version put into every connection string; static, so when FindDbfPath switches it
        /// to "IV" every instance created afterwards uses that too.
        /// </summary>
        private static string DBASE = "III";
        /// <summary>
        /// Static, so every instance uses the same folder, and Load, Cleanup and Dispose each
        /// delete it entirely.
        /// </summary>
        private static string WORKSPACE = Path.GetTempPath() + "LDE_ComScore";
        /// <summary>
        /// Probed in this order by FindDbfPath; being static, the list keeps the address-based
        /// entries that each parameterless construction appends.
        /// </summary>
        private static List<string> DBFPATHS = new List<string>() { @"\\COMSCORE\BOWLDBF", @"P:\COMSCORE\BOWLDBF", @"P:\BOWLDBF", @"\\COMSCORE\COMSCORE\BOWLDBF", @"C:\COMSCORE", @"C:\COMSCORE\BOWLDBF" };
        /// <summary>
        /// Holds LEAGUES and one subfolder per league code; the frame data is read from its
        /// sibling, found by replacing "BOWLDBF" with "TEMP".
        /// </summary>
        private string DBFPATH = string.Empty;

        public ComScoreExtractor()
        {
            try
            {
                // Resolving the host lets the UNC paths be tried by address as well as by name; if
                // resolution fails it is only logged and probing goes on with the names alone.
                var dns = Dns.GetHostEntry("comscore");
                // ToList takes a snapshot because the loop adds to DBFPATHS, and enumerating the
                // list directly while adding to it would throw.
                foreach (var _path in DBFPATHS.Where(x => x.StartsWith(@"\\COMSCORE\")).ToList())
                {
                    foreach (var _ipAddress in dns.AddressList)
                    {
                        // IPv6 addresses can't appear as a UNC host, so they use the
                        // ipv6-literal.net form, with colons becoming hyphens and the scope "%"
                        // becoming "s"; fe80::1%4 gives \\fe80--1s4.ipv6-literal.net\BOWLDBF.
                        if (_ipAddress.AddressFamily == AddressFamily.InterNetworkV6)
                            DBFPATHS.Add(_path.Replace(@"\\COMSCORE\", string.Format(@"\\{0}.ipv6-literal.net\", _ipAddress.ToString().Replace("%", "s").Replace(":", "-"))));
                        else
                            DBFPATHS.Add(_path.Replace(@"\\COMSCORE\", string.Format(@"\\{0}\", _ipAddress.ToString())));
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogToEventLog(ex, "Converting comscore to network addresses");
            }

            // FindDbfPath throws PathNotFoundException when no candidate opens, so construction
            // fails then; it may also switch DBASE to "IV".
            DBFPATH = FindDbfPath();
            Logging.Information("DBF Path automatically detected at " + DBFPATH);
            // Load must run before any query, since it creates MASTERCONN.
            this.Load();
        }

        /// <summary>
        /// No probing happens here, so DBASE keeps whatever value it already has, "III" unless an
        /// earlier probe changed it.
        /// </summary>
        public ComScoreExtractor(string dbPath)
        {
            DBFPATH = dbPath;
            this.Load();
        }

        /// <summary>
        /// MASTERCONN is set to null, so this instance can't run further queries after being
        /// disposed.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.MASTERCONN.State != ConnectionState.Closed) this.MASTERCONN.Close();
            this.MASTERCONN = null;
            if (Directory.Exists(WORKSPACE)) Directory.Delete(WORKSPACE, true);
        }

        /// <summary>
        /// Creates the connection without opening it, then wipes any leftover workspace and
        /// recreates it empty.
        /// </summary>
        private void Load()
        {
            this.MASTERCONN = new OleDbConnection(string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=\"dBASE {1}\"", DBFPATH, DBASE));

            if (Directory.Exists(WORKSPACE)) Directory.Delete(WORKSPACE, true);
            Directory.CreateDirectory(WORKSPACE);
        }

        /// <summary>
        /// Removes only the workspace and keeps the connection; GetLeague and PrepFrameData
        /// recreate their subfolders with CreateDirectory, which also creates missing parent
        /// folders.
        /// </summary>
        public void Cleanup()
        {
            if (Directory.Exists(WORKSPACE)) Directory.Delete(WORKSPACE, true);
        }

        /// <summary>
        /// One league per LEAGUES row. If the table can't be opened or read at all, the result is
        /// instead one league per subfolder of DBFPATH, named by the folder.
        /// </summary>
        public List<LeagueDetail> ListLeagues()
        {
            var leagues = new List<LeagueDetail>();
            try
            {
                if (this.MASTERCONN.State != ConnectionState.Open) this.MASTERCONN.Open();
                var ldscmd = this.MASTERCONN.CreateCommand();
                ldscmd.CommandText = "SELECT * FROM LEAGUES";
                var ldsreader = ldscmd.ExecuteReader();
                while (ldsreader.Read())
                {
                    try
                    {
                        // Rows whose CODE reads as an empty string are skipped.
                        if (ldsreader["CODE"].ValueOrNull() == string.Empty) continue;
                        leagues.Add(ConstructLeague(ldsreader));
                    }
                    catch
                    {
                        // A row whose columns fail to read or convert is still kept, with its code
                        // used as the name and no other details.
                        leagues.Add(new LeagueDetail { Code = ldsreader["CODE"].ValueOrNull(), Name = ldsreader["CODE"].ValueOrNull(), Weeks = new List<WeekDetail>(), Teams = new List<TeamDetail>() });
                    }
                }
                ldsreader.Close();
            }
            catch
            {
                // Drops any leagues read before the failure, so the list comes entirely from one
                // source.
                leagues.Clear();
                foreach (var folder in Directory.EnumerateDirectories(DBFPATH))
                {
                    string dcode = new DirectoryInfo(folder).Name;
                    leagues.Add(new LeagueDetail { Code = dcode, Name = dcode, Weeks = new List<WeekDetail>(), Teams = new List<TeamDetail>() });
                }
            }
            return leagues;
        }

        /// <summary>
        /// Maps one LEAGUES row; Weeks and Teams start empty and are filled only by GetLeague.
        /// </summary>
        private LeagueDetail ConstructLeague(OleDbDataReader ds)
        {
            return new LeagueDetail()
            {
                Code = ds["CODE"].ValueOrNull(),
                Name = ds["TITLE"].ValueOrNull(),
                TimeOfDay = ds["START_TIME"].TimeSpanN(),
                Games = ds["GAMES"].Int(),
                TeamSize = ds["LINEUP"].Int(),
                Weeks = new List<WeekDetail>(),
                Teams = new List<TeamDetail>()
            };
        }

        /// <summary>
        /// ListLeagues leaves FirstWeek unset, so each league's first week is read by GetLeague.
        /// </summary>
        public List<LeagueDetail> ListLeagues(DateTime minStartDate)
        {
            // Runs a full GetLeague per league, copying its files and reading all its tables; a
            // league GetLeague rejects makes this whole call throw.
            return (from x in ListLeagues()
                    where GetLeague(x.Code).FirstWeek >= minStartDate
                    select x).ToList();
        }

        private void PrepFrameData()
        {
            string folder = "FRAMES";
            // Each call wipes and rebuilds the FRAMES folder, so the tables are always rebuilt
            // from the current TEMP files.
            string dest = String.Format(@"{0}\{1}", WORKSPACE, folder);
            if (Directory.Exists(dest))
            {
                Directory.Delete(dest, true);
            }

            Directory.CreateDirectory(dest);

            // The source folder is DBFPATH with BOWLDBF replaced by TEMP, e.g. P:\COMSCORE\BOWLDBF
            // becomes P:\COMSCORE\TEMP. The replace is case-sensitive, so for C:\COMSCORE, which
            // has no such segment, the files are read from DBFPATH itself.
            var files = Directory.GetFiles(DBFPATH.Replace("BOWLDBF", "TEMP"), "BOWLING*.*");
            foreach (var file in files)
            {
                var fi = new FileInfo(file);
                // Each extension becomes part of the table name. For example, BOWLING.MON is
                // copied as FRAMEmon.dbf, so the DAY column becomes "MON" after the upper-casing
                // and prefix removal below.
                File.Copy(file, String.Format(@"{0}\{1}", dest, fi.Name.ToLower().Replace("bowling.", "FRAME") + ".dbf"), true);
            }

            // AUDIT2.MON is copied as AUDIT2mon.dbf; the DAY step below removes only "FRAME" and
            // ".DBF", so these rows get DAY "AUDIT2MON".
            files = Directory.GetFiles(DBFPATH.Replace("BOWLDBF", "TEMP"), "AUDIT2.*");
            foreach (var file in files)
            {
                var fi = new FileInfo(file);
                File.Copy(file, String.Format(@"{0}\{1}", dest, fi.Name.ToLower().Replace("audit2.", "AUDIT2") + ".dbf"), true);
            }

            // One adapter fills the single table from every file; Fill adds any column it hasn't
            // seen yet, so rows from all files share one schema.
            this.FRAMETABLE = new DataTable();
            var lda = new OleDbDataAdapter();
            foreach (var file in Directory.GetFiles(dest))
            {
                try
                {
                    var fi = new FileInfo(file);
                    // The data source is the folder, and the table name is the file name without
                    // ".dbf".
                    using (var ldConn = new OleDbConnection(string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=\"dBASE {1}\"", dest, DBASE)))
                    {
                        var day = fi.Name.ToUpper().Replace("FRAME", "").Replace(".DBF", "");
                        ldConn.Open();
                        var ldCmd = ldConn.CreateCommand();
                        // Every row gets its DAY as a literal and a placeholder ROWN of 0, which
                        // the loop below overwrites.
                        ldCmd.CommandText = string.Format("SELECT *, '{0}' as [DAY], 0 as ROWN FROM {1}", day, fi.Name.ToLower().Replace(".dbf", ""));
                        lda.SelectCommand = ldCmd;
                        lda.Fill(FRAMETABLE);
                    }
                }
                catch
                { // something screwed up about that file? ignore it
                }

            }

            // Numbers rows 1, 2, 3 within each run of equal DAY, restarting whenever DAY changes;
            // rows MON, MON, TUE get 1, 2, 1. This relies on each file's rows having been appended
            // together.
            var dayRow = "";
            int rn = 1;

            foreach (var row in this.FRAMETABLE.Rows.Cast<DataRow>())
            {
                if (dayRow != row.Field<string>("DAY"))
                {
                    rn = 1;
                    dayRow = row.Field<string>("DAY");
                }
                row.SetField<int>("ROWN", rn);
                rn++;
            }




            // The same steps for AUDIT.* files, but AUDIT.MON becomes FRAMEmon.dbf, so DAY is the
            // bare extension "MON" and matches the DAY of BOWLING.MON rows in FRAMETABLE.
            folder = "FRAMEINDEXER";
            dest = String.Format(@"{0}\{1}", WORKSPACE, folder);
            if (Directory.Exists(dest))
            {
                Directory.Delete(dest, true);
            }

            Directory.CreateDirectory(dest);

            files = Directory.GetFiles(DBFPATH.Replace("BOWLDBF", "TEMP"), "AUDIT.*");
            foreach (var file in files)
            {
                var fi = new FileInfo(file);
                File.Copy(file, String.Format(@"{0}\{1}", dest, fi.Name.ToLower().Replace("audit.", "FRAME") + ".dbf"), true);
            }

            this.FRAMEINDEXER = new DataTable();
            lda = new OleDbDataAdapter();
            foreach (var file in Directory.GetFiles(dest))
            {
                try
                {
                    var fi = new FileInfo(file);
                    using (var ldConn = new OleDbConnection(string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=\"dBASE {1}\"", dest, DBASE)))
                    {
                        var day = fi.Name.ToUpper().Replace("FRAME", "").Replace(".DBF", "");
                        ldConn.Open();
                        var ldCmd = ldConn.CreateCommand();
                        ldCmd.CommandText = string.Format("SELECT *, '{0}' as [DAY], 0 as ROWN FROM {1}", day, fi.Name.ToLower().Replace(".dbf", ""));
                        lda.SelectCommand = ldCmd;
                        lda.Fill(FRAMEINDEXER);
                    }
                }
                catch
                { // something screwed up about that file? ignore it
                }

            }

            // Same per-DAY numbering as for FRAMETABLE.
            dayRow = "";
            rn = 1;

            foreach (var row in this.FRAMEINDEXER.Rows.Cast<DataRow>())
            {
                if (dayRow != row.Field<string>("DAY"))
                {
                    rn = 1;
                    dayRow = row.Field<string>("DAY");
                }
                row.SetField<int>("ROWN", rn);
                rn++;
            }
        }

        public LeagueDetail GetLeague(object identifier)
        {
            // The identifier's text is both the league subfolder under DBFPATH and the workspace
            // subfolder name.
            string uid = identifier.ToString();

            var dest = System.String.Format(@"{0}\{1}", WORKSPACE, uid);
            if (Directory.Exists(dest))
            {

                Directory.Delete(dest, true);

            }

            Directory.CreateDirectory(dest);

            var files = Directory.GetFiles(DBFPATH + "\\" + uid);
            // Fewer than four files counts as no league; a missing folder already throws from
            // GetFiles.
            if (files.Length < 4) throw new ArgumentException("League not found: " + uid);

            foreach (var file in files)
            {
                var fi = new FileInfo(file);

                // Files already named .dbf are copied under their lowercased name.
                if (fi.Name.ToLower().Contains(".dbf"))
                    File.Copy(file, System.String.Format(@"{0}\{1}", dest, fi.Name.ToLower()), true);

                // Files carrying the league code as extension become tables; for code ABC,
                // SCORES.ABC is copied as scores.dbf.
                if (fi.Name.ToLower().Contains("." + uid.ToLower()))
                    File.Copy(file, System.String.Format(@"{0}\{1}", dest, fi.Name.ToLower().Replace("." + uid.ToLower(), ".dbf")), true);
            }

            // Used as is when the LEAGUES lookup fails or finds no row: code and name are both the
            // identifier.
            var league = new LeagueDetail() { Code = identifier.ToString(), Weeks = new List<WeekDetail>(), Teams = new List<TeamDetail>(), Name = identifier.ToString() };
            try
            {
                if (MASTERCONN.State != ConnectionState.Open) MASTERCONN.Open();
                var ldscmd = MASTERCONN.CreateCommand();
                // The code is passed as a parameter; if several rows match, the last one read
                // wins, and any error leaves the default league.
                ldscmd.CommandText = "SELECT * FROM LEAGUES WHERE CODE = ?";
                ldscmd.Parameters.AddWithValue("CODE", uid);
                var ldsreader = ldscmd.ExecuteReader();
                while (ldsreader.Read())
                {
                    league = ConstructLeague(ldsreader);
                }
                ldsreader.Close();
            }
            catch
            {
            }

            DateTime date;

            // A second connection on the copied folder reads DATES, BOWLERS, TEAMS and SCORES.
            using (var cnn = new OleDbConnection(String.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}\{1};Extended Properties=""dBASE {2}""", WORKSPACE, uid, DBASE)))
            {
                cnn.Open();
                var cmd = cnn.CreateCommand();
                cmd.CommandText = "SELECT * FROM DATES";
                var rdr = cmd.ExecuteReader();
                // Weeks are numbered by the order of DATES rows, starting at 1; SCORES.WEEK is
                // matched against this number below.
                var counter = 1;
                while (rdr.Read())
                {
                    
                    // A missing date becomes default(DateTime) and is still added as a week.
                    date = rdr["DATE"].DateN() ?? default(DateTime);

                    // The first non-default date seeds both bounds and later dates widen them;
                    // dates d1 < d2 give FirstWeek d1 and FinalWeek d2.
                    if (league.FirstWeek == default(DateTime)) league.FirstWeek = date;
                    if (league.FinalWeek == default(DateTime)) league.FinalWeek = date;

                    if (date != default(DateTime))
                    {
                        league.FirstWeek = date < league.FirstWeek || league.FirstWeek == default(DateTime) ? date : league.FirstWeek;
                        league.FinalWeek = date > league.FinalWeek || league.FinalWeek == default(DateTime) ? date : league.FinalWeek;
                    }

                    league.Weeks.Add(new WeekDetail { Date = date, Round = rdr["ROUND"].Int(), Number = counter++ });
                }

                // The start time is added only to FirstWeek, not to FinalWeek or the week dates.
                if (league.TimeOfDay != null && league.TimeOfDay > new TimeSpan(0, 0, 0))
                {
                    league.FirstWeek = league.FirstWeek.Add(league.TimeOfDay.Value);
                }

                rdr.Close();

                cmd.CommandText = "SELECT * FROM BOWLERS";
                var sqlda = new OleDbDataAdapter(cmd);
                var bowlerDataSet = new DataTable();
                sqlda.Fill(bowlerDataSet);
                // recno is each bowler's 1-based position in fill order; SCORES rows refer to
                // bowlers by this number.
                bowlerDataSet.Columns.Add("recno");

                var recno = 1;
                foreach (var bw in bowlerDataSet.Rows.Cast<DataRow>())
                {
                    bw["recno"] = recno++;
                }

                // Reuses the command now that the DATES reader is closed.
                cmd.CommandText = "SELECT * FROM TEAMS";
                rdr = cmd.ExecuteReader();
                counter = 1;
                while (rdr.Read())
                {
                    var team = new TeamDetail { Name = rdr["TITLE"].ToString(), RowNumber = counter++, Bowlers = new List<BowlerDetail>() };
                    // counter was already incremented, so counter - 1 is this team's row number;
                    // the third TEAMS row takes bowlers whose TEAM reads "3". The query is
                    // deferred but runs in the loop below, before counter changes again.
                    var bowlers = bowlerDataSet.AsEnumerable().Where(x => x["TEAM"].ValueOrNull() == (counter - 1).ToString());
                    foreach (var bowler in bowlers)
                    {
                        var bd = new BowlerDetail
                        {
                            Address = bowler["ADDRESS1"].ValueOrNull(),
                            Surname = bowler["SURNAME"].ValueOrNull(),
                            Firstname = bowler["CHRISTIAN"].ValueOrNull(),
                            Postcode = bowler["PCODE"].ValueOrNull(),
                            Average = bowler["AVERAGE"].IntN(),
                            Birthday = bowler["BIRTHDATE"].DateN(),
                            Gender = bowler["SEX"].ToString(),
                            Phone = bowler["PHONE"].ValueOrNull(),
                            Suburb = bowler["ADDRESS2"].ValueOrNull(),
                            RowNumber = bowler["recno"].IntN(),
                            Games = bowler["GAMES"].IntN() ?? 0,
                            Pinfall = bowler["PINS"].IntN() ?? 0,
                            Hhg = bowler["HHG"].IntN() ?? 0,
                            Hsg = bowler["HSG"].IntN() ?? 0,
                            Hhs = bowler["HHS"].IntN() ?? 0,
                            Hss = bowler["HSS"].IntN() ?? 0,
                            Scores = new List<ScoreDetail>()
                        };

                        team.Bowlers.Add(bd);
                        var cmdScores = cnn.CreateCommand();
                        // BOWLER is matched right-aligned to width five and unpadded, so recno 7
                        // finds "    7" or "7".
                        cmdScores.CommandText = string.Format("SELECT * FROM SCORES WHERE BOWLER = '{0}' OR BOWLER = '{1}'", bd.RowNumber.ToString().PadLeft(5), bd.RowNumber);

                        var scoreReader = cmdScores.ExecuteReader();
                        while (scoreReader.Read())
                        {
                            var sd = new ScoreDetail { Score1 = scoreReader["SCORE1"].IntN(), Score2 = scoreReader["SCORE2"].IntN(), Score3 = scoreReader["SCORE3"].IntN(), Score4 = scoreReader["SCORE4"].IntN(), Score5 = scoreReader["SCORE5"].IntN(), Score6 = scoreReader["SCORE6"].IntN() };
                            bd.Scores.Add(sd);
                            var week = scoreReader["WEEK"].IntN();
                            if (week != null)
                            {
                                sd.Week = week.Value;
                                try
                                {
                                    // Week numbers are unique, so Single throws only when no week
                                    // has that number, such as week 0 or one past the DATES count;
                                    // such scores take FirstWeek.
                                    sd.Date = league.Weeks.Single(x => x.Number == week.Value).Date;
                                }
                                catch
                                {
                                    sd.Date = league.FirstWeek;
                                }
                            }
                            else
                            {
                                // A missing WEEK gives week 0 and leaves Date unset.
                                sd.Week = 0;
                            }
                        }
                        scoreReader.Close();
                    }
                    league.Teams.Add(team);
                }
                rdr.Close();
                cnn.Close();
            }

            return league;
        }

        /// <summary>
        /// For team &gt; 0 index rows match by TITLE "&lt;league&gt; &lt;team&gt;", e.g. "ABC 2";
        /// for team 0 they match by CODE. Either way BLOCK must equal week. Each index row's
        /// RES_TIME is read as a ROWN in FRAMETABLE for the same DAY, and that row's LINK selects
        /// every row with that DAY and LINK; bowler 0 takes every PLAYER.
        /// </summary>
        private Dictionary<int, GameData> GetFrames(string league, int team, int bowler, int week)
        {
            var gameData = new Dictionary<int, GameData>();
            // Keys run on across all matching index rows.
            var g = 1;

            var frames = FRAMEINDEXER.AsEnumerable()
                .Where(myRow => ((team > 0
                    && myRow.Field<string>("TITLE") == string.Format("{0} {1}", league, team))
                    || (myRow.Field<string>("CODE") == league && team == 0))
                    && myRow.Field<int>("BLOCK") == week);

            foreach (var fr in frames)
            {
                var firstRow = FRAMETABLE.AsEnumerable().Where(grow => grow.Field<string>("DAY") == fr.Field<string>("DAY") && grow.Field<int>("ROWN") == fr.Field<string>("RES_TIME").Int());

                // First throws InvalidOperationException when no FRAMETABLE row has that DAY and
                // ROWN.
                var games = FRAMETABLE.AsEnumerable().Where(gms => gms.Field<string>("DAY") == fr.Field<string>("DAY") && gms.Field<int>("LINK") == firstRow.First().Field<int>("LINK") &&
                    (gms.Field<int>("PLAYER") == bowler || bowler == 0));

                foreach (var gm in games)
                {
                    // Each matched row gets a new empty GameData under the next key.
                    gameData.Add(g, new GameData());
                    g++;
                }
            }

            return gameData;
        }

        /// <summary>
        /// pos is 1-based in the trimmed text, and a position past its end gives 0. A "/" is first
        /// turned into the pins left after the previous character: "7/" at pos 2 gives 10 - 7 = 3,
        /// so "3" and the result 4; "-/" gives "10" and 512.
        /// </summary>
        private int GetFrameShot(string data, int pos)
        {
            var cleaned = data.Trim();
            if (cleaned.Length < pos) return 0;
            var shot = cleaned.Substring(pos - 1, 1);
            if (shot == "/") shot = (10 - GetFrameCount(data, (pos - 1))).ToString();
            switch (shot)
            {
                case "-":
                    return 0;
                case "0":
                    return 0;
                case "1":
                    return 1;
                case "2":
                    return 2;
                case "3":
                    return 4;
                case "4":
                    return 8;
                case "5":
                    return 16;
                case "6":
                    return 32;
                case "7":
                    return 64;
                case "8":
                    return 128;
                case "9":
                    return 256;
                case "10":
                    return 512;
                // Letters P to Z map to the same values as 0 to 10, in order.
                case "P":
                    return 0;
                case "Q":
                    return 1;
                case "R":
                    return 2;
                case "S":
                    return 4;
                case "T":
                    return 8;
                case "U":
                    return 16;
                case "V":
                    return 32;
                case "W":
                    return 64;
                case "X":
                    return 128;
                case "Y":
                    return 256;
                case "Z":
                    return 512;
                case "@":
                    return 0;
            }
            return 0;
        }

        /// <summary>
        /// The whole data string is one shot. A "/" uses the second character of tenth: for tenth
        /// "*3", 10 - 3 = 7 gives "7" and 64. Unlike GetFrameShot, "*" here gives 512.
        /// </summary>
        private int Get11thFrameShot(string data, string tenth)
        {
            var cleaned = data.Trim();
            if (cleaned.Length < 1) return 0;
            if (data == "/") data = (10 - GetFrameCount(tenth, 2)).ToString();
            switch (data)
            {
                case "-":
                    return 0;
                case "0":
                    return 0;
                case "1":
                    return 1;
                case "2":
                    return 2;
                case "3":
                    return 4;
                case "4":
                    return 8;
                case "5":
                    return 16;
                case "6":
                    return 32;
                case "7":
                    return 64;
                case "8":
                    return 128;
                case "9":
                    return 256;
                case "10":
                    return 512;
                case "*":
                    return 512;
                case "P":
                    return 0;
                case "Q":
                    return 1;
                case "R":
                    return 2;
                case "S":
                    return 4;
                case "T":
                    return 8;
                case "U":
                    return 16;
                case "V":
                    return 32;
                case "W":
                    return 64;
                case "X":
                    return 128;
                case "Y":
                    return 256;
                case "Z":
                    return 512;
                case "@":
                    return 0;
            }
            return 0;
        }

        /// <summary>
        /// Returns pins from 0 to 10: digits give their own value, P to Z give 0 to 10, and "*" and
        /// "@" give 10; any other character or a position past the end gives 0.
        /// </summary>
        private int GetFrameCount(string data, int pos)
        {
            var cleaned = data.Trim();
            if (cleaned.Length < pos) return 0;
            var shot = cleaned.Substring(pos - 1, 1);
            switch (shot)
            {
                case "-":
                    return 0;
                case "0":
                    return 0;
                case "1":
                    return 1;
                case "2":
                    return 2;
                case "3":
                    return 3;
                case "4":
                    return 4;
                case "5":
                    return 5;
                case "6":
                    return 6;
                case "7":
                    return 7;
                case "8":
                    return 8;
                case "9":
                    return 9;
                case "*":
                    return 10;
                case "P":
                    return 0;
                case "Q":
                    return 1;
                case "R":
                    return 2;
                case "S":
                    return 3;
                case "T":
                    return 4;
                case "U":
                    return 5;
                case "V":
                    return 6;
                case "W":
                    return 7;
                case "X":
                    return 8;
                case "Y":
                    return 9;
                case "Z":
                    return 10;
                case "@":
                    return 10;
            }
            return 0;
        }

        /// <summary>
        /// Tries each candidate in order, first as dBASE III and then as dBASE IV, and returns the
        /// first folder whose LEAGUES table opens and reads to its end. Success as IV sets the
        /// static DBASE. Each failed candidate logs both errors, and PathNotFoundException is
        /// thrown when all of them fail.
        /// </summary>
        public static string FindDbfPath()
        {
            foreach (var _path in DBFPATHS)
            {
                Logging.Information("testing path: " + _path);
                try
                {
                    using (var conn = new OleDbConnection(string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=\"dBASE III\"", _path)))
                    {
                        conn.Open();
                        var cmd = conn.CreateCommand();
                        cmd.CommandText = "SELECT * FROM LEAGUES";
                        var rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {

                        }
                    }
                    return _path;
                }
                catch (Exception ex)
                {
                    try
                    {
                        using (var conn = new OleDbConnection(string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=\"dBASE IV\"", _path)))
                        {
                            conn.Open();
                            var cmd = conn.CreateCommand();
                            cmd.CommandText = "SELECT * FROM LEAGUES";
                            var rdr = cmd.ExecuteReader();
                            rdr.Close();
                            // Reading every row checks the whole table can be read, not just
                            // opened.
                            rdr = cmd.ExecuteReader();
                            while (rdr.Read())
                            {

                            }
                        }
                        DBASE = "IV";
                        return _path;
                    }
                    catch (Exception ex3)
                    {
                        Logging.LogToEventLog(ex, "testing path: " + _path);
                        Logging.LogToEventLog(ex3, "testing path: " + _path);
                    }
                }
            }
            throw new PathNotFoundException();
        }

        public List<LeagueDetail> FetchGameData(DateTime from, DateTime to)
        {
            var leagues = new List<LeagueDetail>();
            // GetFrames reads FRAMEINDEXER and FRAMETABLE, so these are rebuilt from the TEMP
            // folder first on every call.
            PrepFrameData();
            foreach (DataRow league in FRAMEINDEXER.Rows)
            {
                // Index rows whose CODE reads as null are skipped; the rest go to GetFrames with
                // team and bowler 0, so they match by CODE for every player.
                if (league["CODE"].ValueOrNull() == null) continue;
                this.GetFrames(league["CODE"].ValueOrNull().ToString(), 0, 0, league["BLOCK"].Int());
            }

            return leagues;
        }

        public DateTime FindLatestGame()
        {
            // Returns the current local time without reading any table.
            return DateTime.Now;
        }

        public DateTime FindEarliestGame()
        {
            // Returns a fixed constant without reading any table.
            return new DateTime(2000, 1, 1);
        }
    }
}

/*
 * Each test builds its own league files with Dbf, runs ComScoreExtractor on them and checks the
 * result against values traced from those files. Test parallelization is off for the whole
 * assembly, which keeps tests that share fixed folders, such as /COMSCORE, /comscore and the temp
 * workspace, from running at once.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Simpler.Tenpin.Integration.ComScore.Tests
{
    public class ExtractorTests
    {
        /// <summary>
        /// A new GUID folder per call keeps tests apart. The last part is BOWLDBF because
        /// ReadsTheGameFrames swaps that name for TEMP to reach its frame files.
        /// </summary>
        internal static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ComScoreTests", Guid.NewGuid().ToString("N"), "BOWLDBF");
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void ListsTheLeaguesOfAGivenFolder()
        {
            var folder = NewFolder();
            // The second row has a blank code, and the test expects that row to be left out of the
            // list.
            Dbf.Write(Path.Combine(folder, "LEAGUES.dbf"), Dbf.LEAGUES, new object[] { "ABC", "Monday Mixed", "19:30", 3, 4 }, new object[] { "", "Blank code" });
            Dbf.WriteLeague(Path.Combine(folder, "ABC"), "ABC");
            using (var extractor = new ComScoreExtractor(folder))
            {
                var league = extractor.ListLeagues().Single();
                Assert.Equal(new object[] { "ABC", "Monday Mixed", new TimeSpan(19, 30, 0), 3, 4 }, new object[] { league.Code, league.Name, league.TimeOfDay, league.Games, league.TeamSize });
                // The first week of ABC is 2026-02-02.
                Assert.Single(extractor.ListLeagues(new DateTime(2026, 1, 1)));
                // The later minimum falls after the first week, so the league drops out.
                Assert.Empty(extractor.ListLeagues(new DateTime(2026, 3, 1)));

                // With no readable LEAGUES table, each subfolder is a league.
                File.Delete(Path.Combine(folder, "LEAGUES.dbf"));
                Assert.Equal("ABC", extractor.ListLeagues().Single().Name);
            }
        }

        [Fact]
        public void FindsTheDataFolderByItself()
        {
            // Under MONO_IOMAP the first candidate, the share \\COMSCORE\BOWLDBF, is this folder.
            try
            {
                // Version byte 0x04 makes this a dBase IV table; the row gives only CODE and
                // TITLE, so the other fields are blank.
                Dbf.Write("/COMSCORE/BOWLDBF/LEAGUES.dbf", 0x04, Dbf.LEAGUES, new object[] { "ABC", "Monday Mixed" });
                using (var extractor = new ComScoreExtractor())
                    Assert.Equal("ABC", extractor.ListLeagues().Single().Code);
            }
            finally
            {
                // The folder is deleted in finally so it is gone even on failure; the next
                // assertion needs it gone.
                Directory.Delete("/COMSCORE", true);
            }
            // With no candidate folder present, the constructor itself is expected to throw.
            Assert.Throws<PathNotFoundException>(() => new ComScoreExtractor());
        }

        [Fact]
        public void ReadsOneLeague()
        {
            var folder = NewFolder();
            Dbf.Write(Path.Combine(folder, "LEAGUES.dbf"), Dbf.LEAGUES, new object[] { "ABC", "Monday Mixed", "19:30", 3, 2 });
            Dbf.WriteLeague(Path.Combine(folder, "ABC"), "ABC");
            // XYZ has a dates file but no LEAGUES row, and GetLeague on it is expected to throw
            // ArgumentException.
            Dbf.Write(Path.Combine(folder, "XYZ", "dates.XYZ"), "DATE:D8");
            using (var extractor = new ComScoreExtractor(folder))
            {
                var league = extractor.GetLeague("ABC");
                Assert.Equal("Monday Mixed", league.Name);
                // Four weeks, because the blank fourth DATES row counts as a week.
                Assert.Equal(4, league.Weeks.Count);
                // FirstWeek is the first DATES value plus START_TIME 19:30. FinalWeek is the third
                // row's date with no time, because the blank row is skipped.
                Assert.Equal(new DateTime(2026, 2, 2, 19, 30, 0), league.FirstWeek);
                Assert.Equal(new DateTime(2026, 2, 16), league.FinalWeek);
                Assert.Equal(new[] { "M1", "F1" }, league.Teams.Select(t => t.Name));
                Assert.Equal(new[] { "M1.1", "M1.2" }, league.Teams[0].Bowlers.Select(b => b.Phone));
                var first = league.Teams[0].Bowlers[0];
                Assert.Equal(150, first.Average);
                Assert.Equal(new int?[] { 150, 160, 170, null, null, null }, new[] { first.Scores[0].Score1, first.Scores[0].Score2, first.Scores[0].Score3, first.Scores[0].Score4, first.Scores[0].Score5, first.Scores[0].Score6 });
                // Week 1 takes the first DATES row. Below, week 2 takes the second row, whose
                // ROUND is 1, so week numbers count rows rather than rounds.
                Assert.Equal(new DateTime(2026, 2, 2), first.Scores[0].Date);
                // SCORES.BOWLER unpadded, and a week that DATES lacks, dated as the first week.
                Assert.Equal(new DateTime(2026, 2, 9), league.Teams[0].Bowlers[1].Scores.Single().Date);
                Assert.Equal(league.FirstWeek, league.Teams[1].Bowlers.Single().Scores.Single().Date);

                Assert.Throws<ArgumentException>(() => extractor.GetLeague("XYZ"));
            }
        }

        [Fact]
        public void ReadsTheGameFrames()
        {
            var folder = NewFolder();
            var temp = folder.Replace("BOWLDBF", "TEMP");
            const string AUDIT = "CODE:C4 TITLE:C20 BLOCK:N2 RES_TIME:C5";
            Dbf.Write(Path.Combine(temp, "BOWLING.MON"), "LINK:N4 PLAYER:N2", new object[] { 10, 1 }, new object[] { 10, 2 }, new object[] { 11, 1 });
            Dbf.Write(Path.Combine(temp, "BOWLING.TUE"), "LINK:N4 PLAYER:N2", new object[] { 20, 1 });
            // Kept apart from the BOWLING.MON frames.
            Dbf.Write(Path.Combine(temp, "AUDIT2.MON"), "LINK:N4 PLAYER:N2", new object[] { 30, 1 });
            // Two index rows for the same league and week.
            Dbf.Write(Path.Combine(temp, "AUDIT.MON"), AUDIT, new object[] { "ABC", "ABC 1", 1, "2" }, new object[] { "ABC", "ABC 2", 1, "1" });
            // RES_TIME counts the rows of its own day's file.
            Dbf.Write(Path.Combine(temp, "AUDIT.TUE"), AUDIT, new object[] { "DEF", "DEF 1", 1, "1" });
            using (var extractor = new ComScoreExtractor(folder))
            {
                // While each RES_TIME stays within its own day's rows (2 and 1 against three MON
                // rows, 1 against one TUE row), the range is expected to give an empty list.
                Assert.Empty(extractor.FetchGameData(new DateTime(2026, 2, 1), new DateTime(2026, 3, 1)));
                // An index row that points past its day's frames.
                Dbf.Write(Path.Combine(temp, "AUDIT.TUE"), AUDIT, new object[] { "DEF", "DEF 1", 1, "2" });
                // RES_TIME 2 on TUE, which has only one BOWLING row, is expected to throw.
                Assert.Throws<InvalidOperationException>(() => extractor.FetchGameData(new DateTime(2026, 2, 1), new DateTime(2026, 3, 1)));
            }
        }

        [Fact]
        public void CleansUpItsWorkspace()
        {
            var workspace = Path.GetTempPath() + "LDE_ComScore";
            League.ILeagueDataExtractor extractor = new ComScoreExtractor(NewFolder());
            // With no game data, the earliest game is expected at the fixed value shown and the
            // latest after the given threshold.
            Assert.Equal(new DateTime(2000, 1, 1), extractor.FindEarliestGame());
            Assert.True(extractor.FindLatestGame() > new DateTime(2026, 1, 1));
            Assert.True(Directory.Exists(workspace));
            extractor.Cleanup();
            Assert.False(Directory.Exists(workspace));

            // Dispose alone, with no Cleanup call, must also leave no workspace behind.
            using (var disposed = new ComScoreExtractor(NewFolder()))
                disposed.ListLeagues();
            Assert.False(Directory.Exists(workspace));
        }
    }
}

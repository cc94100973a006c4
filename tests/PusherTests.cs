/*
 * Tests Pusher by writing placeholder team and bowler tables with Dbf and pushing TeamInformation
 * and BowlerInformation into them. The result is checked either by reading the league back through
 * ComScoreExtractor or by searching the raw file text. PathFinderTests checks LeaguePath against a
 * folder made at a fixed root path.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Simpler.Tenpin.Integration.ComScore.Tests
{
    public class PusherTests
    {
        [Fact]
        public void PushesTeamsAndBowlersIntoALeague()
        {
            var folder = ExtractorTests.NewFolder();
            var league = Path.Combine(folder, "ABC");
            Dbf.WriteLeague(league, "ABC");
            // The test checks the league out before pushing and commits it afterwards, then reads
            // it back through a new extractor.
            Pusher.CheckoutDbfs("ABC", league);
            // Both teams carry Id 1. The test expects the Male team over placeholder M1 and the
            // Female team over F1.
            Pusher.PushTeams(league, new[] { new TeamInformation { Id = 1, Name = "Strikers", Gender = Gender.Male }, new TeamInformation { Id = 1, Name = "Spares", Gender = Gender.Female } }, true);
            // Smith, seed 2, is expected in the second slot of the first team, placeholder M1.2.
            // Brown, the only Female, is expected alone on the second team.
            Pusher.PushBowlers(league, new[]
            {
                new BowlerInformation { Id = 7, TeamId = 1, SeedOrPosition = 2, Surname = "Smith", Firstname = "Jo", Gender = Gender.Male, Average = 155 },
                new BowlerInformation { Id = 8, TeamId = 1, SeedOrPosition = 1, Surname = "Brown", Firstname = "Ann", Gender = Gender.Female }
            }, true);
            Pusher.CommitDbfs("ABC", league);

            using (var extractor = new ComScoreExtractor(folder))
            {
                var read = extractor.GetLeague("ABC");
                Assert.Equal(new[] { "Strikers", "Spares" }, read.Teams.Select(t => t.Name));
                var smith = read.Teams[0].Bowlers[1];
                Assert.Equal(new object[] { "Smith", "Jo", "M", 155 }, new object[] { smith.Surname, smith.Firstname, smith.Gender, smith.Average });
                // A missing average is written as 0.
                var brown = read.Teams[1].Bowlers.Single();
                Assert.Equal(new object[] { "Brown", "Ann", "F", 0 }, new object[] { brown.Surname, brown.Firstname, brown.Gender, brown.Average });
            }
        }

        [Fact]
        public void MatchesEachPlaceholderFormat()
        {
            var folder = ExtractorTests.NewFolder();
            // Four TITLE placeholder shapes: M3.2, F3, 3 and 3.2. The bowler rows put M4.1, M1, 1
            // and 4.1 in PHONE, the fourth field.
            Dbf.Write(Path.Combine(folder, "teams.dbf"), "TITLE:C20", new object[] { "M3.2" }, new object[] { "F3" }, new object[] { "3" }, new object[] { "3.2" });
            Dbf.Write(Path.Combine(folder, "bowlers.dbf"), Dbf.BOWLERS, new object[] { "", "", "", "M4.1" }, new object[] { "", "", "", "M1" }, new object[] { "", "", "", "1" }, new object[] { "", "", "", "4.1" });
            // The four team calls line up with those shapes by gender, SubTeam and the flag. The
            // assertions below only check that each name appears somewhere in the file, not which
            // row it took.
            Pusher.PushTeam(folder, new TeamInformation { Id = 3, Name = "Alpha", Gender = Gender.Male, SubTeam = 2 }, true);
            Pusher.PushTeam(folder, new TeamInformation { Id = 3, Name = "Bravo", Gender = Gender.Female }, true);
            Pusher.PushTeam(folder, new TeamInformation { Id = 3, Name = "Charlie" }, false);
            Pusher.PushTeam(folder, new TeamInformation { Id = 3, Name = "Delta", SubTeam = 2 }, false);
            // Likewise Jones, King, Lee and Moss line up with M4.1, M1, 1 and 4.1.
            Pusher.PushBowler(folder, new BowlerInformation { TeamId = 4, SeedOrPosition = 1, Surname = "Jones", Firstname = "Jonathan", Gender = Gender.Male }, true);
            Pusher.PushBowler(folder, new BowlerInformation { SeedOrPosition = 1, Surname = "King", Firstname = "Al", Gender = Gender.Male }, true);
            Pusher.PushBowler(folder, new BowlerInformation { SeedOrPosition = 1, Surname = "Lee", Firstname = "Bo" }, false);
            Pusher.PushBowler(folder, new BowlerInformation { TeamId = 4, SeedOrPosition = 1, Surname = "Moss", Firstname = "Cy" }, false);

            var teams = File.ReadAllText(Path.Combine(folder, "teams.dbf"));
            Assert.All(new[] { "Alpha", "Bravo", "Charlie", "Delta" }, name => Assert.Contains(name, teams));
            var bowlers = File.ReadAllText(Path.Combine(folder, "bowlers.dbf"));
            // COMMON (ten wide here) keeps five letters of the first name.
            Assert.All(new[] { "Jones", "King", "Lee", "Moss", "Jonat     " }, name => Assert.Contains(name, bowlers));
        }
    }

    public class PathFinderTests
    {
        [Fact]
        public void NamesALeaguesFolder()
        {
            // Under MONO_IOMAP the first candidate, the share \\comscore\bowldbf, is this folder.
            try
            {
                Directory.CreateDirectory("/comscore/bowldbf/ABC");
                // LeaguePath is expected to name the existing ABC folder under the share; finally
                // removes the whole tree afterwards.
                Assert.True(Directory.Exists(PathFinder.LeaguePath("ABC")));
            }
            finally
            {
                Directory.Delete("/comscore", true);
            }
        }
    }
}

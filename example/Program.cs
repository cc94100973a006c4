/*
 * Console demo of the league extractor: it opens a ComScoreExtractor on the folder given as the
 * first argument, or on one it finds by itself, and prints one line per league. Given a league
 * code as the second argument, it also prints that league's teams, bowlers and scores. The using
 * block disposes the extractor on the early return as well.
 */
using System;
using System.Linq;
using Simpler.Tenpin.Integration.ComScore;
using Simpler.Tenpin.Integration.League;

namespace Example
{
    /// <summary>
    /// Example.exe [BOWLDBF folder] [league code]: lists the leagues, then prints one league.
    /// Without a folder, the extractor finds the data folder by itself.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            using (var comScore = args.Length > 0 ? new ComScoreExtractor(args[0]) : new ComScoreExtractor())
            {
                ILeagueDataExtractor extractor = comScore;
                foreach (var league in extractor.ListLeagues())
                    Console.WriteLine("{0,-5} {1,-24} games {2}, team size {3}", league.Code, league.Name, league.Games, league.TeamSize);
                if (args.Length < 2) return;

                var detail = extractor.GetLeague(args[1]);
                Console.WriteLine();
                Console.WriteLine("{0}: first week {1:yyyy-MM-dd HH:mm}, final week {2:yyyy-MM-dd}", detail.Name, detail.FirstWeek, detail.FinalWeek);
                foreach (var team in detail.Teams)
                {
                    Console.WriteLine("  {0}", team.Name);
                    foreach (var bowler in team.Bowlers)
                        Console.WriteLine("    {0} {1}, average {2}, scores {3}", bowler.Firstname, bowler.Surname, bowler.Average, string.Join("; ", bowler.Scores.Select(s =>
                            string.Format("week {0}: {1}", s.Week, string.Join(" ", new[] { s.Score1, s.Score2, s.Score3, s.Score4, s.Score5, s.Score6 }.Where(x => x.HasValue))))));
                }
            }
        }
    }
}

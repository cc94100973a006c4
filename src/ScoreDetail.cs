/*
 * One bowler's week: up to six games, with null for any game not bowled, plus the week number and
 * that week's date.
 */
using System;

namespace Simpler.Tenpin.Integration.League
{
    public class ScoreDetail
    {
        public int? Score1 { get; set; }
        public int? Score2 { get; set; }
        public int? Score3 { get; set; }
        public int? Score4 { get; set; }
        public int? Score5 { get; set; }
        public int? Score6 { get; set; }
        public int Week { get; set; }
        public DateTime Date { get; set; }
    }
}

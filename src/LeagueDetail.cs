/*
 * One extracted league; the tests expect FirstWeek to carry TimeOfDay, 19:30 added to the first
 * date, and FinalWeek to be a bare date. Weeks and Teams hold its calendar and rosters.
 */
using System;
using System.Collections.Generic;

namespace Simpler.Tenpin.Integration.League
{
    public class LeagueDetail
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public TimeSpan? TimeOfDay { get; set; }
        public int Games { get; set; }
        public int TeamSize { get; set; }
        public DateTime FirstWeek { get; set; }
        public DateTime FinalWeek { get; set; }
        public List<WeekDetail> Weeks { get; set; }
        public List<TeamDetail> Teams { get; set; }
    }
}

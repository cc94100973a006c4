/*
 * A team of an extracted league, with its row number and its BowlerDetail roster.
 */
using System.Collections.Generic;
using Simpler.Tenpin.Integration.Membership;

namespace Simpler.Tenpin.Integration.League
{
    public class TeamDetail
    {
        public string Name { get; set; }
        public int RowNumber { get; set; }
        public List<BowlerDetail> Bowlers { get; set; }
    }
}

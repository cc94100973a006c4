/*
 * Holds one bowler as extracted for a league: contact fields, an optional average, birthday and
 * row number, season totals, and the bowler's ScoreDetail rows. Gender is plain text here, and the
 * tests read it back as M or F, while BowlerInformation uses the Gender enum.
 */
using System;
using System.Collections.Generic;
using Simpler.Tenpin.Integration.League;

namespace Simpler.Tenpin.Integration.Membership
{
    public class BowlerDetail
    {
        public string Address { get; set; }
        public string Surname { get; set; }
        public string Firstname { get; set; }
        public string Postcode { get; set; }
        public string Gender { get; set; }
        public string Phone { get; set; }
        public string Suburb { get; set; }
        public int? Average { get; set; }
        public DateTime? Birthday { get; set; }
        public int? RowNumber { get; set; }
        public int Games { get; set; }
        public int Pinfall { get; set; }
        public int Hhg { get; set; }
        public int Hsg { get; set; }
        public int Hhs { get; set; }
        public int Hss { get; set; }
        public List<ScoreDetail> Scores { get; set; }
    }
}

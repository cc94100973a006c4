/*
 * One dated week of a league calendar, with its round and its number.
 */
using System;

namespace Simpler.Tenpin.Integration.League
{
    public class WeekDetail
    {
        public DateTime Date { get; set; }
        public int Round { get; set; }
        public int Number { get; set; }
    }
}

/*
 * Writes team names and bowler details into dBASE tables through the Jet OLE DB provider, with the
 * folder passed as leagueDb used as the data source. The bulk and single push methods each open
 * one connection and hand it to a private worker per record. Each worker rebuilds a placeholder
 * key from the record and runs an UPDATE on rows holding that key, so a key that matches no row
 * changes nothing. CheckoutDbfs copies the code-suffixed bowlers, teams and scores files over the
 * working .dbf files, and CommitDbfs copies bowlers and teams back.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;

namespace Simpler.Tenpin.Integration.ComScore
{
    public class Pusher
    {
        const string CONNECTIONSTRING = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=\"dBASE III\"";

        /// <summary>
        /// One connection serves the whole sequence; an empty sequence only opens and closes it.
        /// </summary>
        public static void PushTeams(string leagueDb, IEnumerable<TeamInformation> teams, bool splitGenders)
        {
            using (var conn = new OleDbConnection(string.Format(CONNECTIONSTRING, leagueDb)))
            {
                conn.Open();
                foreach (TeamInformation team in teams)
                {
                    pushTeam(conn, team, splitGenders);
                }
            }
        }

        public static void PushTeam(string leagueDb, TeamInformation team, bool splitGenders)
        {

            using (var conn = new OleDbConnection(string.Format(CONNECTIONSTRING, leagueDb)))
            {
                conn.Open();
                pushTeam(conn, team, splitGenders);
            }
        }

        /// <summary>
        /// Renames the team whose TITLE still equals the key derived from its id, gender letter and
        /// sub-team.
        /// </summary>
        private static void pushTeam(OleDbConnection conn, TeamInformation team, bool splitGenders)
        {
            // The four conditions cover every combination of splitGenders and SubTeam.HasValue, so
            // exactly one format is chosen.
            string titleFormat = string.Empty;

            //if team has a subTeam and genders are split
            if (team.SubTeam.HasValue && splitGenders)
            {
                titleFormat = "{1}{0}.{2}";
            }

            //if there is no subTeam and genders are split
            if (splitGenders && !team.SubTeam.HasValue)
            {
                titleFormat = "{1}{0}";
            }

            //if gender doesn't matter
            if (!splitGenders && !team.SubTeam.HasValue)
            {
                titleFormat = "{0}";
            }

            //if gender doesn't matter, but is split
            if (!splitGenders && team.SubTeam.HasValue)
            {
                titleFormat = "{0}.{2}";
            }

            // Arguments are {0}=Id, {1}=gender letter, {2}=SubTeam; for Id 3, Male, SubTeam 2 this
            // gives "M3.2" when split and "3.2" when not.
            string currentTitle = string.Format(titleFormat, team.Id, team.Gender == Gender.Male ? "M" : "F", team.SubTeam);

            OleDbCommand cmd = conn.CreateCommand();
            // OLE DB binds ? markers by position, so the parameters must be added in this order.
            cmd.CommandText = "UPDATE TEAMS SET TITLE = ? WHERE TITLE = ?";
            // A null name is written as an empty title.
            cmd.Parameters.AddWithValue("@title", team.Name ?? string.Empty);
            cmd.Parameters.AddWithValue("@currentTitle", currentTitle);
            cmd.ExecuteNonQuery();
        }

        public static void PushBowlers(string leagueDb, IEnumerable<BowlerInformation> bowlers, bool splitGenders)
        {
            using (var conn = new OleDbConnection(string.Format(CONNECTIONSTRING, leagueDb)))
            {
                conn.Open();
                foreach (BowlerInformation bowler in bowlers)
                {
                    pushBowler(conn, bowler, splitGenders);
                }
            }
        }

        public static void PushBowler(string leagueDb, BowlerInformation bowler, bool splitGenders)
        {

            using (var conn = new OleDbConnection(string.Format(CONNECTIONSTRING, leagueDb)))
            {
                conn.Open();
                pushBowler(conn, bowler, splitGenders);
            }
        }

        /// <summary>
        /// Overwrites the row whose PHONE equals a key built from sex, team and seed or position.
        /// </summary>
        private static void pushBowler(OleDbConnection conn, BowlerInformation bowler, bool splitGenders)
        {
            string phoneFormat = string.Empty;

            //if splitGender
            if (bowler.TeamId.HasValue && splitGenders)
            {
                phoneFormat = "{0}{1}.{2}";
            }
            if (splitGenders && !bowler.TeamId.HasValue)
            {
                phoneFormat = "{0}{2}";
            }
            if (!splitGenders && !bowler.TeamId.HasValue)
            {
                phoneFormat = "{2}";
            }
            if(!splitGenders && bowler.TeamId.HasValue){
                phoneFormat = "{1}.{2}";
            }

            // Any gender other than Male or Female gets "X".
            string sex = bowler.Gender == Gender.Male ? "M" : bowler.Gender == Gender.Female ? "F" : "X";
            // Arguments are {0}=sex, {1}=TeamId, {2}=SeedOrPosition; a female on team 4 at seed 2
            // gives "F4.2" when split and "4.2" when not.
            string phone = string.Format(phoneFormat, sex, bowler.TeamId, bowler.SeedOrPosition);
            // A missing average is stored as 0 in both AVERAGE and CARRYAVE.
            var average = bowler.Average ?? 0;

            OleDbCommand cmd = conn.CreateCommand();
            // Parameters below must follow the order of the ? markers, ending with the PHONE
            // match.
            cmd.CommandText = "UPDATE BOWLERS SET SURNAME = ?, CHRISTIAN = ?, COMMON = ?, JOINDATE = ?, SEX = ?, CARRYGAMES = ?, AVERAGE = ?, CARRYAVE = ?, ADDRESS3 = ? WHERE PHONE = ?";
            cmd.Parameters.AddWithValue("@surname", bowler.Surname);
            cmd.Parameters.AddWithValue("@christian", bowler.Firstname);
            // Takes at most the first five characters, so "Christopher" becomes "Chris".
            cmd.Parameters.AddWithValue("@common", bowler.Firstname.Substring(0, bowler.Firstname.Length > 5 ? 5 : bowler.Firstname.Length));
            // The join date is reset to today on every push.
            cmd.Parameters.AddWithValue("@joinDate", DateTime.Today.ToString("dd/MM/yy"));
            cmd.Parameters.AddWithValue("@sex", sex);
            cmd.Parameters.AddWithValue("@carryGames", 99);
            cmd.Parameters.AddWithValue("@average", average);
            cmd.Parameters.AddWithValue("@carryAve", average);
            cmd.Parameters.AddWithValue("@address3", string.Format("{0}", bowler.Id));
            cmd.Parameters.AddWithValue("@phone", phone);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Each copy overwrites any existing .dbf file of that name.
        /// </summary>
        public static void CheckoutDbfs(string code, string leaguePath)
        {
            File.Copy(leaguePath + @"\bowlers." + code, leaguePath + @"\bowlers.dbf", true);
            File.Copy(leaguePath + @"\teams." + code, leaguePath + @"\teams.dbf", true);
            File.Copy(leaguePath + @"\scores." + code, leaguePath + @"\scores.dbf", true);
        }

        /// <summary>
        /// scores.dbf is not copied back.
        /// </summary>
        public static void CommitDbfs(string code, string leaguePath)
        {
            File.Copy(leaguePath + @"\bowlers.dbf", leaguePath + @"\bowlers." + code, true);
            File.Copy(leaguePath + @"\teams.dbf", leaguePath + @"\teams." + code, true);
        }
    }
}

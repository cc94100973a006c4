/*
 * Chooses the master dBASE folder once, in the static constructor, by checking four fixed folders
 * in order; LeaguePath appends a league code to it.
 */
using System.IO;
using System.Data.OleDb;

namespace Simpler.Tenpin.Integration.ComScore
{
    public static class PathFinder
    {
        public static string MasterDbf;

        public static string LeaguePath(string code)
        {
            return Path.Combine(MasterDbf, code);
        }

        /// <summary>
        /// If none exists, the throw makes the type unusable, and every later access raises
        /// TypeInitializationException.
        /// </summary>
        static PathFinder()
        {
            MasterDbf = @"\\comscore\bowldbf";
            if(!Directory.Exists(MasterDbf)) MasterDbf = @"P:\bowldbf\";
            if(!Directory.Exists(MasterDbf)) MasterDbf = @"P:\comscore\bowldbf\";
            if(!Directory.Exists(MasterDbf)) MasterDbf = @"c:\comscore\bowldbf\";
            if (!Directory.Exists(MasterDbf))
            {
                throw new PathNotFoundException();
            }
        }
    }
}

/*
 * Exception whose message is always the fixed text saying the DBF path was not detected.
 */
using System;

namespace Simpler.Tenpin.Integration.ComScore
{
    public class PathNotFoundException : Exception
    {
        public override string Message
        {
            get
            {
                return "DBF Path not detected";
            }
        }
    }
}

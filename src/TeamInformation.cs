/*
 * Team data handed to Pusher; SubTeam may be null, and Gender defaults to Male.
 */
namespace Simpler.Tenpin.Integration
{
    public class TeamInformation
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Gender Gender { get; set; }
        public int? SubTeam { get; set; }
    }
}

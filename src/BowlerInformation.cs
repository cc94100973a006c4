/*
 * Bowler data handed to Pusher; TeamId and Average may be null, and the tests read a null Average
 * back as 0.
 */
namespace Simpler.Tenpin.Integration
{
    public class BowlerInformation
    {
        public int Id { get; set; }
        public int? TeamId { get; set; }
        public int SeedOrPosition { get; set; }
        public string Surname { get; set; }
        public string Firstname { get; set; }
        public Gender Gender { get; set; }
        public int? Average { get; set; }
    }
}

/*
 * Bowler or team sex; Male has the value 0, so it is the default.
 */
namespace Simpler.Tenpin.Integration
{
    public enum Gender
    {
        Male,
        Female
    }
}

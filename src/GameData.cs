/*
 * A League type with no members, so its instances hold no data.
 */
namespace Simpler.Tenpin.Integration.League
{
    public class GameData
    {
    }
}

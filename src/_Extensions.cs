namespace Simpler.Tenpin.Integration.ComScore
{
    /// <summary>
    /// Holds no members and is visible only inside this assembly.
    /// </summary>
    internal class _Extensions
    {
    }
}

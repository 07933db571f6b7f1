/*
 * Read-only query for whether animations are enabled.
 */
namespace DrareVia.Utility
{
    public interface IAnimationsChecker
    {
        bool AreAnimationsEnabled { get; }
    }
}

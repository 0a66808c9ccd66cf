/*
 * Contract for a page's next, previous, first and last links.
 */
namespace Vimeo
{
    public interface IPaging
    {
        string next { get; set; }
        string previous { get; set; }
        string first { get; set; }
        string last { get; set; }
    }
}

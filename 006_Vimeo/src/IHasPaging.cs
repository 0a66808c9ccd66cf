/*
 * Contract for a paged API listing: counts, paging links and items.
 */
using System.Collections.Generic;

namespace Vimeo
{
    public interface IHasPaging<T>
    {
        int total { get; set; }
        int page { get; set; }
        int per_page { get; set; }
        Paging paging { get; set; }
        List<T> data { get; set; }
    }
}

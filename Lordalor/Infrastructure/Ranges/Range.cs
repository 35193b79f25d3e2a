/*
 * A settable pair of bounds; reservations use it for a start and an end time.
 */
namespace Lordalor.Infrastructure.Ranges
{
    public class Range<T>
    {
        public T Min { get; set; }
        public T Max { get; set; }
    }
}

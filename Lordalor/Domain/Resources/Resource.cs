/*
 * A resource with its name, its category and the location it belongs to.
 */
namespace Lordalor.Domain.Resources
{
    public class Resource
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public int LocationId { get; set; }
    }
}

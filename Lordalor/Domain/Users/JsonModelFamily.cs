/*
 * A family member's photo, name and last name, kept as strings.
 */
namespace Lordalor.Domain.Users
{
    public class JsonModelFamily
    {
        public string foto { get; set; }
        public string name { get; set; }
        public string lastname { get; set; }
    }
}

/*
 * Row shape of the stored member: the login reply's fields plus the email and password used to
 * sign in, all kept as strings.
 */
using SQLite;

namespace Lordalor.Data
{
    [Table("tblUser")]
    public class tblUser
    {
        public string user_id { get; set; }
        public string name { get; set; }
        public string lastname { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string contract_id { get; set; }
        public string member_type { get; set; }
        public string profile_photo { get; set; }
        public string members_register { get; set; }
    }
}

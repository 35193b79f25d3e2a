namespace Lordalor.Domain.Users
{
    /// <summary>
    /// A member as the club's login answers it. Property names follow the JSON keys.
    /// </summary>
    public class JsonModelResponse_Login
    {
        public string user_id { get; set; }
        public string name { get; set; }
        public string lastname { get; set; }
        public string email { get; set; }
        public string contract_id { get; set; }
        public string member_type { get; set; }
        public string profile_photo { get; set; }
        public string members_register { get; set; }
    }
}

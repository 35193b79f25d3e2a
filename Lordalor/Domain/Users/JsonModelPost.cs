namespace Lordalor.Domain.Users
{
    /// <summary>
    /// A post of the news feed. Property names follow the JSON keys as they arrive.
    /// </summary>
    public class JsonModelPost
    {
        public string name { get; set; }
        public string lastname { get; set; }
        public string fecha { get; set; }
        public string tipo_post { get; set; }
        public string texto { get; set; }
        public string compartido_con { get; set; }
        public string fotoP { get; set; }
        public string photo_name { get; set; }
    }
}

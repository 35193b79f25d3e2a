/*
 * Declares JsonModelPost, the post record the news feed gets from the API and shows, and a
 * LoginViewModel with no state or behavior.
 */
using Lordalor.Data;
using MvvmCross.ViewModels;

namespace Lordalor.ViewModels.Login
{
    /// <summary>
    /// Every field is a string, so dates and post types stay text and are never parsed here.
    /// </summary>
    public class JsonModelPost
    {

        public string foto { get; set; }
        public string name { get; set; }
        public string lastname { get; set; }
        public string fecha { get; set; }
        public string tipo_post { get; set; }
        public string texto { get; set; }
        public string compartido_con { get; set; }


    }

    public class LoginViewModel : MvxViewModel
    {
     
        public LoginViewModel()
        {

        }
     
    }
}

/*
 * Holds the server hosts, endpoint paths and credentials that other classes combine into request
 * URLs. Two forms are mixed: some entries are full URLs built from Api_Host when the class
 * initialises, and others are relative paths that a caller prefixes with a host, as JSONManager
 * does with Api_Host for API_Login and with HostCheckHoras for API_ActualizaPss. All fields are
 * mutable statics, and the interpolated ones capture Api_Host only once, so a later change to
 * Api_Host does not alter them.
 */
namespace Lordalor.Json
{
    public class Constants
    {
        public Constants()
        {
        }
        
        /// <summary>
        /// Host holds the same value as the default of Api_Host, but the URLs below are built from
        /// Api_Host, not from Host.
        /// </summary>
        public static string Host = "https://www.gymportal.example/";
        public static string IP = "203.0.113.10";
        public static string IP_Port= "80";

        /// <summary>
        /// Ends with a slash, so appending a relative path such as hourlog/actualizapss.php? gives
        /// a complete address.
        /// </summary>
        public static string HostCheckHoras = "https://www.hourlog.example/";
        public static string HostCheckHorasAdmin = "https://www.hourlog.example/hourlog/loginTB.php?logout";
        public static string HostCompany = "https://www.hourlog.example/hourlog/empresasV1.php";


        // LORDALOR_API_HOST points the app at another club server, such as a stand-in on this machine.
        public static string Api_Host= System.Environment.GetEnvironmentVariable("LORDALOR_API_HOST") ?? "https://www.gymportal.example/";

        //URLS PARA LOS SERVICIOS WEB DEL CLUB
        public static string API_Login = "bd_userA.php?";
        /// <summary>
        /// Static initialisers run in textual order, so Api_Host must stay declared above these
        /// lines; if it came later it would still be null here and each URL would be just the
        /// script name, such as registraSubsApp.php?.
        /// </summary>
        public static string API_RegistraUser = $"{Api_Host}registraSubsApp.php?";
        public static string API_RegistraFamilyMember = $"{Api_Host}memberFamilyFN.php?";
        public static string API_RegistraPostV1 = $"{Api_Host}postV1.php?";
        public static string API_UpdatePhoto = $"{Api_Host}updatePhoto.php?"; 
        public static string API_RegistraForgot = $"{Api_Host}userAccountApp.php?";
        public static string API_ListaFamily = $"{Api_Host}listFamilyFN.php?";
        /// <summary>
        /// API_Pago carries no host, unlike its neighbours, so a caller has to prefix one.
        /// </summary>
        public static string API_Pago = "paymentOkFN.php?"; 
        public static string API_Post = $"{Api_Host}listPost.php?";
        public static string API_PostP = $"{Api_Host}postV1.php?";

        //URLS PARA LAS RESERVAS DEL CLUB (relativas a Api_Host)
        public static string API_Locations = "reservations/locations.php?";
        public static string API_Resources = "reservations/resources.php?";
        public static string API_MyReservations = "reservations/myReservations.php?";
        public static string API_AvailableHours = "reservations/availableHours.php?";
        public static string API_Reserve = "reservations/reserve.php?";
        public static string API_CancelReservation = "reservations/cancel.php?";


        
        //URLS PARA LOS SERVICIOS WEB DE CONTROL DE HORAS
        public static string API_Horas = "hourlog/informsCPV3JSON.php?";
        /// <summary>
        /// API_LoginWeb is a full URL equal to HostCheckHorasAdmin, while the hourlog/ paths around
        /// it are relative and take HostCheckHoras as their prefix.
        /// </summary>
        public static string API_LoginWeb = "https://www.hourlog.example/hourlog/loginTB.php?logout";
        public static string API_Empleados = "hourlog/informsCPV3JSONEmpleados.php?";
        public static string API_EmpleadosIni = "hourlog/informsJSONEmpleadosIni.php?";

        public static string API_EmpleadosDatos = "hourlog/informsJSONEmpleadosDatos.php?";
        /// <summary>
        /// API_Foto holds the same path as API_EmpleadosDatos.
        /// </summary>
        public static string API_Foto = "hourlog/informsJSONEmpleadosDatos.php?";
        public static string API_Edificio = "hourlog/informsCPV3JSONEdificios.php?";
        public static string API_EmpleadorIni = "hourlog/informsCPV3JSONEmpleador.php?";
        /// <summary>
        /// Ends with a slash, so a photo file name can be appended directly.
        /// </summary>
        public static string API_FotoPerfil = "https://www.hourlog.example/hourlog/photos/";
        public static string API_RegistraFoto = "https://www.hourlog.example/hourlog/registraperfilUserXX.php?";
        public static string API_RegistraEvento = "hourlog/insertregA.php?";
        public static string API_ActualizaPss = "hourlog/actualizapss.php?"; //cambio de password
        public static string API_RegistraEventoSegundoPlano = "hourlog/insertregC.php?";



        
        /// <summary>
        /// RestUrl carries a {0} placeholder for string.Format; Username and Password are read by
        /// the JSONManager constructor to build the Basic authorization header sent with its
        /// requests.
        /// </summary>
        public static string RestUrl = "https://developer.xamarin.com:8081/api/todoitems/{0}";
        public static string Username = "Xamarin";
        public static string Password = "<password>";
    }
}

/*
 * Tells whether Xamarin.Essentials reports full internet access; constrained or local-only access
 * counts as none.
 */
using Xamarin.Essentials;

namespace Lordalor.Infrastructure.Conexion
{
    public class ValidaConexion
    {
        public static bool ValidaInternet()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
    }
}

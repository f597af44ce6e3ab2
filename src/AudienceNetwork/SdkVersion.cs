/*
 * Gives a fixed SDK version string through the static Build property.
 */
namespace AudienceNetwork
{
    public class SdkVersion
    {
        public static string Build
        {
            get 
            {
                return "4.17.0";
            }
        }
    }
}

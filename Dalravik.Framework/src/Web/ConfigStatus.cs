/*
 * Looks up one stored configuration status by the static ConfigClass and ConfigName pair. Both are
 * shared by every caller, so set them just before calling GetValue.
 */
namespace Dalravik.Framework.Web
{
    public struct ConfigStatus
    {
        public static string ConfigClass
        {
            get;
            set;
        }

        public static string ConfigName
        {
            get;
            set;
        }

        public static string GetValue()
        {
            return DB.Service.ConfigStatusService.GetConfigStatus(ConfigClass, ConfigName);
        }
    }
}

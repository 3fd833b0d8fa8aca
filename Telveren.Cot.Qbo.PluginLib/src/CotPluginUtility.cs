/*
 * Builds HRESULT-style return codes for the plug-in and defines the exception raised for
 * configuration problems. MAKE_HRESULT packs a severity bit, a facility number and a code into one
 * value. Every error constant uses severity 1 and facility 0xffc, so the codes differ only in
 * their low 16 bits. Codes 0x1xx belong to settings-window checks and 0x2xx to interface calls.
 * The exception adds a fixed Title text to the usual message and inner exception.
 */
using System;

namespace Telveren.Cot.Qbo.PluginLib
{
    public static class CotPluginUtility
    {
        private const ulong SEVERITY_ERROR = 1;
        private const ulong FACILITY_PLUGIN = 0xffc;

        /// <summary>
        /// Severity goes to bit 31, facility to bits 16 and up, and code to the low bits. For the
        /// first error, 1&lt;&lt;31 = 0x80000000, 0xffc&lt;&lt;16 = 0x0FFC0000, and adding 0x100
        /// gives 0x8FFC0100. The inputs are not masked, so code must fit in 16 bits and facility in
        /// 15, or the fields overlap.
        /// </summary>
        private static ulong MAKE_HRESULT(ulong sev, ulong fac, ulong code)
        {
            return (sev << 31) | (fac << 16) | code;
        }

        // Return value
        public static readonly int S_OK = 0;

        //check settings window error
        public static readonly int PLUGIN_ERROR_NAME = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x100);
        /// <summary>
        /// Casting the ulong to int keeps the low 32 bits. Because bit 31 is set, each error
        /// constant here is negative as an int, for example 0x8FFC0101 for the title check, while
        /// S_OK stays 0.
        /// </summary>
        public static readonly int PLUGIN_ERROR_TITLE = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x101);
        public static readonly int PLUGIN_ERROR_VERSION = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x103);
        public static readonly int PLUGIN_ERROR_ICON = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x104);
        public static readonly int PLUGIN_ERROR_SHOWSETTINGBUTTON = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x105);
        public static readonly int PLUGIN_ERROR_SHOWCOMMONSETTINGBUTTON = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x106);
        public static readonly int PLUGIN_ERROR_ISEXECUTABLE = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x107);

        //interface implement 
        public static readonly int PLUGIN_ERROR_GUIDNOTFOUND = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x200);
        public static readonly int PLUGIN_ERROR_CONNECT = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x201);
        public static readonly int PLUGIN_ERROR_DISCONNECT = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x202);
        public static readonly int PLUGIN_ERROR_SETLANGUAGEID = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x203);
        public static readonly int PLUGIN_ERROR_CREATEID = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x204);
        public static readonly int PLUGIN_ERROR_DELETEID = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x205);
        public static readonly int PLUGIN_ERROR_COPYID = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x206);
        public static readonly int PLUGIN_ERROR_SHOWSETTING = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x207);
        public static readonly int PLUGIN_ERROR_SHOWCOMMONSETTING = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x208);
        public static readonly int PLUGIN_ERROR_ISSUPPORTEDFILETYPE = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x209);
        public static readonly int PLUGIN_ERROR_EXECUTE = (int)MAKE_HRESULT(SEVERITY_ERROR, FACILITY_PLUGIN, 0x20A);
    }

    /// <summary>
    /// [Serializable], the protected constructor and GetObjectData let the exception be serialized
    /// with its message and inner exception.
    /// </summary>
    [Serializable]
    public class QboConfigurationSettingsException : Exception
    {
        /// <summary>
        /// GetObjectData does not write Title, so a deserialized instance shows this initializer
        /// text whatever value it held before.
        /// </summary>
        public string Title = "Check the CaptureOnTouch plug-in for QuickBooks Online configuration settings.";

        public QboConfigurationSettingsException()
        {
        }

        public QboConfigurationSettingsException(string message)
            : base(message)
        {
        }

        public QboConfigurationSettingsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected QboConfigurationSettingsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// A null info is rejected with ArgumentNullException before the base class copies the
        /// message, inner exception and stack data into it.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            base.GetObjectData(info, context);
        }
    }
}

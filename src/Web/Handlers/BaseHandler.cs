/*
 * Derives a per-session security key and checks submitted keys against it. The
 * IRequiresSessionState marker gives derived handlers the session access this needs.
 */
using System.Web;
using System.Web.SessionState;
using ActivityTrackingLog.Utils;

namespace ActivityTrackingLog.Web.Handlers
{
    internal abstract class BaseHandler : IRequiresSessionState
    {
        private const string _securityKeySessionVariableName = "activity_tracking_security_key";

        public string GetSecurityKey()
        {
            HttpContext context = HttpContext.Current;

            if (context != null && context.Session != null)
            {
                string key = string.Empty;
                if (context.Session[_securityKeySessionVariableName] != null)
                {
                    key = context.Session[_securityKeySessionVariableName] as string;
                }
                else
                {
                    // The first call hashes the SessionID with ToSha256Base64 and stores the
                    // result in the session; later calls reuse the stored value.
                    key = context.Session.SessionID.ToSha256Base64();
                    context.Session[_securityKeySessionVariableName] = key;
                }
                return key;
            }
            return null;
        }

        public bool ValidateSecurityKey(string key)
        {
            // Plain string equality against the key for the current session.
            return key == GetSecurityKey();
        }
    }
}

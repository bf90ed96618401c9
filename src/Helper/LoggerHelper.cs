/*
 * Sends the app's log lines to the service, tagging each with the stored user id, and turns an
 * exception into one text for logging.
 */
using System;
using ValvoLix.Helper;
using Xamarin.Forms;

namespace ValvoLix.Helpers
{
    /// <summary>
    /// Writes the app's log lines to the service's InsertLog through ServiceHelper.
    /// </summary>
    public class LoggerHelper
    {
        public void Log(string className, string keyword, string type, string methodName)
        {
            object userid = null;
            // With no running application or no stored id, userid stays null and the log entry
            // carries null.
            Application.Current?.Properties.TryGetValue(Constants.App_Prop_UserId, out userid);
            ServiceHelper.objSerHpr.insertlogfromMobile(Constants.App_Log, className, keyword, type, userid?.ToString(), methodName);
        }

        public string GetExceptionMessage(Exception ex)
        {
            return ex == null ? string.Empty : ex.GetType().Name + ": " + ex.Message + Environment.NewLine + ex.StackTrace;
        }
    }
}

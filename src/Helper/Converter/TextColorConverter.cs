/*
 * Picks a text colour for a bound value from ConsignmentBookingViewModel.isconseditable. When that
 * flag is false, every value is light grey. When it is true, the result is black unless the value
 * is the exact empty string. An exception is passed to ServiceHelper's remote log and the
 * converter then returns black.
 */
using System;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;
using ValvoLix.ViewModel;
using ValvoLix.Helper;
using ValvoLix.Helpers;

namespace ValvoLix.Helper.Converter
{
    public class TextColorConverter : IValueConverter
    {
        private static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();
        static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();
        /*Call Logger*/
        public static LoggerHelper ObjLogger = new LoggerHelper();
        public static ServiceHelper objSerHpr = new ServiceHelper();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (ConsignmentBookingViewModel.isconseditable)
                {
                    if (value != null)
                        if (string.IsNullOrWhiteSpace(value.ToString()) || value.ToString() == "Consignee Address" || value.ToString().Contains("Consignee Address"))
                        {
                            // Only the exact empty string reaches light grey here. A whitespace
                            // value such as "  ", or text containing "Consignee Address", stays
                            // black, as does null.
                            if (value.ToString() != "")
                                return Color.Black;
                            else
                                return Color.LightGray;
                        }
                    return Color.Black;
                }
                else
                    return Color.LightGray;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            return Color.Black;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns light grey whatever value comes back, so a two-way binding would push a
            // colour into the source.
            return Color.LightGray;
        }
    }
}

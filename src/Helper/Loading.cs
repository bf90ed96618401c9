/*
 * Each AddProgressDisplay overload wraps the current content of a page or view in a new Grid and
 * adds a second Grid on top of it, holding a running ActivityIndicator. The overlay's IsVisible is
 * bound by path to a boolean on the binding context, so the overlay shows and hides as that
 * property changes. The call must come after Content is assigned, and each further call nests
 * another wrapper. Exceptions are caught and sent to ServiceHelper.insertlogfromMobile.
 */
using ValvoLix.Helpers;
using System;
using System.Reflection;
using Xamarin.Forms;

namespace ValvoLix.Helper
{
    /// <summary>
    /// Adds a busy overlay to pages and views. The static userid throws if the user id property is
    /// absent when it is read.
    /// </summary>
    public static class Loading
    {
        private static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();
        static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();
        /*Call Logger*/
        public static LoggerHelper ObjLogger = new LoggerHelper();
        public static ServiceHelper objSerHpr = new ServiceHelper();
         
        /// <summary>
        /// Children added to a Grid without a row or column both land in cell 0,0, so the overlay
        /// covers the original content. Being added later, it is also drawn on top.
        /// </summary>
        public static void AddProgressDisplay(this ContentPage page, string isVisibleProperty = "IsBusy", string bgColor = "#dcdcdc")
        {
            try
            {
                var curContent = page.Content;

                var rootContainer = new Grid();
                rootContainer.Children.Add(curContent);

                // Star, Auto and star rows, with the indicator in the middle Auto row, centre it
                // vertically; the 50-unit padding keeps the grey panel's content off the edges.
                var grd = new Grid
                {
                    BackgroundColor = Color.FromHex(bgColor),
                    Padding = new Thickness(50),
                    RowDefinitions =
                    {
                        new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)},
                        new RowDefinition{ Height = new GridLength(1, GridUnitType.Auto)},
                        new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)},
                    }
                };

                // The binding names no source, so it resolves against the inherited
                // BindingContext. If the property is missing, the overlay keeps IsVisible's
                // default of true and stays shown.
                grd.SetBinding(VisualElement.IsVisibleProperty, isVisibleProperty);

                var activ = new ActivityIndicator { IsEnabled = true, IsVisible = true, HorizontalOptions = LayoutOptions.FillAndExpand, IsRunning=true };

                // Column 0, row 1 places the indicator in the middle, auto-sized row.
                grd.Children.Add(activ, 0, 1);
                rootContainer.Children.Add(grd);

                page.Content = rootContainer;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
        }
         /// <summary>
         /// Same construction as the page overload, but for a ContentView and bound to
         /// IsLoadingBusy by default.
         /// </summary>
         public static void AddProgressDisplay(this ContentView view, string isVisibleProperty = "IsLoadingBusy", string bgColor = "#dcdcdc")
        {
            try
            {
                var curContent = view.Content;

                var rootContainer = new Grid();
                rootContainer.Children.Add(curContent);

                var grd = new Grid
                {
                    BackgroundColor = Color.FromHex(bgColor),
                    Padding = new Thickness(50),
                    RowDefinitions =
                    {
                        new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)},
                        new RowDefinition{ Height = new GridLength(1, GridUnitType.Auto)},
                        new RowDefinition{ Height = new GridLength(1, GridUnitType.Star)},
                    }
                };

                grd.SetBinding(VisualElement.IsVisibleProperty, isVisibleProperty);

                var activ = new ActivityIndicator { IsEnabled = true, IsVisible = true, HorizontalOptions = LayoutOptions.FillAndExpand, IsRunning=true };

                grd.Children.Add(activ, 0, 1);
                rootContainer.Children.Add(grd);

                view.Content = rootContainer;
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}

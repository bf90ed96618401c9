/*
 * Shows or hides the delivery date and delivery person fields as the status entry's text changes.
 * Only users whose type is not the delivery-person module are affected. Any exception is logged
 * rather than thrown.
 */
using ValvoLix.Helper;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace ValvoLix.Views
{
    /// <summary>
    /// Description :   For entering the consignment details
    /// </summary>
    public partial class ConsignmentBooking : ContentView
    {
        #region Status_TextChanged event
        /// <summary>
        /// Runs on every text change, so the fields track each keystroke and are shown only while
        /// the whole text reads "delivered".
        /// </summary>
        private void Status_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Delivery-person users skip everything, so visibility stays as it is. A missing
                // user-type key makes the lookup throw, and that is logged below.
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_DeliverPerson)
                {
                    // Lowercasing makes "Delivered" and "DELIVERED" match, but "delivered " with a
                    // trailing space does not.
                    var txt = ((RadEntry)sender).Text.ToString().ToLower();
                    if (txt == "delivered")
                    {
                        ((Label)CommonGrid.FindByName("lblDeliveryDt")).IsVisible = true;
                        ((RadEntry)CommonGrid.FindByName("DeliveryDt")).IsVisible = true;
                        ((Label)CommonGrid.FindByName("lblDeliveryPerson")).IsVisible = true;
                        ((RadEntry)CommonGrid.FindByName("DeliveryPerson")).IsVisible = true;
                        // Each of the four rows gets a fixed height of 37 so the shown label and
                        // entry have room.
                        Rowdeldate.Height = new GridLength(37, GridUnitType.Absolute);
                        Rowdeldate1.Height = new GridLength(37, GridUnitType.Absolute);
                        Rowdelper.Height = new GridLength(37, GridUnitType.Absolute);
                        Rowdelper1.Height = new GridLength(37, GridUnitType.Absolute);
                    }
                    else
                    {
                        // A height of zero collapses the rows, so the hidden controls leave no
                        // empty gap in the grid.
                        Rowdeldate.Height = new GridLength(0, GridUnitType.Absolute);
                        Rowdeldate1.Height = new GridLength(0, GridUnitType.Absolute);
                        Rowdelper.Height = new GridLength(0, GridUnitType.Absolute);
                        Rowdelper1.Height = new GridLength(0, GridUnitType.Absolute);
                        ((Label)CommonGrid.FindByName("lblDeliveryDt")).IsVisible = false;
                        ((RadEntry)CommonGrid.FindByName("DeliveryDt")).IsVisible = false;
                        ((Label)CommonGrid.FindByName("lblDeliveryPerson")).IsVisible = false;
                        ((RadEntry)CommonGrid.FindByName("DeliveryPerson")).IsVisible = false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The log records the class name, the user id and the name of this handler.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion

    }
}

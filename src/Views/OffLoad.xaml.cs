/*
 * Code-behind for an off-load form that shows or hides the caption row of each input as focus
 * moves, and sets which of three pickers (consignment, manifest, AWB) may be used. Two lists map
 * each input's ClassId to a caption Label and a RowDefinition in CommonGrid, and every handler
 * looks its control up there. A row is opened to 37 units while its input has focus and set to 0
 * when it loses focus empty. The bound view model raises two events, one that resets the form and
 * one that asks for the history page. A static TriggeredBy flag on the view model decides whether
 * picker selection changes alter picker enablement.
 */
using ValvoLix.Helper;
using ValvoLix.Helpers;
using ValvoLix.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
    /// <summary>
    /// OffLoad windows code behind class
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffLoad : ContentView
    {
        /// <summary>
        /// The userid
        /// </summary>
        private static string userid => Application.Current.Properties[Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// The log class name
        /// </summary>
        private static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();
        /// <summary>
        /// The object ser PHR
        /// </summary>
        ServiceHelper objSerHpr = new ServiceHelper();
        /// <summary>
        /// The object logger
        /// </summary>
        public LoggerHelper ObjLogger = new LoggerHelper();
        /// <summary>
        /// The LST textbox identifier
        /// </summary>
        List<SetVisiblity> LstTextboxId = new List<SetVisiblity>();
        /// <summary>
        /// The LST picker identifier
        /// </summary>
        List<SetVisiblity> LstPickerId = new List<SetVisiblity>();

        /// <summary>
        /// Initializes a new instance of the <see cref="OffLoad" /> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        public OffLoad(OffLoadViewModel vm)
        {
            // Every method opens with an entry log and ends with an exit log, so the exit entry is
            // written even when the catch has run. LogClassName resolves to "OffLoad", because its
            // static initializer runs inside OffLoad's type initializer. userid is read from
            // Application.Current.Properties on every access and is not cached.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // InitializeComponent creates the named elements (CommonGrid, the pickers, the
                // labels and rows) that every handler below looks up, so it has to run before any
                // of them.
                InitializeComponent();
                BindingContext = vm;
                // When the view model raises ResetLables, all caption rows collapse to height 0,
                // their labels return to the unfocused color, and all three pickers are enabled
                // again.
                vm.ResetLables += () =>
                {
                    LoadInitialControlsFocus(false);
                };
                // The Task returned by NavigateToHistory is discarded here, so the event handler
                // does not wait for it.
                vm.NavigateToHistory += () =>
                {
                    NavigateToHistory();
                };
                // The lists are filled here so the focus handlers find them non-empty and skip
                // their own lazy load.
                LoadControlsList();
            }
            catch (Exception ex)
            {
                // A failure during setup is sent to the remote log together with the method name,
                // and construction goes on without rethrowing.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Loads the initial controls focus.
        /// </summary>
        /// <param name="DisplayLabels">if set to <c>true</c> [display labels].</param>
        public void LoadInitialControlsFocus(bool DisplayLabels)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // The row height comes from the flag. For example, DisplayLabels false gives
                // RowVis 0, which hides every caption row, and true gives 37, the same height the
                // focus handlers use.
                int RowVis = 0;
                if (DisplayLabels)
                {
                    RowVis = 37;
                }
                // LoadControlsList appends and never clears, so each call adds another copy of the
                // four entries. The loops below still give the same result, because every copy
                // applies the same height and color.
                LoadControlsList();
                // For each mapped text entry, the grid's children are scanned for a RadEntry whose
                // ClassId matches. An entry with no matching child changes nothing.
                foreach (SetVisiblity TexboxId in LstTextboxId)
                {
                    foreach (View control in CommonGrid.Children)
                    {
                        // Controls are matched by ClassId ignoring case, not by x:Name, so the
                        // ClassId set in XAML must equal the list's control id.
                        if (control is Telerik.XamarinForms.Input.RadEntry && string.Equals(control.ClassId, TexboxId.ControlId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            RowDefinition Row = CommonGrid.FindByName<RowDefinition>(TexboxId.RowId);
                            if (Row != null)
                            {
                                Row.Height = new GridLength(RowVis, GridUnitType.Absolute);
                            }
                            // FindByName returns null for an unknown name, and the cast then gives
                            // null, so the null check skips recoloring.
                            Label lbl = (Label)CommonGrid.FindByName(TexboxId.LabelId);
                            if (lbl != null)
                            {
                                lbl.TextColor = Constants.UnFocusColor;
                            }
                            // Only the first matching child is handled for each entry.
                            break;
                        }
                    }
                }
                // The same pass as above, but run over the picker list and matching only Picker
                // children.
                foreach (SetVisiblity boxId in LstPickerId)
                {
                    foreach (View control in CommonGrid.Children)
                    {
                        if (control is Picker && string.Equals(control.ClassId, boxId.ControlId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            RowDefinition Row = CommonGrid.FindByName<RowDefinition>(boxId.RowId);
                            if (Row != null)
                            {
                                Row.Height = new GridLength(RowVis, GridUnitType.Absolute);
                            }
                            Label lbl = (Label)CommonGrid.FindByName(boxId.LabelId);
                            if (lbl != null)
                            {
                                lbl.TextColor = Constants.UnFocusColor;
                            }
                            break;
                        }
                    }
                }
                // All three pickers are enabled again, which undoes any locking done by the
                // SelectedIndexChanged handlers.
                ConsignmentNo.IsEnabled = true;
                ManifestNo.IsEnabled = true;
                AWBNo.IsEnabled = true;
                // Clearing the flag means that later selection changes are no longer seen as
                // "Reset", so the picker-locking handlers act again.
                OffLoadViewModel.TriggeredBy = "";
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Handles the Focused event of the Textbox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FocusEventArgs"/> instance containing the event data.</param>
        private void Textbox_Focused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                string rowId = string.Empty;
                // The sender is cast with as, so a sender that is not a RadEntry gives null, and
                // the first member access throws into the catch.
                var t = sender as Telerik.XamarinForms.Input.RadEntry;
                string strText = t.Text;
                // The list is loaded lazily in case it was empty. After the constructor has run it
                // already holds the entries.
                if (LstTextboxId.Count <= 0)
                {
                    LoadControlsList();
                }
                foreach (SetVisiblity TexboxId in LstTextboxId)
                {
                    string stControlId = t.ClassId.ToString();
                    // The focused entry is matched to its list entry by ClassId, ignoring case,
                    // just as in LoadInitialControlsFocus.
                    if (t != null && string.Equals(stControlId, TexboxId.ControlId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        rowId = TexboxId.RowId;
                        RowDefinition Row = CommonGrid.FindByName<RowDefinition>(rowId);
                        if (Row != null)
                        {
                            // Focusing the remarks entry opens its caption row to 37 units, as
                            // the pickers do.
                            Row.Height = new GridLength(37, GridUnitType.Absolute);
                        }

                        // Unlike LoadInitialControlsFocus, there is no null check here. A missing
                        // label throws, and the catch logs it.
                        Label lbl = (Label)CommonGrid.FindByName(TexboxId.LabelId);
                        lbl.TextColor = Constants.FocusColor;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Handles the Unfocused event of the Textbox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FocusEventArgs"/> instance containing the event data.</param>
        private void Textbox_Unfocused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                string rowId = string.Empty;
                // Same lookup as Textbox_Focused, but on focus loss.
                var t = sender as Telerik.XamarinForms.Input.RadEntry;
                string strText = t.Text;
                if (LstTextboxId.Count <= 0)
                {
                    LoadControlsList();
                }
                foreach (SetVisiblity TexboxId in LstTextboxId)
                {
                    string stControlId = t.ClassId.ToString();
                    if (t != null && string.Equals(stControlId, TexboxId.ControlId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        rowId = TexboxId.RowId;
                        // The row is collapsed only when the entry is empty (null or ""). An entry
                        // holding text keeps its caption visible after it loses focus.
                        if (t.Text == null || t.Text == string.Empty)
                        {
                            RowDefinition Row = CommonGrid.FindByName<RowDefinition>(rowId);
                            if (Row != null)
                            {
                                Row.Height = new GridLength(0, GridUnitType.Absolute);
                            }
                        }
                        // The label always goes back to the unfocused color, whether or not the
                        // row stays open.
                        Label lbl = (Label)CommonGrid.FindByName(TexboxId.LabelId);
                        lbl.TextColor = Constants.UnFocusColor;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Handles the Focused event of the Picker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FocusEventArgs"/> instance containing the event data.</param>
        private void Picker_Focused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                string rowId = string.Empty;
                // Pickers use their own list, LstPickerId, so a Picker is never matched against
                // the text-entry mappings.
                var t = sender as Picker;
                if (LstPickerId.Count <= 0)
                {
                    LoadControlsList();
                }
                foreach (SetVisiblity pickerId in LstPickerId)
                {
                    string stControlId = t.ClassId.ToString();
                    if (t != null && string.Equals(stControlId, pickerId.ControlId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        rowId = pickerId.RowId;
                        RowDefinition Row = CommonGrid.FindByName<RowDefinition>(rowId);
                        if (Row != null)
                        {
                            // Focusing a picker opens its caption row to 37 units, whatever it
                            // already holds.
                            Row.Height = new GridLength(37, GridUnitType.Absolute);
                        }

                        Label lbl = (Label)CommonGrid.FindByName(pickerId.LabelId);
                        lbl.TextColor = Constants.FocusColor;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Handles the Unfocused event of the Picker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FocusEventArgs"/> instance containing the event data.</param>
        private void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                string rowId = string.Empty;
                var t = sender as Picker;
                if (LstPickerId.Count <= 0)
                {
                    LoadControlsList();
                }
                foreach (SetVisiblity pickerId in LstPickerId)
                {
                    string stControlId = t.ClassId.ToString();
                    if (t != null && string.Equals(stControlId, pickerId.ControlId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        rowId = pickerId.RowId;
                        // No selection, or a selection whose ToString is empty, counts as empty
                        // and collapses the row. A picker with a value keeps its caption shown.
                        if ((t.SelectedItem == null) || t.SelectedItem.ToString() == string.Empty)
                        {
                            RowDefinition Row = CommonGrid.FindByName<RowDefinition>(rowId);
                            if (Row != null)
                            {
                                Row.Height = new GridLength(0, GridUnitType.Absolute);
                            }
                        }
                        // As with text entries, the label is recolored even when the row stays
                        // open. A missing label throws into the catch.
                        Label lbl = (Label)CommonGrid.FindByName(pickerId.LabelId);
                        lbl.TextColor = Constants.UnFocusColor;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Loads the controls list.
        /// </summary>
        private void LoadControlsList()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Each entry ties a control's ClassId to a caption label name and a row name in
                // CommonGrid. One text entry (remarks) and three pickers are mapped.
                LstTextboxId.Add(new SetVisiblity("lblRemarks", "Remarks", "RowRemarks"));

                LstPickerId.Add(new SetVisiblity("lblAWBNo", "AWBNo", "RowAWBNo"));
                LstPickerId.Add(new SetVisiblity("lblManifestNo", "ManifestNo", "RowManifestNo"));
                LstPickerId.Add(new SetVisiblity("lblConsignmentNo", "ConsignmentNo", "RowConsigno"));
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Navigates to history.
        /// </summary>
        public async Task NavigateToHistory()
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // The last page on the navigation stack is cast to LandingPage. An empty stack
                // yields null and does nothing, while a page of another type makes the cast throw
                // into the catch.
                var landingPage = (LandingPage)Navigation.NavigationStack.LastOrDefault();
                if (landingPage != null)
                {
                    // History navigation is handed to the landing page's command, with no
                    // parameter.
                    landingPage.NavigateHistoryCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }



        /// <summary>
        /// Handles the SelectedIndexChanged event of the ConsignmentNo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void ConsignmentNo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Unless a reset is in progress, choosing a consignment locks the manifest and AWB
                // pickers and leaves only the consignment picker usable.
                if (OffLoadViewModel.TriggeredBy != "Reset")
                {
                    ManifestNo.IsEnabled = false;
                    AWBNo.IsEnabled = false;
                    ConsignmentNo.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }


        /// <summary>
        /// Handles the SelectedIndexChanged event of the ManifestNo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void ManifestNo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // This handler acts only while no consignment is chosen. A selection that is null
                // or has an empty ToString counts as none.
                if (ConsignmentNo.SelectedItem == null || ConsignmentNo.SelectedItem.ToString() == "")
                {
                    if (OffLoadViewModel.TriggeredBy != "Reset")
                    {
                        // With no consignment chosen, the manifest and AWB pickers are disabled
                        // and the consignment picker is enabled.
                        ManifestNo.IsEnabled = false;

                        ConsignmentNo.IsEnabled = true;

                        AWBNo.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors in this handler go to the local logger instead of the remote
                // insertlogfromMobile call used by the other methods.
                ObjLogger.Log(LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }



        /// <summary>
        /// Handles the SelectedIndexChanged event of the AWBNo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void AWBNo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Both checks must pass: neither a consignment nor a manifest has been chosen. If
                // either picker holds a value, nothing changes.
                if (ConsignmentNo.SelectedItem == null || ConsignmentNo.SelectedItem.ToString() == "")
                {
                    if (ManifestNo.SelectedItem == null || ManifestNo.SelectedItem.ToString() == "")
                    {
                        if (OffLoadViewModel.TriggeredBy != "Reset")
                        {
                            // Under those conditions, and outside a reset, only the manifest
                            // picker stays enabled. The AWB and consignment pickers are disabled.
                            ManifestNo.IsEnabled = true;
                            AWBNo.IsEnabled = false;
                            ConsignmentNo.IsEnabled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
    }
}

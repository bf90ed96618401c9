/*
 * Code-behind for a Xamarin.Forms content view that edits a manifest. It binds a
 * ManifestViewModel, recolors field captions when their Telerik RadEntry or Picker inputs gain or
 * lose focus, and removes consignment rows from a grid. Two lists link each input's ClassId to the
 * name of its caption Label. LoadControlsList fills these lists, and the focus handlers and
 * LoadInitialControlsFocus walk them, finding the Label to recolor through FindByName on
 * CommonGrid. The view model's ResetLables event resets every caption to the unfocused color, and
 * its NavigateToHistory event is passed on to the LandingPage at the top of the navigation stack.
 * Each method catches its own exceptions and logs them rather than rethrowing.
 */
using ValvoLix.Helper;
using ValvoLix.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Manifest : ContentView
    {
        /// <summary>
        /// Read at each use. Application.Current.Properties must hold the user id, otherwise it throws.
        /// </summary>
        static string userid => Application.Current.Properties[ValvoLix.Helper.Constants.App_Prop_UserId].ToString();
        /// <summary>
        /// Runs once when the type initializes. Inside a static field initializer GetCurrentMethod
        /// returns the static constructor, whose DeclaringType is Manifest, so every log line is
        /// tagged with this class name.
        /// </summary>
        static string LogClassName = MethodBase.GetCurrentMethod().DeclaringType.Name.ToString();
        /// <summary>
        /// Used in the catch blocks to send errors to the service log, together with the failing
        /// method's name taken from MethodBase.GetCurrentMethod.
        /// </summary>
        readonly ServiceHelper objSerHpr = new ServiceHelper();
        /// <summary>
        /// Bound only by the parameterless constructor; the overload taking a ManifestViewModel
        /// binds its argument instead.
        /// </summary>
        readonly ValvoLix.ViewModel.ManifestViewModel vm = new ValvoLix.ViewModel.ManifestViewModel();
        public ValvoLix.Helpers.LoggerHelper ObjLogger = new ValvoLix.Helpers.LoggerHelper();
        /// <summary>
        /// Text input mappings: each entry carries a ControlId that is matched against a RadEntry's
        /// ClassId, and a LabelId that names the caption Label.
        /// </summary>
        private List<ValvoLix.Helper.SetVisiblity> LstTextboxId = new List<ValvoLix.Helper.SetVisiblity>();
        /// <summary>
        /// Picker mappings with the same shape as LstTextboxId, matched against Picker ClassIds.
        /// </summary>
        private List<ValvoLix.Helper.SetVisiblity> LstPickerId = new List<ValvoLix.Helper.SetVisiblity>();
        public Manifest()
        {
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Entry, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                InitializeComponent();
                // A manifest number that is non-null, non-empty and not "0" counts as an existing
                // manifest. Both "" and "0" take the else branch, which stamps the current time as
                // pickup time and makes the form editable.
                if(vm.manifest_number !=null && vm.manifest_number != "" && vm.manifest_number != "0")
                {
                    LoadInitialControlsFocus(true);
                }
                else
                {
                    LoadInitialControlsFocus(false);
                    vm.pickup_datetime = DateTime.Now;
                    vm.IsEditable = true;
                }
                // The context is set after the defaults above, so the bound controls first read
                // the filled-in pickup time and IsEditable.
                this.BindingContext = vm;
                // Anonymous handler: every time the view model raises ResetLables, all captions
                // are set back to UnFocusColor.
                vm.ResetLables += delegate
                {
                    LoadInitialControlsFocus(false);
                };
                // The Task returned by NavigateToHistory is discarded here, not awaited.
                vm.NavigateToHistory += delegate
                {
                    NavigateToHistory();
                };
            }
            catch (Exception ex)
            {
                // The error goes to the service log, and the exit log line below still runs.
                objSerHpr.insertlogfromMobile(ValvoLix.Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), ValvoLix.Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Exit, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but it binds the given view model. When
        /// that model already has a manifest number, its pickup time and IsEditable are left
        /// untouched. Unlike the other constructor, it writes no entry or exit log lines.
        /// </summary>
        public Manifest(ManifestViewModel objvm)
        {
            try
            {
                InitializeComponent();
                if (objvm.manifest_number != null && objvm.manifest_number != "" && objvm.manifest_number != "0")
                {
                    LoadInitialControlsFocus(true);
                }
                else
                {
                    LoadInitialControlsFocus(false);
                    objvm.pickup_datetime = DateTime.Now;
                    objvm.IsEditable = true;
                }
                this.BindingContext = objvm;
                objvm.ResetLables += delegate
                {
                    LoadInitialControlsFocus(false);
                };
                objvm.NavigateToHistory += delegate
                {
                    NavigateToHistory();
                };
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(ValvoLix.Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), ValvoLix.Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
        }


        /// <summary>
        /// For each mapping, searches only the direct children of CommonGrid for a control of the
        /// matching type whose ClassId equals the ControlId, and sets the named caption to
        /// UnFocusColor. The inner break ends the search at the first matching control, whether or
        /// not its label was found.
        /// </summary>
        public void LoadInitialControlsFocus(bool DisplayLabels)
        {
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Entry, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Appends the fixed entries on each call. After n calls every mapping appears n
                // times, and its label is recolored n times with the same color.
                LoadControlsList();
                foreach (ValvoLix.Helper.SetVisiblity cont in LstTextboxId)
                {
                    foreach (View Ctl in this.CommonGrid.Children)
                    {
                        var txeBox = Ctl as Telerik.XamarinForms.Input.RadEntry;

                        // The comparison ignores case, so a ClassId of "awbno" matches the
                        // ControlId "AWBNo".
                        if (txeBox != null && string.Equals(txeBox.ClassId, cont.ControlId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // FindByName looks up an x:Name in the XAML namescope. The cast throws
                            // if that name belongs to an element that is not a Label, and the
                            // catch below logs it.
                            Label lbl = (Label)this.CommonGrid.FindByName(cont.LabelId);

                            if (lbl == null)
                            {
                                break;
                            }
                            else
                            {
                                lbl.TextColor = ValvoLix.Helper.Constants.UnFocusColor;
                                break;
                            }
                        }
                    }
                }
                foreach (ValvoLix.Helper.SetVisiblity cont in LstPickerId)
                {
                    foreach (View Ctl in this.CommonGrid.Children)
                    {
                        var txpBox = Ctl as Picker;
                        if (txpBox != null && string.Equals(txpBox.ClassId, cont.ControlId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            Label lbl = (Label)this.CommonGrid.FindByName(cont.LabelId);

                            if (lbl == null)
                            {
                                break;
                            }
                            else
                            {
                                lbl.TextColor = ValvoLix.Helper.Constants.UnFocusColor;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this method sends errors to the local logger instead
                // of the service log.
                ObjLogger.Log(LogClassName, ObjLogger.GetExceptionMessage(ex), ValvoLix.Helper.Constants.Log_Type.Error.ToString(), userid);
            }
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Exit, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
        }
        /// <summary>
        /// Wired as a RadEntry focus handler. It finds the first mapping whose ControlId matches
        /// the sender's ClassId and paints that caption in FocusColor. The lists are filled on
        /// first use if they are still empty.
        /// </summary>
        void Textbox_Focused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Entry, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);

            try
            {
                string visibleControlID = string.Empty;
                string RowVisibleID = string.Empty;

                Telerik.XamarinForms.Input.RadEntry txtControl = sender as Telerik.XamarinForms.Input.RadEntry;
                string controlText = txtControl.Text;

                if (LstTextboxId.Count <= 0)
                {
                    LoadControlsList();
                }

                foreach (ValvoLix.Helper.SetVisiblity cont in LstTextboxId)
                {

                    string classId = txtControl.ClassId.ToString();
                    if (txtControl != null && string.Equals(classId, cont.ControlId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        visibleControlID = cont.ControlId;
                        RowVisibleID = cont.RowId;
                        // If no element has this name, lbl is null and the color assignment
                        // throws; the catch logs it and the caption keeps its current color.
                        Label lbl = (Label)this.CommonGrid.FindByName(cont.LabelId);
                        lbl.TextColor = ValvoLix.Helper.Constants.FocusColor;
                        // Stops at the first matching mapping, so duplicate entries added by
                        // repeated list loading are not visited.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(ValvoLix.Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), ValvoLix.Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Exit, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Counterpart of Textbox_Focused: when the entry loses focus, its caption goes back to
        /// UnFocusColor. The caption is reset whether or not the entry holds text.
        /// </summary>
        void Textbox_Unfocused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Entry, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);

            try
            {
                string visibleControlID = string.Empty;
                string RowVisibleID = string.Empty;

                Telerik.XamarinForms.Input.RadEntry txtControl = sender as Telerik.XamarinForms.Input.RadEntry;
                string controlText = txtControl.Text;

                if (LstTextboxId.Count <= 0)
                {
                    LoadControlsList();
                }

                foreach (ValvoLix.Helper.SetVisiblity cont in LstTextboxId)
                {
                    string classId = txtControl.ClassId.ToString();

                    if (txtControl != null && string.Equals(classId, cont.ControlId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        visibleControlID = cont.ControlId;
                        RowVisibleID = cont.RowId;

                        if (txtControl.Text == null || txtControl.Text == string.Empty)
                        {
                        }
                        // Same lookup as on focus. A missing label name throws here as well and is
                        // logged by the catch.
                        Label lbl = (Label)this.CommonGrid.FindByName(cont.LabelId);
                        lbl.TextColor = ValvoLix.Helper.Constants.UnFocusColor;
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(ValvoLix.Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), ValvoLix.Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Exit, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Same lookup as Textbox_Focused, but it scans LstPickerId for Picker senders and paints
        /// the caption FocusColor.
        /// </summary>
        void Picker_Focused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Entry, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);

            try
            {
                string visibleControlID = string.Empty;
                string RowVisibleID = string.Empty;

                Picker txtControl = sender as Picker;

                // Only the picker list is checked here. LoadControlsList fills both lists, though,
                // so this call also appends to the text box list.
                if (LstPickerId.Count <= 0)
                {
                    LoadControlsList();
                }

                foreach (ValvoLix.Helper.SetVisiblity cont in LstPickerId)
                {

                    string classId = txtControl.ClassId.ToString();
                    if (txtControl != null && string.Equals(classId, cont.ControlId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        visibleControlID = cont.ControlId;
                        RowVisibleID = cont.RowId;
                        Label lbl = (Label)this.CommonGrid.FindByName(cont.LabelId);
                        lbl.TextColor = ValvoLix.Helper.Constants.FocusColor;

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(ValvoLix.Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), ValvoLix.Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Exit, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// When the picker loses focus, its caption goes back to UnFocusColor. The color is reset
        /// whether or not an item is selected.
        /// </summary>
        void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Entry, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                string visibleControlID = string.Empty;
                string RowVisibleID = string.Empty;

                Picker txtControl = sender as Picker;

                if (LstPickerId.Count <= 0)
                {
                    LoadControlsList();
                }

                foreach (ValvoLix.Helper.SetVisiblity cont in LstPickerId)
                {
                    string classId = txtControl.ClassId.ToString();

                    if (txtControl != null && string.Equals(classId, cont.ControlId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        visibleControlID = cont.ControlId;
                        RowVisibleID = cont.RowId;

                        // SelectedItem is compared as text, so an item whose ToString is empty
                        // falls in the same case as no selection.
                        if (txtControl.SelectedItem == null || txtControl.SelectedItem.ToString() == string.Empty)
                        {
                        }
                        Label lbl = (Label)this.CommonGrid.FindByName(cont.LabelId);
                        lbl.TextColor = ValvoLix.Helper.Constants.UnFocusColor;

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(ValvoLix.Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), ValvoLix.Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }

            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Exit, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
        }

        //initialize controls
        private void LoadControlsList()
        {
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Entry, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // Each call adds three text entries, then four picker entries, then the remarks
                // entry, so both lists grow by four entries per call.
                LstTextboxId.Add(new ValvoLix.Helper.SetVisiblity("lblAWBNo", "AWBNo", "RowAWBNo"));
                LstTextboxId.Add(new ValvoLix.Helper.SetVisiblity("lblNoofpieces", "Noofpieces", "RowNoofPcs"));
                LstTextboxId.Add(new ValvoLix.Helper.SetVisiblity("lblChargeableweight", "ChgWeight", "RowChgWt"));

                //picker
                LstPickerId.Add(new ValvoLix.Helper.SetVisiblity("lblOrigin", "Origin", "RowOrigin"));
                LstPickerId.Add(new ValvoLix.Helper.SetVisiblity("lblModeoftransport", "Modeoftransport", "RowTransport"));
                LstPickerId.Add(new ValvoLix.Helper.SetVisiblity("lblDestination", "Destination", "RowDestination"));
                LstPickerId.Add(new ValvoLix.Helper.SetVisiblity("lblConsignmentNo", "ConsignmentNo", "RowConsigno"));
                // Remarks is added to the text box list even though it comes after the picker
                // entries, so its caption follows RadEntry focus events.
                LstTextboxId.Add(new ValvoLix.Helper.SetVisiblity("lblRemarks", "Remarks", "RowRemarks"));
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(ValvoLix.Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), ValvoLix.Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Exit, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
        }


        /// <summary>
        /// Takes the last page on this view's navigation stack as the LandingPage and runs its
        /// NavigateHistoryCommand with a null parameter. An empty stack gives null and nothing
        /// runs; a top page of another type makes the cast throw into the catch. The method
        /// contains no await, so it completes synchronously.
        /// </summary>
        public async Task NavigateToHistory()
        {
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Entry, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                ValvoLix.Views.LandingPage view = (ValvoLix.Views.LandingPage)Navigation.NavigationStack.LastOrDefault();
                if (view != null)
                {
                    view.NavigateHistoryCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(ValvoLix.Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), ValvoLix.Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Exit, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
        }

        /// <summary>
        /// Removes the selected consignment row from grdData and subtracts its pieces and weight
        /// from the NoOfPieces and ChgWeight totals. It then returns the consignment number to
        /// pckConsg's items so the number can be picked again. With no row selected it shows an
        /// alert and changes nothing.
        /// </summary>
        private void RemoveConsig_Clicked(object sender, EventArgs e)
        {
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Entry, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
            try
            {
                object Selectitem = grdData.SelectedItem;

                if (Selectitem != null)
                {
                    // The cast expects ItemsSource to be an ObservableCollection<ConsigGrid>. Any
                    // other collection type throws, and the catch logs it.
                    var ds = (System.Collections.ObjectModel.ObservableCollection<ConsigGrid>)grdData.ItemsSource;
                    if (ds != null)
                    {
                        ConsigGrid obConsig = (ConsigGrid)Selectitem;

                        // Every row that shares the selected ConsignmentNumber is subtracted from
                        // the totals, while the Remove call below drops only one matching row.
                        foreach (var item in ds)
                        {
                            if (obConsig.ConsignmentNumber == item.ConsignmentNumber)
                            {
                                //minusing no of pieces
                                if (NoOfPieces.Text != null && NoOfPieces.Text != "")
                                {
                                    if (item.NoofPieces != null)
                                    {
                                        // Example: a total of "10" and a row with 3 pieces gives
                                        // "7". Text that is not an integer makes Convert.ToInt32
                                        // throw, and the catch logs it with no row removed.
                                        NoOfPieces.Text = (Convert.ToInt32(NoOfPieces.Text) - item.NoofPieces).ToString();
                                    }
                                }
                                //minusing weight
                                if (ChgWeight.Text != null && ChgWeight.Text != "")
                                {
                                    if (item.Weight != null)
                                    {
                                        // Example: a total of "12.5" and a weight of 2.25 gives
                                        // "10.25". Convert.ToDecimal parses using the current
                                        // culture, so text in another number format throws into
                                        // the catch.
                                        ChgWeight.Text = (Convert.ToDecimal(ChgWeight.Text) - Convert.ToDecimal(item.Weight)).ToString();
                                    }
                                }
                            }
                        }
                        // The removal happens after the loop because changing the collection while
                        // foreach enumerates it would throw.
                        ds.Remove(obConsig);
                        grdData.ItemsSource = ds;

                        //Addingn back thin pikerlist

                        ObservableCollection<string> _items = (ObservableCollection<string>)pckConsg.ItemsSource;
                        // If the picker has no items yet, a new collection is created to hold the
                        // returned number. A source that is not an ObservableCollection<string>
                        // makes the cast above throw.
                        if (_items == null)
                        {
                            _items = new ObservableCollection<string>();
                        }

                        _items.Add(obConsig.ConsignmentNumber);
                        pckConsg.ItemsSource = _items;
                    }
                    // Clearing the selection means a second click, without a new selection, shows
                    // the alert instead of subtracting again.
                    grdData.SelectedItem = null;
                }
                else
                {
                    // The Task from DisplayAlert is not awaited, so the handler goes straight on
                    // to its exit log line.
                    Application.Current.MainPage.DisplayAlert("Info", "Please select consignment", "OK");
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(ValvoLix.Helper.Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), ValvoLix.Helper.Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, ValvoLix.Helper.Constants.LogKeyWord_Exit, ValvoLix.Helper.Constants.Log_Type.Info.ToString(), userid);
        }
    }
}

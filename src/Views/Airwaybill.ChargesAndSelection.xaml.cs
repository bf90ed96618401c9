/*
 * Computes the charge fields of the airway bill and reacts to picker changes, all through the
 * AirwaybillViewModel held in BindingContext. calculatetotalcharge reads the view model's numeric
 * text fields and picks a pricing path from typedesc. It writes the results back into the same
 * object: basic_amount and total_charge, plus rate, other_charges and airway_charge on the direct
 * path. The type picker handler shows or hides the other-charges and discount rows, then resets
 * the view model, using the shared suppressTypeChange flag to skip the selection event it may
 * cause itself. Every method logs entry and exit and sends caught exceptions to the server log
 * instead of rethrowing.
 */
using ValvoLix.Helper;
using ValvoLix.Helpers;
using ValvoLix.ViewModel;
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvoLix.Views
{
    public partial class Airwaybill : ContentView
    {
        public void calculatetotalcharge()
        {
            // Used when a tariff value is missing or not positive, so a charge still gets a
            // nonzero rate.
            int fallbackRate = 1;
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                var viewobjct = ((AirwaybillViewModel)this.BindingContext);
                // typedesc is compared in lower case, so "Console" and "CONSOLE" both take this
                // path. Any other value, or null, leaves every field unchanged.
                if ((viewobjct.typedesc) != null && viewobjct.typedesc.ToLower() == "console")
                {
                    // Empty, null and "0" all count as no airway charge; any other text must parse
                    // as a number or the catch block handles the exception.
                    double airchrg = (((viewobjct.airway_charge) != null) && ((viewobjct.airway_charge) != "") && ((viewobjct.airway_charge) != "0") ? Convert.ToDouble(viewobjct.airway_charge) : 0);
                    double rat = (viewobjct.rate != null ? Convert.ToDouble(viewobjct.rate) : 0);
                    double act_wit = (viewobjct.actual_weight != null && viewobjct.actual_weight != "" ? Convert.ToDouble(viewobjct.actual_weight) : 0);
                    double prerat = (rat + airchrg);
                    // The airway charge enters twice, once inside prerat and once more here,
                    // before 18% is added. For example, rate 10 and airway charge 5 give prerat 15
                    // and 15 + 5 + 2.7 = 22.70 per weight unit.
                    string totprerat = Math.Round(Convert.ToDecimal(prerat + airchrg + (prerat * 0.18)), 2).ToString();
                    // The console basic amount is rate times actual weight only, with no minimum
                    // and no discount.
                    viewobjct.basic_amount = Math.Round(Convert.ToDecimal(rat * act_wit), 2).ToString();
                    // Cleared first so that an empty actual weight leaves the total blank rather
                    // than a stale value.
                    viewobjct.total_charge = "";
                    if (!string.IsNullOrEmpty(totprerat) && !string.IsNullOrEmpty(viewobjct.actual_weight))
                        viewobjct.total_charge = Math.Round(Convert.ToDecimal(totprerat) * Convert.ToDecimal(viewobjct.actual_weight), 2).ToString();
                }
                else if ((viewobjct.typedesc) != null && viewobjct.typedesc.ToLower() == "direct")
                {
                    double actwht = ((viewobjct.actual_weight) != null && (viewobjct.actual_weight) != "" ? Convert.ToDouble(viewobjct.actual_weight) : 0);
                    double chgwht = ((viewobjct.chargeable_weight) != null && (viewobjct.chargeable_weight) != "" ? Convert.ToDouble(viewobjct.chargeable_weight) : 0);
                    // The heavier of actual and chargeable weight sets both the tariff slab and
                    // every per-weight charge below.
                    double wit = actwht > chgwht ? actwht : chgwht;
                    // With no tariff rows, nothing is recalculated on the direct path; only row 0
                    // of the tariff list is ever read.
                    if (viewobjct.DirectTarrifData != null && viewobjct.DirectTarrifData.Count > 0)
                    {
                        decimal? deftraf = fallbackRate;
                        // Slab boundaries are inclusive on the upper end: 45 uses n, 45.5 to 100
                        // uses C_45, up to 250 uses C_100, up to 500 uses C_250, and above that
                        // C_500.
                        if (wit <= 45)
                        {
                            deftraf = viewobjct.DirectTarrifData[0].n;
                        }
                        else if (wit <= 100)
                        {
                            deftraf = viewobjct.DirectTarrifData[0].C_45;
                        }
                        else if (wit <= 250)
                        {
                            deftraf = viewobjct.DirectTarrifData[0].C_100;
                        }
                        else if (wit <= 500)
                        {
                            deftraf = viewobjct.DirectTarrifData[0].C_250;
                        }
                        else if (wit > 500)
                        {
                            deftraf = viewobjct.DirectTarrifData[0].C_500;
                        }
                        // A zero or negative slab rate shows as 1. A null slab rate stays null
                        // here, because comparing null with 0 is false.
                        viewobjct.rate = deftraf <= 0 ? fallbackRate : deftraf;

                        // Up to 100 the other and airway charges are flat minimums; above 100 they
                        // are per-weight amounts. For example, 120 with 2 per unit gives 240.
                        if (wit <= 100)
                        {
                            viewobjct.other_charges = (viewobjct.DirectTarrifData[0].OtherChargesMinimum == null ? "0" : viewobjct.DirectTarrifData[0].OtherChargesMinimum.ToString());
                            viewobjct.airway_charge = (viewobjct.DirectTarrifData[0].AirlineBillChargeMinimum == null ? "0" : viewobjct.DirectTarrifData[0].AirlineBillChargeMinimum.ToString());
                        }
                        else if (wit > 100)
                        {
                            decimal? otr = (viewobjct.DirectTarrifData[0].OtherChargesAbove100 != null ? viewobjct.DirectTarrifData[0].OtherChargesAbove100 : fallbackRate);
                            viewobjct.other_charges = (wit * Convert.ToDouble(otr)).ToString();
                            decimal? airchr = (viewobjct.DirectTarrifData[0].AirlineBillChargeAbove100 != null ? viewobjct.DirectTarrifData[0].AirlineBillChargeAbove100 : fallbackRate);
                            viewobjct.airway_charge = (wit * Convert.ToDouble(airchr)).ToString();
                        }
                        // The basic amount is the larger of weight times slab rate and the tariff
                        // minimum. For example, 120 × 50 = 6000 against a minimum of 7000 gives
                        // 7000. This product uses the slab value itself, not the rate shown after
                        // the fallback.
                        if ((wit * Convert.ToDouble(deftraf)) >= Convert.ToDouble(viewobjct.DirectTarrifData[0].min))
                        {
                            viewobjct.basic_amount = (wit * Convert.ToDouble(deftraf)).ToString();
                        }
                        else
                        {
                            viewobjct.basic_amount = viewobjct.DirectTarrifData[0].min.ToString();
                        }
                        double discc = 0;
                        // A discount of "0", even with surrounding spaces, is skipped. Other text
                        // must parse as a number.
                        if (viewobjct.discount != null && (viewobjct.discount) != "" && (viewobjct.discount).Trim() != "0")
                            discc = Convert.ToDouble(viewobjct.discount);
                        var basicchg = viewobjct.basic_amount != null ? Convert.ToDouble(viewobjct.basic_amount) : 0;
                        var otrrchg = ((viewobjct.other_charges) != null && (viewobjct.other_charges) != "" ? Convert.ToDouble(viewobjct.other_charges) : 0);
                        var airchg = ((viewobjct.airway_charge) != null && (viewobjct.airway_charge) != "" ? Convert.ToDouble(viewobjct.airway_charge) : 0);
                        // The discount is not part of this test; if basic, other and airway
                        // charges are all zero or less, the total is "0" regardless of discount.
                        if ((basicchg) > 0 || (otrrchg) > 0 || (airchg) > 0)
                        {
                            var totalchrge = (basicchg + otrrchg + airchg - discc);
                            // The discount comes off the sum of basic, other and airway charges; 18%
                            // tax is added and rounded to 2 places. For example, a sum of 100 gives
                            // 118.00.
                            string totalchargee = Math.Round(Convert.ToDecimal(totalchrge + totalchrge * 0.18), 2).ToString();
                            viewobjct.total_charge = totalchargee;
                        }
                        else {
                            viewobjct.total_charge = "0"; }
                    }
                }
                // The updated view model is assigned back as the binding context.
                this.BindingContext = viewobjct;
            }
            catch (Exception ex)
            {
                // Conversion errors from non-numeric text land here. Fields written before the
                // failing line keep their new values, and the exit log below still runs.
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        void ConsoleDirect_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // The type picker reacts only for users who are not the receiving person. A
                // missing user-type property throws and is logged by the catch block.
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_ReceivingPerson)
                {
                    {
                        // When the flag is already set, this call was raised while a reset was
                        // running. It only clears the flag and does nothing else.
                        if (!suppressTypeChange)
                        {
                            var pkr = (Picker)sender;
                            if (pkr.SelectedItem != null)
                            {
                                if ((pkr.SelectedItem).ToString().ToLower() == "console")
                                {
                                    // Console pricing uses neither other charges nor discount, so
                                    // their rows are hidden.
                                    stkrowothercharges.IsVisible = false;
                                    stkrowdiscount.IsVisible = false;
                                }
                                else {
                                    stkrowothercharges.IsVisible = true;
                                    stkrowdiscount.IsVisible = true;
                                }
                                // The flag is raised around ResetByconsole so that a selection
                                // change made by the reset does not run this handler's logic
                                // again.
                                suppressTypeChange = true;
                                ((AirwaybillViewModel)this.BindingContext).ResetByconsole();
                                suppressTypeChange = false;
                            }
                        }
                        else {
                            suppressTypeChange = false;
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

        void Origin_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_ReceivingPerson)
                {

                    var selitm = Origin.SelectedItem;
                    // Scans the grid for the first picker whose ClassId equals "Origin", ignoring
                    // case, and stops once it is found.
                    foreach (var view in CommonGrid.Children)
                    {
                        if (view is Picker pkr)
                        {
                            if (String.Equals(pkr.ClassId, "Origin", StringComparison.InvariantCultureIgnoreCase))
                            {
                                RowDefinition rD20 = CommonGrid.FindByName<RowDefinition>("Row20");
                                var lbl = (Label)CommonGrid.FindByName("lblOrigin");
                                if (lbl != null)
                                    lbl.TextColor = Constants.UnFocusColor;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    RowDefinition rD20 = CommonGrid.FindByName<RowDefinition>("Row20");
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }

        void Destination_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Entry, Constants.Log_Type.Info.ToString(), userid);
            try
            {
                // The same user-type check as the other handlers gates this logic.
                if (Application.Current.Properties[Constants.App_Prop_UserType].ToString() != Constants.ModuleNm_ReceivingPerson)
                {
                    var selitm = Origin.SelectedItem;
                    foreach (var view in CommonGrid.Children)
                    {
                        if (view is Picker pkr)
                        {
                            // Matches the destination picker by ClassId, ignoring case, and
                            // handles only the first match.
                            if (String.Equals(pkr.ClassId, "Destination", StringComparison.InvariantCultureIgnoreCase))
                            {
                                RowDefinition rD20 = CommonGrid.FindByName<RowDefinition>("Row22");
                                var lbl = (Label)CommonGrid.FindByName("lblDestination");
                                // Restores the destination label's unfocused colour; if no label
                                // named "lblDestination" exists, the lookup yields null and the
                                // colour is left alone.
                                if (lbl != null)
                                    lbl.TextColor = Constants.UnFocusColor;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    RowDefinition rD20 = CommonGrid.FindByName<RowDefinition>("Row22");
                }
            }
            catch (Exception ex)
            {
                objSerHpr.insertlogfromMobile(Constants.App_Log, LogClassName, ObjLogger.GetExceptionMessage(ex), Constants.Log_Type.Error.ToString(), userid, MethodBase.GetCurrentMethod().Name);
            }
            // Runs after both success and a caught exception, so entry and exit logs always pair
            // up.
            ObjLogger.Log(LogClassName, Constants.LogKeyWord_Exit, Constants.Log_Type.Info.ToString(), userid);
        }
    }
}

#region using statements

using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Globalization;

using sldtoolboxdata;

#endregion

namespace sldtoolboxdata
{
    /// <summary>
    /// The RuleList class is just what it sounds like - a list of
    /// RuleDef objects that specify the available rules for populating
    /// a Toolbox fastener data table.  
    /// </summary>
    public class RulesList: IEnumerable
    {
        #region member variables

        /// <summary>
        /// The list of rules
        /// </summary>
        List<RuleDefBase> _rules_list;

        /// <summary>
        /// List of rules that have a layout that we consider special.
        /// </summary>
        List<string> _specialLengthRuleUI_list;

        /// <summary>
        /// The toolbox file the rules were built from; its component type, part numbers, custom
        /// property values and custom config names steer the solving below.
        /// </summary>
        ToolboxFile iToolboxItem;

        /// <summary>
        /// Starts as eRestoreSome; the SolveFor methods force it back to eRestoreSome before
        /// solving, so only a caller of SolveAllRules or RestoreAllRules sees any other mode.
        /// </summary>
        private RestoreMode_e iRestoreMode = RestoreMode_e.eRestoreSome;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of a RuleList object.  A rule is created for each
        /// row of the "config" table of the toolbox file.
        /// </summary>
        /// <param name="tFile">the toolbox file that holds the config table</param>
        /// <param name="theSolver">the solver used by the rules</param>
        public RulesList(ToolboxFile tFile, ToolboxSolver theSolver) 
        {
            // Stored before any rule is added, because the column and custom property steps that
            // follow read from it.
            iToolboxItem = tFile;

            // One RuleDef per config table row, in row order; Add skips a row whose RuleId is
            // already present, so the first row with a given id wins.
            foreach (DataRow drMyItemData in tFile.ItemDataSet.Tables["config"].Rows)
            {
                Add(new RuleDef(drMyItemData, this, theSolver));
            }

           
            // Runs while the list holds only RuleDef objects from the config table; it casts every
            // entry to RuleDef, so it has to come before the custom property rules are inserted.
            SetupSpecialLengthUI();

            // Custom property rules are inserted by RuleId position, so they land among the table
            // rules rather than at the end.
            iAddCustomPropertyRules(tFile.CustomPropertyDefinitions, theSolver);

            // Column numbers are handed out last, once the list holds every rule in its final
            // order.
            iInitColumns();
        }

        #endregion

        #region methods
        /// <summary>
        /// note: these indexes must match the columns in the toolbox configurations table
        /// </summary>
        private void iInitColumns()
        {
            // Column numbers are dense and follow list order: the first shown rule gets 0, the
            // next 1, and so on, skipping rules that are not shown.
            int iCol = 0;

            foreach (RuleDefBase rr in _rules_list)
            {
                if (rr.ShowInConfigTable)
                {
                    // A custom property rule takes a column only when both tests pass: an Edit
                    // rule only if it has no definition or is a single config property (not
                    // NewCfgPerValue, AddAsCfgProperty set), and a StringCombo rule only if it has
                    // no definition or one of NewCfgPerValue, AddAsCfgProperty or ShowInPropMgr is
                    // set. Other display types always pass.
                    if (rr is RuleDefCustomProperty)
                    {
                        RuleDefCustomProperty rrc = rr as RuleDefCustomProperty;

                        if ((rrc.DisplayType != RuleDisplayTypeEnum.Edit ||
                            rrc.CustomPropertyDefinition == null ||
                            (rrc.CustomPropertyDefinition.NewCfgPerValue == false &&
                            rrc.CustomPropertyDefinition.AddAsCfgProperty == true))
                            &&
                            (rrc.DisplayType != RuleDisplayTypeEnum.StringCombo ||
                              rrc.CustomPropertyDefinition == null ||
                              rrc.CustomPropertyDefinition.NewCfgPerValue == true ||
                              rrc.CustomPropertyDefinition.AddAsCfgProperty == true ||
                              rrc.CustomPropertyDefinition.ShowInPropMgr == true)
                            )
                        {
                            // Rules that fail the test keep whatever ColumnNumber they had; only
                            // passing rules use up an index.
                            rr.ColumnNumber = iCol++;
                        }
                    }
                    else
                    {
                        rr.ColumnNumber = iCol++;
                    }
                }
            }
        }

        /// <summary>
        /// Method used to resolve (i.e. solve) an entire rule list
        /// </summary>
        /// <param name="nAfterRuleID">If positive, this is the ruleID
        /// after which all rules in the list will be solved.  This
        /// parameter is almost always 0, unless you are wanting to
        /// reset one value back to its default value.</param>
        /// <param name="sErrorMessage">any errors will be output via
        /// this param</param>
        /// <returns></returns>
        public ErrorEnums RestoreAllRules(int nAfterRuleID,
            string sGridValues,
            ref string sErrorMessage)
        {
            // With an empty list, or when no rule id exceeds nAfterRuleID, the result is eOk.
            ErrorEnums err = ErrorEnums.eOk;

            GridValues gvGridValues = null;

            // A null or empty grid string leaves gv null, so every rule solves with a null default
            // value.
            if (!string.IsNullOrEmpty(sGridValues))
            {
                gvGridValues = new GridValues(sGridValues);
            }

            // Rules are solved in list order, so each rule sees the values already solved for the
            // rules before it.
            foreach (RuleDefBase rule in _rules_list)
            {
                if (rule.RuleId > nAfterRuleID)
                {
                    // The first failing rule stops the loop; later rules keep their earlier values
                    // and the error is returned.
                    err = rule.Solve(ref sErrorMessage, iGetSolveValueMethod(rule), iGetDefaultValue(gvGridValues, rule), true);
                    if (err != ErrorEnums.eOk)
                        break;
                }
            }

            // Runs even after a failure. Unlike SolveAllRules, the part number comment is not
            // refreshed here.
            iUpdateCustomPropertyRuleValues(nAfterRuleID);

            return err;
        }

        /// <summary>
        /// Same solve loop as RestoreAllRules, and afterwards also refreshes the comment rule (998)
        /// from the matching part number before updating custom property values.
        /// </summary>
        public ErrorEnums SolveAllRules(int nAfterRuleID, 
            string sGridValues, 
            ref string sErrorMessage)
        {
            ErrorEnums err = ErrorEnums.eOk;

            GridValues gvGridValues = null;

            if (!string.IsNullOrEmpty(sGridValues))
            {
                gvGridValues = new GridValues(sGridValues);
            }

            foreach (RuleDefBase rule in _rules_list)
            {
                if (rule.RuleId > nAfterRuleID)
                {
                    err = rule.Solve(ref sErrorMessage, iGetSolveValueMethod(rule), iGetDefaultValue(gvGridValues, rule), true);
                    if (err != ErrorEnums.eOk)
                        break;
                }
            }

            // Order matters: the comment is looked up from the config name (rule 999) that the
            // loop has just solved.
            iUpdateCommentValue();
            iUpdateCustomPropertyRuleValues(nAfterRuleID);

            return err;
        }

        /// <summary>
        /// Returns null when no grid values were given, which Solve receives as "no default".
        /// </summary>
        private string iGetDefaultValue(GridValues gv, RuleDefBase rdb)
        {
            if (gv == null) return null;

           return gv.ItemValue(rdb);
        }

        private SolveValueMethod iGetSolveValueMethod(RuleDefBase rdb)
        {
            // In eRestoreSome mode rules 999, 312, 313 and 314 are solved with no stored value at
            // all.
            if (this.iRestoreMode == RestoreMode_e.eRestoreSome)
            {
                if (rdb.RuleId == 999) return SolveValueMethod.eUseNone;
                if (rdb.RuleId == 312) return SolveValueMethod.eUseNone;
                if (rdb.RuleId == 313) return SolveValueMethod.eUseNone;
                if (rdb.RuleId == 314) return SolveValueMethod.eUseNone;
            }

            // Text custom properties that create a new configuration per value keep their old
            // value; every other rule falls back to its default.
            if (this.iRestoreMode == RestoreMode_e.eRestoreSome)
            {
                if (rdb is RuleDefCustomProperty)
                {
                    RuleDefCustomProperty rrc = rdb as RuleDefCustomProperty;

                    if (rrc.CustomPropertyDefinition != null)
                    {
                        if (rrc.CustomPropertyDefinition.Type == CustomPropertyType.eInput)
                        {
                            if (rrc.CustomPropertyDefinition.NewCfgPerValue == true)
                            {
                                return SolveValueMethod.eUseOldValue;
                            }
                        }
                    }
                }
            }

            return SolveValueMethod.eUseDefaultValue;
        }

        /// <summary>
        /// Solve the list for a particular size. 
        /// The rule list must have a size parameter.
        /// </summary>
        /// <param name="sSize">Size parameter</param>
        /// <param name="sGridValues">Grid values used as defaults</param>
        /// <returns>ErrorEnums eOk on success, ErrorEnums eSizeNotFound on error</returns>
        public ErrorEnums SolveForSize(string sSize,
            string sGridValues)
        {
            // Stays eSizeNotFound when the list has neither a size nor a base size rule.
            ErrorEnums err = ErrorEnums.eSizeNotFound;
            RestoreMode = RestoreMode_e.eRestoreSome;

            // A size parameter is preferred; a base size is used only when no size rule exists.
            RuleDef sizeRule = this.FindByParameterType(ParameterType.eSize);
            if (null == sizeRule)
                sizeRule = this.FindByParameterType(ParameterType.eBaseSize);

            string sErrorMessage = string.Empty;

            if (null != sizeRule)
            {
                // Solving from 0 puts every rule, the controller included, at its starting value
                // before the search begins.
                err = this.SolveAllRules(0,
                    string.Empty,
                    ref sErrorMessage);
                if (err == ErrorEnums.eOk)
                {
                    // Steps the controller through its values until the size rule matches sSize,
                    // compared without regard to case. After each step the rules after the
                    // controller are solved again, so a size that a later rule carries is found.
                    do
                    {
                        if (string.Compare(sizeRule.CurrentValue, sSize, true) == 0)
                        {
                            // found the size... all we need to do now is solve the other
                            // rules
                            return this.SolveAllRules(sizeRule.RuleId,
                                sGridValues,
                                ref sErrorMessage);
                        }
                    } while (this.IncrementController() &&
                        this.SolveAllRules(this.GetControllerID(), string.Empty, ref sErrorMessage) == ErrorEnums.eOk);
                    // The controller ran past its last value without a match.
                    return ErrorEnums.eSizeNotFound;
                }
            }

            return err;
        }
        public ErrorEnums SolveForSizeAndLength(string sSize,
            double nLength,
            bool bGreaterLengthNeeded,
            string sGridValues)
        {
            ErrorEnums err = ErrorEnums.eSizeNotFound;

            // Size is picked first and then length; the length search moves only the length rule,
            // so it starts from the size already chosen.
            err = SolveForSize(sSize,
                sGridValues);
            // A failed size search skips the length search and returns the size error.
            if (err == ErrorEnums.eOk)
                err = SolveForLength(nLength, bGreaterLengthNeeded, sGridValues);

            return err;
        }
        // 2nd functions for framework access
        public ErrorEnums SolveForLength(double nLength,
            bool bGreaterLengthNeeded,
            string sGridValues)
        {
            RestoreMode = RestoreMode_e.eRestoreSome;

            // Pins use the pin length parameter; every other component type uses the bolt length.
            // A rule flagged LengthParameter is the fallback.
            ParameterType pType = ParameterType.eBoltLength;
            if (this.iToolboxItem.ComponentType == ToolboxComponentType.Pin)
                pType = ParameterType.ePinLength;

            RuleDef lengthParam = this.FindByParameterType(pType);

            if (lengthParam == null)
                lengthParam = this.GetLengthParameter();

            // This starting value is overwritten from the rule once a length rule exists; it is
            // not used otherwise.
            double nComparingLength = 999.99;

            if (bGreaterLengthNeeded)
                nComparingLength = 0;

            string sErrorMessage = string.Empty;

            // Lengths are stored with invariant-style decimals, so they are parsed with en-US
            // formatting whatever the machine's culture. For example "12.5" reads as 12.5 even
            // under a comma-decimal locale.
            CultureInfo ci = new CultureInfo("en-US");

            this.iRestoreMode = RestoreMode_e.eRestoreSome;

            if (null != lengthParam)
            {
                // Throws FormatException when the current value is not a number; nothing here
                // catches it.
                nComparingLength = Double.Parse(lengthParam.CurrentValue, ci.NumberFormat);

                // first move down to the first length (use this if it is close enough to the desired length).
                while (nComparingLength > nLength)
                {
                    // The first loop steps down toward the first value. It ends at the first
                    // value, on a match within 0.0001, or once the value is no longer above
                    // nLength.
                    if (lengthParam.AtFirstValue ||
                        Math.Abs(nComparingLength - nLength) < 0.0001)
                    {
                        break;
                    }

                    if (lengthParam.MoveToPreviousValue())
                    {
                        nComparingLength = Double.Parse(lengthParam.CurrentValue, ci.NumberFormat);
                    }
                }

                // The second loop homes in on nLength, stopping at once on a match within 0.0001.
                // When bGreaterLengthNeeded is false it stops on the value it reaches from above
                // or below. When it is true it steps up to the first value strictly above nLength,
                // or to the last value.
                while (true)
                {
                    nComparingLength = Double.Parse(lengthParam.CurrentValue, ci.NumberFormat);
                    if (Math.Abs(nComparingLength - nLength) < 0.0001)
                    {
                        break;
                    }

                    if (!bGreaterLengthNeeded)
                    {
                        if (nComparingLength > nLength)
                        {
                            if (lengthParam.AtFirstValue)
                            {
                                // For a structural steel Edit rule with a single value, the exact
                                // positive length requested is written into the rule instead of
                                // picking a listed length.
                                if (lengthParam.DisplayType == RuleDisplayTypeEnum.Edit &&
                                    lengthParam.HasMultipleValues == false &&
                                    this.iToolboxItem.ComponentType == ToolboxComponentType.StructuralSteel &&
                                    ((nLength - 0.0001) > 0))
                                {
                                    // Written with en-US formatting, as the reads above expect.
                                    lengthParam.CurrentValue = Convert.ToString(nLength, ci);
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                                if (!lengthParam.MoveToPreviousValue())
                                    return ErrorEnums.eSizeNotFound;
                            else
                                break;
                        }
                        else
                        {
                            if (lengthParam.AtLastValue)
                            {
                                if (lengthParam.DisplayType == RuleDisplayTypeEnum.Edit &&
                                    lengthParam.HasMultipleValues == false &&
                                    this.iToolboxItem.ComponentType == ToolboxComponentType.StructuralSteel)
                                {
                                    lengthParam.CurrentValue = Convert.ToString(nLength, ci);
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                                if (!lengthParam.MoveToNextValue())
                                    return ErrorEnums.eSizeNotFound;
                        }
                    }
                    else
                    {
                        if (nComparingLength > nLength)
                        {
                            break;
                        }
                        else
                        {
                            if (lengthParam.AtLastValue)
                            {
                                break;
                            }
                            else
                                if (!lengthParam.MoveToNextValue())
                                    return ErrorEnums.eSizeNotFound;
                        }
                    }
                }

                // Rules before the length rule keep their values; only the rules after it are
                // solved again with the grid defaults.
                return this.SolveAllRules(lengthParam.RuleId,
                    sGridValues,
                    ref sErrorMessage);
            }

            // Returns eOk even when no length rule exists, so a missing length is not an error.
            return ErrorEnums.eOk;
        }

        public ErrorEnums SolveForDiameterAndLength(
            double nDiameter,
            double nLength,
            bool bGreaterLengthNeeded, 
            bool bInsideDiameter,
            bool bUseExactFitForDiameter,
            string sGridValues)
        {
            this.RestoreMode = RestoreMode_e.eRestoreSome;

            ErrorEnums err = ErrorEnums.eSizeNotFound;

            err = SolveForDiameter(
                nDiameter,
                bInsideDiameter,
                bUseExactFitForDiameter,
                sGridValues);

            if (err == ErrorEnums.eOk)
            {
                err = SolveForLength(nLength, bGreaterLengthNeeded, sGridValues);
            }

            return err;
        }

        public ErrorEnums SolveForDiameter(double nDiameter,
            bool bInsideDiameter,
            bool bUseExactFitForDiameter,
            string sGridValues)
        {
            // Only bolts and countersunk bolts searched by inside diameter without exact fit use
            // >=; every other inside-diameter search uses >.
            bool bInclusiveCompare = false;  // true is >=, false is >

            bool bExtraExactForOutsideDiameter = false;

            if (bInsideDiameter == true)
            {

                if (this.iToolboxItem.ComponentType == ToolboxComponentType.Bolt ||
                    this.iToolboxItem.ComponentType == ToolboxComponentType.CountersunkBolt)
                {
                    if (bUseExactFitForDiameter == true)
                    {
                        bInclusiveCompare = false;
                    }
                    else
                    {
                        bInclusiveCompare = true;
                    }
                }
            }
            else
            {
                // An outside-diameter search for a washer needs a value strictly larger than
                // nDiameter; a match within 0.0001 does not count.
                if (this.iToolboxItem.ComponentType == ToolboxComponentType.Washer)
                {
                    bExtraExactForOutsideDiameter = true;
                }
            }

            ErrorEnums err = ErrorEnums.eSizeNotFoundForDiameter;
            RestoreMode = RestoreMode_e.eRestoreSome;

            RuleDef diameterParam = null;

            // Outside searches read the body diameter and inside searches read the thread
            // diameter.
            if (!bInsideDiameter)
                diameterParam = (RuleDef)this.FindByParameterType(ParameterType.eDiameterExternal);
            else
                diameterParam = (RuleDef)this.FindByParameterType(ParameterType.eDiameterInternal);

            if (null != diameterParam)
            {
                // we need the original controller so we can reset it after all of the iterations of
                // increments are done.

                RuleDef originalControllerRule = (RuleDef)this.FindById(this.GetControllerID());
                // The controller rule and its id are captured once. Every later solve restarts
                // just after the controller, so the controller's own position is what the loop
                // moves.
                int originalControllerRuleID = this.GetControllerID();
                string sErrorMessage = string.Empty;
                // Starts from a full solve, so the controller sits at its first value.
                err = this.SolveAllRules(0, 
                    string.Empty,
                    ref sErrorMessage);

                int nCount = 0;
                
                CultureInfo ci = new CultureInfo("en-US");
                double nComparingDiameter = 999.99;

                // Each pass reads the diameter for the current controller value, then moves the
                // controller one step and solves again.
                while (err == ErrorEnums.eOk)
                {
                    try
                    {
                        // A diameter that does not parse as a number ends the search as "not
                        // found" instead of throwing.
                        nComparingDiameter = Double.Parse(diameterParam.CurrentValue, ci.NumberFormat);
                    }
                    catch (FormatException)
                    {
                        // return ErrorEnums that indicate that diameter is not found.

                        return ErrorEnums.eSizeNotFoundForDiameter;
                    }
                    catch (InvalidCastException)
                    {
                        // return ErrorEnums that indicate that diameter is not found.

                        return ErrorEnums.eSizeNotFoundForDiameter;
                    }
                    // Outside searches return at the first controller value whose diameter is
                    // large enough, or within 0.0001 for non-washers.
                    if (!bInsideDiameter)
                    {
                        if (bExtraExactForOutsideDiameter)
                        {
                            if (nComparingDiameter > nDiameter &&
                                !(Math.Abs(nComparingDiameter - nDiameter) < 0.0001))
                            {
                                return ErrorEnums.eOk;
                            }
                        }
                        else
                        {
                            if (nComparingDiameter >= nDiameter)
                                return ErrorEnums.eOk;
                            if (Math.Abs(nComparingDiameter - nDiameter) < 0.0001)
                                return ErrorEnums.eOk;
                        }
                    }
                    else if (nCount == 0 && nComparingDiameter >= nDiameter &&
                        (bInclusiveCompare || !(Math.Abs(nComparingDiameter - nDiameter) < 0.0001)))
                    {
                        // default must be greater, we need to find a smaller value besides the default;
                        // a first value equal to it goes on to the match below unless >= is in force.
                        return ErrorEnums.eSizeNotFoundForDiameter;
                    }
                    else
                    {
                      
                        // Inside searches go up until they pass the target, then step the
                        // controller back one value and solve there. For example, with values 4,
                        // 5, 6 and a target of 5.5, reaching 6 steps back to 5.
                        bool bMoveToPreviousValue = false;

                        if (bInclusiveCompare)
                        {
                            if (Math.Abs(nComparingDiameter - nDiameter) < 0.0001)
                            {
                                bMoveToPreviousValue = true;
                            }
                            else if (nComparingDiameter >= nDiameter)
                            {
                                bMoveToPreviousValue = true;
                            }
                        }
                        else
                        {
                            if (Math.Abs(nComparingDiameter - nDiameter) < 0.0001)
                            {
                                return ErrorEnums.eOk;
                            }
                            if (nComparingDiameter > nDiameter)
                            {
                                bMoveToPreviousValue = true;
                            }
                        }
                     
                        if (bMoveToPreviousValue)
                        {
                            if (!originalControllerRule.AtFirstValue)
                            {
                                if (!this.DecrementController())
                                {
                                    return ErrorEnums.eSizeNotFoundForDiameter;
                                }
                            }
                            // Returns the solve result for the value stepped back to, or for the
                            // current value when the controller is already at its first value.
                            return SolveAllRules(originalControllerRuleID,
                                sGridValues,
                                ref sErrorMessage);
                        }

                        // get back to where we were to see the last value.
                        if (originalControllerRule.AtLastValue)
                        {
                            if (nComparingDiameter < nDiameter)
                            {
                                return SolveAllRules(originalControllerRuleID,
                                    sGridValues,
                                    ref sErrorMessage);
                            }
                        }

                    }

                    // Running off the end of the controller's values means no diameter fits.
                    if (!this.IncrementController())
                    {
                        return ErrorEnums.eSizeNotFoundForDiameter;
                    }

                    err = this.SolveAllRules(originalControllerRuleID,
                        sGridValues,
                        ref sErrorMessage);

                    // Counts the steps taken, so the "already too big" test above applies only to
                    // the first value.
                    ++nCount;   
                }
            }
            return err;
        }
      
   


        /// <summary>
        /// The first rule flagged Controller is used; -1 means there is none. Increment and
        /// Decrement below act on that same first rule.
        /// </summary>
        public int GetControllerID()
        {
            foreach (RuleDefBase rd in _rules_list)
            {
                if (rd.Controller == true)
                    return rd.RuleId;
            }

            return -1;
        }
        public bool DecrementController()
        {
            foreach (RuleDefBase  rd in _rules_list)
            {
                if (rd.Controller == true)
                    return rd.MoveToPreviousValue ();
            }

            return false;
        }
        /// <summary>
        /// Returns false when there is no controller or it cannot move further; the size and
        /// diameter searches use that as their end condition.
        /// </summary>
        public bool IncrementController()
        {
            foreach (RuleDefBase rd in _rules_list)
            {
                if (rd.Controller == true)
                    return rd.MoveToNextValue ();
            }

            return false;
        }


        /// <summary>
        /// Method used to resolve the entire list.  
        /// </summary>
        /// <param name="nRuleID">the ruleID that was changed</param>
        /// <param name="sNewValue">the new value of the rule that was
        /// changed</param>
        /// <param name="sErrorMessage">output param that specifies a
        /// message if an error occurs</param>
        /// <returns>An ErrorEnums value that specifies if the rule solve
        /// succeeded or not</returns>
        public ErrorEnums Resolve(int nRuleID, string sNewValue, ref string sErrorMessage)
        {
            ErrorEnums err = ErrorEnums.eOk;

            // Only rules after the changed one are solved again; the rules before it keep their
            // values.
            bool bAllowRuleSetting = false;

            foreach (RuleDefBase rd in _rules_list)
            {
                if (rd.RuleId == nRuleID)
                {
                    // An empty value is refused only when the rule cannot be empty; nothing has
                    // been changed at that point.
                    if (string.IsNullOrEmpty(sNewValue))
                    {
                        if (!rd.CanHaveEmptyValue())
                        {
                            return ErrorEnums.eErrInputEmptyOrInvalid;
                        }
                    }
                    
                    bAllowRuleSetting = true;
                    // Written as given, without solving the changed rule itself.
                    rd.CurrentValue = sNewValue;
                }
                else if (bAllowRuleSetting)
                {
                    // Old values are kept where still valid, so the selections after the change
                    // survive.
                    err = rd.Solve(ref sErrorMessage, SolveValueMethod.eUseOldValue, null, true);
                    if (err != ErrorEnums.eOk)
                        break;
                }
            }

            // Editing the comment rule itself must not be overwritten by the part number comment.
            if (nRuleID != 998)
                iUpdateCommentValue();

            // Passing nRuleID makes that rule's value be stored, while the other custom properties
            // are reloaded.
            iUpdateCustomPropertyRuleValues(nRuleID);

            return err;
        }

        /// <summary>
        /// Like Resolve, but custom property rules after the edit that create a new configuration
        /// per value, or have no definition, are reset to their defaults instead of keeping their
        /// old values.
        /// </summary>
        public ErrorEnums ResolveOnEdit(int nRuleID, 
            string sNewValue,
            ref string sErrorMessage)
        {
            ErrorEnums err = ErrorEnums.eOk;

            bool bAllowRuleSetting = false;

            foreach (RuleDefBase rd in _rules_list)
            {
                if (rd.RuleId == nRuleID)
                {
                    if (string.IsNullOrEmpty(sNewValue))
                    {
                        if (!rd.CanHaveEmptyValue())
                        {
                            return ErrorEnums.eErrInputEmptyOrInvalid;
                        }
                    }

                    bAllowRuleSetting = true;
                    rd.CurrentValue = sNewValue;
                }
                else if (bAllowRuleSetting)
                {
                    if (rd is RuleDefCustomProperty)
                    {
                        RuleDefCustomProperty rrc = rd as RuleDefCustomProperty;
                        if (rrc.CustomPropertyDefinition != null && rrc.CustomPropertyDefinition.NewCfgPerValue == false)
                        {
                            // The result of a custom property solve is not put into err, so it
                            // never stops the loop.
                            rrc.Solve(ref sErrorMessage, SolveValueMethod.eUseOldValue, null, true);
                        }
                        else
                        {
                            rrc.Solve(ref sErrorMessage, SolveValueMethod.eUseDefaultValue, null, true);
                        }
                    }
                    else
                    {
                        err = rd.Solve(ref sErrorMessage, SolveValueMethod.eUseOldValue, null, true);
                    }

                    if (err != ErrorEnums.eOk)
                        break;
                }
            }

            if (nRuleID != 998)
                iUpdateCommentValue();

            iUpdateCustomPropertyRuleValues(nRuleID);

            return err;
        }

        private void iUpdateCommentValue()
        {
            // set the part number comment if needed
            // handle standard fastener part numbering

            if (iToolboxItem.PartNumbers.Count > 0)
            {
                // Rule 999 holds the configuration name that the part number is looked up by.
                RuleDef configRule = FindById(999) as RuleDef;
                if (configRule == null)
                {
                    return;
                }
                if (configRule != null)
                {
                    PartNumber pn = (PartNumber)iToolboxItem.PartNumbers.GetPartNumberByConfigName(configRule.CurrentValue);
                    if (pn != null)
                    {
                        GridValues gv = new GridValues(pn.GridValues);
                        // The comment is read from grid entry "998", the same id as the comment
                        // rule; an empty entry leaves the current comment as it is.
                        string sComment = gv.ItemValue("998");
                        if (!string.IsNullOrEmpty(sComment))
                        {
                            RuleDef commentRule = FindById(998) as RuleDef;
                            if (commentRule != null)
                            {
                                commentRule.CurrentValue = sComment;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For text custom properties that are one value per configuration, this loads values for
        /// every rule except nAfterRuleID and saves the value of nAfterRuleID. Nothing happens when
        /// there is no store or no rule 999.
        /// </summary>
        internal void iUpdateCustomPropertyRuleValues(int nAfterRuleID)
        {
            if (iToolboxItem.Solver.ConfigCustomPropertyValues != null)
            {
                // find the config name
                RuleDef configRule = FindById(999) as RuleDef;
                if (configRule == null)
                {
                    return;
                }
                string sVal = string.Empty;
                string sConfigName = configRule.CurrentValue;
                // When custom config names are allowed, values are read and saved under the
                // custom name if one is set.
                if (iToolboxItem.AllowCustomConfigName == true)
                {
                    string sCustConfigName = iToolboxItem.CustomConfigNames.GetCustomConfigNameByConfigName(sConfigName);
                    if (!string.IsNullOrEmpty(sCustConfigName))
                    {
                        sConfigName = sCustConfigName;
                    }
                }

                foreach (RuleDefBase rdBase in _rules_list)
                {
                    if (rdBase.RuleId != nAfterRuleID)
                    {
                        if (rdBase is RuleDefCustomProperty)
                        {
                            RuleDefCustomProperty rrc = rdBase as RuleDefCustomProperty;

                            if (rrc.CustomPropertyDefinition != null &&
                                rrc.CustomPropertyDefinition.Type == CustomPropertyType.eInput &&
                                 rrc.CustomPropertyDefinition.NewCfgPerValue == false)
                            {
                                // Calculated values are skipped unless they have special syntax;
                                // special syntax keeps the current value instead of resetting it
                                // to the default.
                                if (rrc.IsCalulatedValue() == false ||
                                    rrc.HasSpecialSyntax())
                                {
                                    if (rrc.HasSpecialSyntax() == false)
                                        rrc.CurrentValue = rrc.CustomPropertyDefinition.DefaultValue;

                                    // A missing stored value leaves the default or the current
                                    // value in place.
                                    if (iToolboxItem.Solver.ConfigCustomPropertyValues.
                                        GetConfigCustomPropertyValue(
                                                sConfigName,
                                                rrc.Name,
                                                ref sVal))
                                    {
                                        rrc.CurrentValue = sVal;
                                    }
                                }
                                
                            }
                        }
                    }
                    else
                    {
                        if (rdBase is RuleDefCustomProperty)
                        {
                            RuleDefCustomProperty rrc = rdBase as RuleDefCustomProperty;

                            if (rrc.CustomPropertyDefinition != null &&
                                rrc.CustomPropertyDefinition.Type == CustomPropertyType.eInput &&
                                 rrc.CustomPropertyDefinition.NewCfgPerValue == false &&
                                 rrc.IsCalulatedValue() == false)
                            {
                                iToolboxItem.Solver.ConfigCustomPropertyValues.
                                    SetConfigCustomPropertyValue(
                                    sConfigName,
                                    rrc.Name,
                                    rrc.CurrentValue);

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the position of the first rule with an id of at least ruleId, assuming the list
        /// is sorted by id; with no such rule it is the list length.
        /// </summary>
        internal int FindRuleListIndex(int ruleId)
        {
            int index = 0;
            foreach(RuleDefBase rd in _rules_list)
            {
                if (rd.RuleId < ruleId)
                    index++;
                else
                    break;
            }
            return index;
        }

        private void iAddCustomPropertyRules(CustomPropertyDefinitions cprops, ToolboxSolver solver)
        {
            if (cprops == null || cprops.Items == null)
            {
                return;
            }
            // Each custom property takes the next index, and a choice list with
            // new-config-per-value takes two, so the index stays in step with the rules created.
            int cpruleindex = 0;

            foreach (CustomPropertyDefinition cp in cprops)
            {
                RuleDefCustomProperty rr = new RuleDefCustomProperty(cp, cpruleindex++, this, solver);
                _rules_list.Insert(FindRuleListIndex(rr.RuleId), rr);

                if (cp.NewCfgPerValue == true)
                {
                    if (cp.Type == CustomPropertyType.eChoiceList)
                    {
                        // A second rule built from the first goes with choice lists that create
                        // configurations.
                        rr = new RuleDefCustomProperty(rr, cpruleindex++, solver);
                        _rules_list.Insert(FindRuleListIndex(rr.RuleId), rr);
                    }
                    (FindById(999) as RuleDef).DisplayValueDefinitions.AddCustomPropertySuffix(rr.RuleId);
                }
            }
        }

        /// <summary>
        /// Method used to class all IsValid methods of all child rules.
        /// </summary>
        /// <param name="sErrorMessage">an output param only
        /// passed to any child IsValid calls so they can pass an error
        /// message back if needed.</param>
        /// <returns>true if all rules are valid, false otherwise.</returns>
        public bool IsValid(ref string sErrorMessage)
        {
            // A list that was never filled counts as invalid. The first invalid rule stops the
            // check, and its message is left in sErrorMessage.
            if (null == _rules_list) return false;

            foreach (RuleDefBase rd in _rules_list)
            {
                if (!rd.IsValid(ref sErrorMessage))
                    return false;
            }

            return true;
        }


        /// <summary>
        /// method used to a rule to the list.  If it already exists in
        /// the list, the rule is NOT ADDED again.
        /// </summary>
        /// <param name="rd">The rule to add</param>
        internal void Add(RuleDef rd)
        {
            if (_rules_list == null)
            {
                _rules_list = new List<RuleDefBase>();
            }

            // make sure it doesn't already exist
            foreach (RuleDefBase rule in _rules_list)
            {
                // Duplicates are found by RuleId, not by reference.
                if (rule.RuleId == rd.RuleId)
                    return;
            }

            // it doesn't exist.
            _rules_list.Add(rd);
        }
        // method to remove an item from the collection
        internal void Remove(RuleDef rd)
        {
            if (_rules_list == null)
            {
                _rules_list = new List<RuleDefBase>();
            }

            // make sure it does exist
            foreach (RuleDefBase rule in _rules_list)
            {
                if (rule.RuleId == rd.RuleId)
                {
                    // Removes by reference after matching on id, so a different object with the
                    // same id leaves the list as it was.
                    _rules_list.Remove(rd);
                    return;
                }
            }
        }
        /// <summary>
        /// method that will add an item to the very beginning of the
        /// list.  Used to attach a sensor controller to the beginning
        /// of the list.  We know the controller has no dependencies.
        /// </summary>
        /// <param name="rdItem"></param>
        internal void InsertAtBeginning(RuleDef rdItem)
        {
            if (_rules_list == null)
            {
                _rules_list = new List<RuleDefBase>();
            }

            // Skips the duplicate check that Add makes and ignores id order.
            _rules_list.Insert(0, rdItem);
        }

        /// <summary>
        /// method to get an enumerator for iterating through the list
        /// of rules.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return _rules_list.GetEnumerator();
        }

        /// <summary>
        /// property that tells the user how many items there are in
        /// the list of rules.
        /// </summary>
        public int Count
        {
            get
            {
                if (_rules_list == null)
                    return 0;
                return _rules_list.Count;
            }
        }


        /// <summary>
        /// method that will find a rule that has a given rule id
        /// </summary>
        /// <param name="ruleId">id of the rule</param>
        /// <returns>the rule, or NULL if it doesn't exist.</returns>
        public RuleDefBase FindById(int ruleId)
        {
            // Find returns null when no rule matches; it throws if the list was never created.
            return _rules_list.Find(delegate(RuleDefBase rd) { return (rd.RuleId == ruleId); });
        }

        /// <summary>
        /// method that will find a rule that has a given rule name
        /// </summary>
        /// <param name="sRuleName">name of the rule</param>
        /// <returns>the rule, or NULL if it doesn't exist.</returns>
        public RuleDefBase FindByName(string sRuleName)
        {
            return _rules_list.Find(delegate(RuleDefBase rd) { return (rd.Name == sRuleName); });
        }

        /// <summary>
        /// Method to find a rule by parameter type.
        /// </summary>
        /// <param name="eParamType">Parameter type</param>
        /// <returns>The rule, or NULL if it doesn't exist.</returns>
        public RuleDef FindByParameterType(ParameterType eParamType)
        {
            foreach (RuleDefBase rdBase in _rules_list)
            {
                if (rdBase is RuleDef)
                {
                    RuleDef rd = rdBase as RuleDef;
                    if (rd.ParameterID != null &&
                        rd.ParameterID.IsParameter(eParamType))
                    {
                        return rd;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// method that will find the length parameter for the part number
        /// </summary>
        /// <returns>The length rule (or null if it isn't found).</returns>
        public RuleDef GetLengthParameter()
        {
            foreach (RuleDefBase rdBase in _rules_list)
            {
                if (rdBase is RuleDef)
                {
                    RuleDef rd = rdBase as RuleDef;
                    if (rd.LengthParameter == true)
                        return rd;
                }
            }

            return null;
        }

        /// <summary>
        /// property that returns the grid values for the entire list
        /// </summary>
        public string GridValues
        {
            get
            {
                string sGridValues = string.Empty;
                // Every rule adds one field, even an empty one, so positions line up with list
                // order. For example, three rules give "a^^c" when the middle one is empty.
                char cDelimiter = '^';
                foreach (RuleDefBase rd in _rules_list)
                {
                    if (!string.IsNullOrEmpty(sGridValues))
                    {
                        sGridValues += cDelimiter;
                    }
                    sGridValues += rd.SaveValue;
                }
                return sGridValues;
            }
        }

        /// <summary>
        /// Method to get the currently selected rule in the dynamic UI
        /// </summary>
        /// <param name="nCurrentRuleIndex">Index of the rule to get</param>
        /// <returns>The rule, or null</returns>
        internal RuleDefBase Item(int nCurrentRuleIndex)
        {
            return _rules_list[nCurrentRuleIndex];
        }



        /// <summary>
        /// method to set up special layout for size and lengths.  This needs
        /// to be called whenever a rule list is created.
        /// </summary>
        public void SetupSpecialLengthUI()
        {
            // Reset first, so a list with no matching rule ends up with a null list, which
            // HasSpecialLengthUIList reports as false.
            _specialLengthRuleUI_list = null;


            if (_rules_list == null) return;

            RuleDef rule;

            for (int i = 0; i < _rules_list.Count; ++i)
            {
                // Throws InvalidCastException if a custom property rule is in the list, so this
                // only works before those are added.
                rule = (RuleDef)_rules_list[i];

                if (rule.DisplayType ==
                    RuleDisplayTypeEnum.Edit)
                {
                    if (_specialLengthRuleUI_list != null)
                    {
                        // Once an Edit rule named "Length" with no dependencies has been found,
                        // only rule 999 (among the later Edit rules) is added to the special list.
                        if (rule.RuleId == 999)
                        {
                            _specialLengthRuleUI_list.Add(rule.ColumnName);
                        }

                    }
                    else if (rule.ColumnName.Equals("Length", StringComparison.CurrentCultureIgnoreCase) &&
                        rule.Dependencies == null &&
                        rule.Dependencies == null)
                    {
                        _specialLengthRuleUI_list = new List<string>();
                        _specialLengthRuleUI_list.Add(rule.ColumnName);
                    }
                }
            }
        }
 
        /// <summary>
        /// method to determine if this rule list has lengths that
        /// are special.
        /// </summary>
        public List<string> GetSpecialLengthUIList
        {
            get
            {
                return _specialLengthRuleUI_list;
            }
        }

        /// <summary>
        /// property that simply returns true if the lengths need to
        /// be special, otherwise false
        /// </summary>
        public bool HasSpecialLengthUIList
        {
            get
            {
                if (GetSpecialLengthUIList != null)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Writes one line for each table rule that has unit conversion off.
        /// </summary>
        public void DumpToFile(System.IO.TextWriter tw)
        {
            // go through the list


            foreach (RuleDefBase rdBase in _rules_list)
            {
                if (rdBase is RuleDef)
                {
                    RuleDef rd = rdBase as RuleDef;

                    if (!rd.ConvertUnit)
                    {
                        tw.WriteLine("No unit conversion: " + rd.FeatureName);
                    }
                }
            }


        }

        public ToolboxFile ToolboxFile
        {
            get
            {
                return this.iToolboxItem;
            }
        }

        public RestoreMode_e RestoreMode
        {
            get
            {
                return this.iRestoreMode;
            }
            set
            {
                this.iRestoreMode = value;
            }
        }

        #endregion
    }
}

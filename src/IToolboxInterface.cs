using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    /// <summary>
    /// How a rule is displayed in the user interface.
    /// </summary>
    [ComVisible(true)]
    public enum RuleDisplayTypeEnum
    {
        /// <summary>
        /// The five commented members come first. Their values run from 0 to 4 in declaration
        /// order.
        /// </summary>
        StringCombo,   //outputs list of strings
        NumericCombo,  //outputs list of doubles
        Hidden,        //used by rules, but not shown
        Edit,          //output is a free text field
        Disabled,      //output is static, but visible
        /// <summary>
        /// Conditional, ConditionalNotSolvedYet and Error have no explicit values, so each takes
        /// the next ordinal after Disabled. Adding or moving a member renumbers every member after
        /// it for COM callers.
        /// </summary>
        Conditional,
        ConditionalNotSolvedYet,
        Error,
    }


    /// <summary>
    /// An input-output interface of ToolboxSolver.  Use it to restore a selected item from the 
    /// solver, or to return values from the solver
    /// </summary>
    [Guid("81E70A67-CFC2-4a83-B803-354E34DFC030")]
    [ComVisible(true)]
    public interface IToolboxSolver
    {
        /// <summary>
        /// Restores the given ui elements. This expects a comment in the list of individual ui elements to select.
        /// </summary>
        /// <param name="sGridValues"></param>
        /// <returns></returns>
        ErrorEnums Restore(string sGridValues);

        /// <summary>
        /// Restore the given ui elements.
        /// </summary>
        /// <param name="sGridValues"></param>
        /// <returns></returns>
        ErrorEnums RestoreWithoutCommment(string sGridValues);

        /// <summary>
        /// Solves the given grid value, adding '"' if necessary.
        /// </summary>
        /// <param name="sGridValues"></param>
        /// <returns></returns>
        ErrorEnums SolveSingle(string sGridValues);

        /// <summary>
        /// Solve the given size.
        /// </summary>
        /// <param name="sSize"></param>
        /// <returns></returns>
        ErrorEnums SolveForSize(string sSize);

        /// <summary>
        /// Sovles the given size and grid values.
        /// </summary>
        /// <param name="sSize"></param>
        /// <param name="sGridValues"></param>
        /// <returns></returns>
        ErrorEnums SolveForSizeWithGridValues(string sSize, string sGridValues);

        /// <summary>
        /// Solves the given length.
        /// </summary>
        /// <param name="nLength"></param>
        /// <param name="bGreaterLengthNeeded"></param>
        /// <param name="sGridValues"></param>
        /// <returns></returns>
        ErrorEnums SolveForLength(double nLength, bool bGreaterLengthNeeded, string sGridValues);

        /// <summary>
        /// Solve for the given <pararm name="sSize">size</pararm> and <pararm name="bGreaterLengthNeeded">length</pararm>.
        /// </summary>
        /// <param name="sSize"></param>
        /// <param name="nLength"></param>
        /// <param name="bGreaterLengthNeeded"></param>
        /// <param name="sGridValues"></param>
        /// <returns></returns>
        ErrorEnums SolveForSizeAndLength(string sSize, double nLength, bool bGreaterLengthNeeded, string sGridValues);

        /// <summary>
        /// Solves for the given <param name="nDiameter">diameter</param>, <param name="bInsideDiameter">inside diameter</param>, and <param name="bUseExactFitForDiameter">exact fit</param>.
        /// </summary>
        /// <param name="nDiameter"></param>
        /// <param name="bInsideDiameter"></param>
        /// <param name="bUseExactFitForDiameter"></param>
        /// <param name="sGridValues"></param>
        /// <returns></returns>
        ErrorEnums SolveForDiameter(double nDiameter, bool bInsideDiameter, bool bUseExactFitForDiameter, string sGridValues);

        /// <summary>
        /// Solves for the given diameter and length.
        /// </summary>
        /// <param name="nDiameter"></param>
        /// <param name="nLength"></param>
        /// <param name="bGreaterLengthNeeded"></param>
        /// <param name="bInsideDiameter"></param>
        /// <param name="bUseExactFitForDiameter"></param>
        /// <param name="sGridValues"></param>
        /// <returns></returns>
        ErrorEnums SolveForDiameterAndLength(double nDiameter, double nLength, bool bGreaterLengthNeeded, bool bInsideDiameter, bool bUseExactFitForDiameter, string sGridValues);

        /// <summary>
        /// Solves for the given config name, which should be a full, correct config name
        /// </summary>
        /// <param name="configName"></param>
        /// <returns></returns>
        ErrorEnums SolveForGivenConfig(string configName);
        
        /// <summary>
        /// Will return true if any of the current configs match the given size. This does not attempt to solve, and should be run before the Solve*() functions.
        /// </summary>
        /// <param name="sSize"></param>
        /// <returns></returns>
        bool HasMatchingSize(string sSize);

        /// <summary>
        /// Will return true if any of the current configs match the given diameter. This does not attempt to solve, and should be run before the Solve*() functions.
        /// </summary>
        /// <param name="nDiameter"></param>
        /// <returns></returns>
        bool HasMatchingDiameter(double nDiameter);

        /// <summary>
        /// Force an ISolveController update on the solver. Used internally, probably should not be called externally.
        /// </summary>
        /// <returns></returns>
        ErrorEnums SolveControllers();

        /// <summary>
        /// Returns the number of display values the solver has.
        /// </summary>
        /// <returns></returns>
        int GetDisplyValueCount();

        /// <summary>
        /// Pass the id of the changed ui element to revalidate the solver.
        /// </summary>
        /// <param name="nIdChanged"></param>
        /// <param name="sNewValue"></param>
        /// <returns></returns>
        ErrorEnums Resolve(int nIdChanged, string sNewValue);

        /// <summary>
        /// Resolves the solver dependencies when a UI item is edited.
        /// </summary>
        /// <param name="nIdChanged"></param>
        /// <param name="sNewValue"></param>
        /// <returns></returns>
        ErrorEnums ResolveOnEdit(int nIdChanged, string sNewValue);

        /// <summary>
        /// The number of solves held by the solver.
        /// </summary>
        int SolveCount { get; }

        /// <summary>
        /// Sets wether we are on copy part mode, to arrange the list correctly and deal with conditional elements
        /// </summary>
        /// <param name="bCopyPartMode"></param>
        void SetCopyPartModeStringValue(bool bCopyPartMode);

        /// <summary>
        /// Retrieve the IToolboxSolve at the nWhichOne index.
        /// </summary>
        /// <param name="nWhichOne"></param>
        /// <returns></returns>
        IToolboxSolve GetSolve(int nWhichOne);

        /// <summary>
        /// Retrieve the IToolboxSolve at the nWhichOne index. This will be the same as IToolboxSolver::GetSolve() except it returns an ErrorEnum describing what happened.
        /// </summary>
        /// <param name="nWhichOne"></param>
        /// <param name="theSolve"></param>
        /// <returns></returns>
        ErrorEnums GetSolve2(int nWhichOne, out IToolboxSolve theSolve);

        /// <summary>
        /// Set custom prop values to the given config name in the solver.
        /// </summary>
        /// <param name="sConfigName"></param>
        /// <param name="sPropertyName"></param>
        /// <param name="sPropertyValue"></param>
        void SetConfigCustomPropertyValues(string sConfigName, string sPropertyName, string sPropertyValue);

        /// <summary>
        /// Sets config names in their most basic form.
        /// </summary>
        /// <param name="sConfigName"></param>
        void SetConfigNames(string sConfigName);

        /// <summary>
        /// Sets config names using the given part number and description.
        /// </summary>
        /// <param name="partNumber"></param>
        /// <param name="partDescription"></param>
        /// <param name="sConfigName"></param>
        void SetConfigNamesDetailed(string partNumber, string partDescription, string sConfigName);

        /// <summary>
        /// Sorts the config names.
        /// </summary>
        void SetSortConfigNames();

        /// <summary>
        /// Retrieve the error message, if any.
        /// </summary>
        string ErrorMessage { get; }
    }

    /// <summary>
    /// A single UI element of the solver.
    /// </summary>
    [Guid("9AB5B82D-8D4B-41ab-8D57-0AD6893DAABE")]
    [ComVisible(true)]
    public interface IUiElement
    {
        /// <summary>
        /// this user defined text suppliedby the XML data person
        /// </summary>
        string Description { get; }

        /// <summary>
        /// How this element is displayed
        /// </summary>
        RuleDisplayTypeEnum DisplayType { get; }

        /// <summary>
        /// List of possible values or strings for this rule.  Used
        /// by the end user of the data to build the UI's list box
        /// </summary>
        ISolveValues Values { get; }

        /// <summary>
        /// Whether or not this rule has assigned a default value
        /// </summary>
        bool HasDefaultValue { get; }

        /// <summary>
        /// The default value for this rule
        /// </summary>
        string DefaultValue { get; }

        /// <summary>
        /// Each ui element as a unique number assigned.
        /// </summary>
        int ID { get; }

    }

    /// <summary>
    /// A collection of UI elements.
    /// </summary>
    [Guid("84669980-DBA9-41e9-BA1D-6F4B57EF60FB")]
    [ComVisible(true)]
    public interface IUiElements
    {
        /// <summary>
        /// Number of elements in this collection
        /// </summary>
        int ElementCount { get; }

        /// <summary>
        /// Returns the element at the given index
        /// </summary>
        /// <param name="nWhichOne"></param>
        /// <returns></returns>
        IUiElement GetElement(int nWhichOne);

    }
}

/*
 * Parses rule text formats and evaluates them against a ToolboxSolver. RuleDependencies reads
 * bracketed "field=value" terms, each a RuleDependency whose value side is split into
 * RuleDependencySegment pieces (literal text, "<id>" rule values and "id@field" field values), and
 * joins their evaluated results into an AND-joined row filter. RuleDisplayType holds a display
 * type that, when conditional, is settled later by Solve. DisplayValueDefinition parses a display
 * template into DisplayValueSegment items, which Evaluate or GetItemValue turn back into text;
 * conditional segments are solved and parsed again as templates when their value is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace sldtoolboxdata
{
    /// <summary>
    /// Holds the dependency terms of one input string in input order; enumeration yields
    /// RuleDependency objects.
    /// </summary>
    public class RuleDependencies : IEnumerable
    {
        private List<RuleDependency> _rule_dependencies = new List<RuleDependency>();

        /// <summary>
        /// Input with no "]" leaves the list empty: no filter, and valid.
        /// </summary>
        public RuleDependencies(string sInput)
        {
            string sWorking = "";
            // '[' is dropped and ']' ends a term, so "[Color=Red][Size=<5>]" gives the terms
            // "Color=Red" and "Size=<5>". Text outside brackets joins the next term, and text
            // after the last ']' is discarded.
            foreach (char sChar in sInput)
            {
                if (sChar == '[')
                {
                    
                }
                else if (sChar == ']')
                {
                    AddDependency(sWorking);
                    sWorking = "";
                }
                else
                {
                    sWorking = sWorking + sChar.ToString();
                }

            }

        }

        /// <summary>
        /// Builds one clause per term joined by " AND ", e.g. "[Color]='Red' AND [Size]='12'" when
        /// the second term evaluates to 12. Single quotes in evaluated values are doubled, as
        /// DataTable filter expressions require inside a quoted literal. With no terms the result
        /// is an empty string.
        /// </summary>
        public string GetFilter(ToolboxSolver theSolver)
        {
            string sFilter = string.Empty;

            foreach (RuleDependency theDependency in _rule_dependencies)
            {
                if (sFilter != "")
                {
                    sFilter = sFilter + " AND ";
                }

                sFilter = sFilter + string.Format("[{0}]='{1}'", theDependency.FieldName, theDependency.Evaluate(theSolver).Replace("'", "''"));

            }

            return sFilter;
        }

        /// <summary>
        /// True when any term contains an "id@field" segment.
        /// </summary>
        public bool HasFieldReference
        {
            get
            {
                foreach (RuleDependency theDependency in _rule_dependencies)
                {
                    if (theDependency.HasDependencyType(RuleDependencyType.RuleFieldValue))
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True only when there is at least one term and every term has at least one literal
        /// segment; a term mixing literal text with rule references still counts. An empty list
        /// gives false.
        /// </summary>
        public bool HasStaticDependencies
        {
            get
            {
                bool bReturned = false;
                foreach (RuleDependency theDependency in _rule_dependencies)
                {
                    if (!theDependency.HasDependencyType(RuleDependencyType.StaticString))
                    {
                        return false;
                    }
                    else
                    {
                        bReturned = true;
                    }
                }

                return bReturned;
            }
        }

        /// <summary>
        /// True when every term contained '='; an empty list counts as valid.
        /// </summary>
        public bool IsValid()
        {
            foreach (RuleDependency theDependency in _rule_dependencies)
            {
                if (!theDependency.IsValid)
                {
                    return false;
                }
            }

            return true;
        }

        private void AddDependency(string sInput)
        {
            if (_rule_dependencies == null)
            {
                _rule_dependencies = new List<RuleDependency>();
            }

            _rule_dependencies.Add(new RuleDependency(sInput));

        }

        public IEnumerator GetEnumerator()
        {
            return _rule_dependencies.GetEnumerator();
        }
    }

    /// <summary>
    /// One "field=value" term; the value side becomes an ordered segment list that Evaluate
    /// concatenates.
    /// </summary>
    public class RuleDependency
    {
        List<RuleDependencySegment> _segments;
        string _field_name;
        bool _is_valid;

        public RuleDependency(string sInput)
        {
            string sCurrentValue = sInput;
            int activePos;
            // Without '=' the term stays invalid, with no field name and no segments.
            if ((activePos = sCurrentValue.IndexOf('=')) == -1)
            {
                return;
            }

            _is_valid = true;

            // The split is at the first '=', so in "A=B=C" the field is "A" and the value "B=C".
            _field_name = sCurrentValue.Substring(0, activePos).Trim();

            string sWorking = sCurrentValue.Substring(activePos + 1).Trim();

            string sTestWorking = string.Empty;

            // Each '<' closes the pending literal and starts a reference, and each '>' closes it:
            // "abc<12>def" gives "abc", "<12>" and "def". A '>' with no '<' before it closes the
            // pending text as one literal, so "ab>" stays "ab>".
            foreach (char sChar in sWorking)
            {
                if (sChar == '<')
                {
                    if (sTestWorking != string.Empty)
                    {
                        AddSegment(sTestWorking);
                        sTestWorking = string.Empty;
                    }

                    sTestWorking = sTestWorking + sChar.ToString(); ;
                }
                else if (sChar == '>')
                {
                    sTestWorking = sTestWorking + sChar.ToString();
                    AddSegment(sTestWorking);
                    sTestWorking = string.Empty;
                }
                else
                {
                    sTestWorking = sTestWorking + sChar.ToString();
                }
            }

            // Text after the last '>' becomes a final segment.
            if (sTestWorking != "")
            {
                AddSegment(sTestWorking);
            }
        }

        /// <summary>
        /// Literal segments never match; only segments that reference a rule, directly or through
        /// one of its fields, are compared with nRuleID.
        /// </summary>
        public bool HasDependency(int nRuleID)
        {
            foreach (RuleDependencySegment Segment in _segments)
            {
                if (Segment.Type == RuleDependencyType.RuleFieldValue || Segment.Type == RuleDependencyType.RuleValue)
                {
                    if (Segment.RuleID == nRuleID)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool HasDependencyType(RuleDependencyType eType)
        {
            if (_segments == null)
            {
                return false;
            }


            foreach (RuleDependencySegment Segment in _segments)
            {
                if (Segment.Type == eType)
                {
                    return true;
                }
            }

            return false;
        }

        private void AddSegment(string sValue)
        {
            if (_segments == null)
            {
                _segments = new List<RuleDependencySegment>();
            }

            _segments.Add(new RuleDependencySegment(sValue));

        }

        /// <summary>
        /// Literals are copied, "&lt;id&gt;" segments become the solver's rule value and "id@field"
        /// segments the solver's field value, joined in order: "W-&lt;5&gt;" with rule 5 valued
        /// "10" gives "W-10".
        /// </summary>
        public string Evaluate(ToolboxSolver theSolver)
        {
            string sEvaluation = string.Empty;

            foreach (RuleDependencySegment Segment in _segments)
            {
                switch (Segment.Type)
                {
                    case RuleDependencyType.StaticString:
                        sEvaluation = sEvaluation + Segment.Value;
                        break;
                    case RuleDependencyType.RuleValue:
                        sEvaluation = sEvaluation + theSolver.GetRuleDefValue(Segment.RuleID);
                        break;
                    case RuleDependencyType.RuleFieldValue:
                        sEvaluation = sEvaluation + theSolver.GetRuleDefFieldValue(Segment.RuleID, Segment.RuleFieldName);
                        break;
                }
            }


            return sEvaluation;
        }

        public List<RuleDependencySegment> DependencySegments
        {
            get
            {
                return _segments;
            }
        }

        public bool IsValid
        {
            get
            {
                return _is_valid;
            }
        }

        public string FieldName
        {
            get
            {
                return _field_name;
            }
        }
    }

    public class RuleDependencySegment
    {
        private string _dependency_string;
        private RuleDependencyType _dependency_type;
        private int _rule_id;
        private string _rule_fieldname;

        public RuleDependencySegment(string sValue)
        {

            int pos;
            // '@' is checked first, so any segment containing it is read as "id@field", even one
            // wrapped in angle brackets.
            if ((pos = sValue.IndexOf('@')) == -1)
            {
                // A segment is a rule reference only when it starts with '<' and ends with '>';
                // the whole segment, brackets included, goes to RuleUtils.GetRuleID.
                if (sValue[0] == '<' && sValue[sValue.Length-1] == '>')
                {
                    _rule_id = RuleUtils.GetRuleID(sValue);
                    _dependency_type = RuleDependencyType.RuleValue;
                }
                else if (sValue.Length > 0)
                {
                    _dependency_string = sValue;
                    _dependency_type = RuleDependencyType.StaticString;
                }
            }
            else
            {
                // The part before '@' is trimmed and lowercased: "12@Length" gives rule 12 and
                // field "Length", "Controller@Width" maps to rule 1, and any other non-integer
                // text makes Convert.ToInt32 throw.
                string sRuleIdValue = sValue.Substring(0, pos).Trim();

                sRuleIdValue = sRuleIdValue.ToLower();

                if (sRuleIdValue == "controller")
                {
                    _rule_id = 1;
                }
                else
                {
                    _rule_id = Convert.ToInt32(sRuleIdValue);
                }

                _rule_fieldname = sValue.Substring(pos + 1).Trim();
                _dependency_type = RuleDependencyType.RuleFieldValue;

            }

        }

        public int RuleID
        {
            get
            {
                return _rule_id;
            }
        }
        public RuleDependencyType Type
        {
            get
            {
                return _dependency_type;
            }
        }

        public string RuleFieldName
        {
            get
            {
                return _rule_fieldname;
            }
        }
        /// <summary>
        /// Holds text only for literal segments; it is null for both reference kinds.
        /// </summary>
        public string Value
        {
            get
            {
                return _dependency_string;
            }
        }
    }


    /// <summary>
    /// Wraps a display type; a conditional type also carries a RuleConditional whose result is only
    /// known after Solve.
    /// </summary>
    class RuleDisplayType
    {
        private RuleDisplayTypeEnum _rule_display_type;
        private RuleConditional _rule_conditional;
        private RuleDisplayTypeEnum _solved_conditional_type;

        public RuleDisplayType(RuleDisplayTypeEnum eType)
        {
            _rule_display_type = eType;
            // Until Solve runs, a conditional reports ConditionalNotSolvedYet through DisplayType
            // and SolvedDisplayType.
            _solved_conditional_type = RuleDisplayTypeEnum.ConditionalNotSolvedYet;

        }

        public RuleDisplayType(string sInput)
        {
            _solved_conditional_type = RuleDisplayTypeEnum.ConditionalNotSolvedYet;
            // The same input text feeds both the type lookup and, for a conditional, the
            // RuleConditional.
            _rule_display_type = RuleUtils.GetRuleDisplayType(sInput);

            if (_rule_display_type == RuleDisplayTypeEnum.Conditional)
            {
                _rule_conditional = new RuleConditional(sInput);
            }
        }


        /// <summary>
        /// Maps the conditional's output string to a display type and stores it; returns false only
        /// when that maps to Error. Non-conditional types need no solving and return true, and a
        /// later call re-solves against the solver's current state.
        /// </summary>
        public bool Solve(ToolboxSolver theSolver)
        {
            if (_rule_display_type == RuleDisplayTypeEnum.Conditional)
            {
                _solved_conditional_type = RuleUtils.GetRuleDisplayType(_rule_conditional.Solve(theSolver));

                if (_solved_conditional_type == RuleDisplayTypeEnum.Error)
                {
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// True only for instances built from text that resolved to Conditional; the enum
        /// constructor never creates a RuleConditional, even when given Conditional.
        /// </summary>
        public bool IsConditional
        {
            get
            {
                return _rule_conditional == null ? false : true;
            }
        }

        /// <summary>
        /// Gives the same result as SolvedDisplayType: the stored type, or for a conditional the
        /// result of the last Solve.
        /// </summary>
        public RuleDisplayTypeEnum DisplayType
        {
            get
            {
                if (_rule_display_type == RuleDisplayTypeEnum.Error)
                {
                    return _rule_display_type;
                }

                if (_rule_display_type == RuleDisplayTypeEnum.Conditional)
                {
                    return _solved_conditional_type;
                }

                return _rule_display_type;
            }
        }

        public RuleDisplayTypeEnum SolvedDisplayType
        {
            get
            {
                if (_rule_display_type != RuleDisplayTypeEnum.Conditional)
                {
                    return _rule_display_type;
                }

                return _solved_conditional_type;
            }
        }
    }

    /// <summary>
    /// Splits a display template into typed segments in one pass. "[name]" is a field value,
    /// "&lt;...&gt;" a rule value and "{...}" text whose commas are kept; a comma outside braces
    /// ends a multi-line piece, and "$IF$" starts a conditional that runs to the fourth '$'. "W:
    /// [Width] &lt;3&gt;" gives the string "W: ", field "Width", string " " and rule value "3".
    /// </summary>
    public class DisplayValueDefinition : IEnumerable
    {
        private bool _is_valid;
        private List<DisplayValueSegment> _segment_list;
        public DisplayValueDefinition(string sDbInput)
        {
            _is_valid = true;
            ValueSegmentType SegmentType = ValueSegmentType.StringSegment;
            string sItem = "";
            bool bInQuote = false;
            // Counts '$' characters since the last conditional closed; while above zero, '<' and
            // '>' are kept as text and no new "$IF$" is looked for.
            int nSquareFlag = 0;
            int nCharPos = -1;


            foreach (char sChar in sDbInput)
            {
                nCharPos++;

                switch (sChar)
                {
                    case '$':
                        sItem = sItem + sChar.ToString();
                        if (nSquareFlag == 0)
                        {
                            // The four characters from this "$" tell whether a conditional starts here.
                            int nPos = nCharPos;
                            if (sDbInput.Length > nPos + 3)
                            {
                                string sCheck = sDbInput.Substring(nPos, 4);
                                if (sDbInput.Substring(nPos, 4).StartsWith("$IF$", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Text before the conditional stays a segment of its own.
                                    if (sItem.Length > 1)
                                    {
                                        AddSegment(SegmentType, sItem.Substring(0, sItem.Length - 1));
                                        sItem = sChar.ToString();
                                    }
                                    SegmentType = ValueSegmentType.Conditional;
                                }
                            }
                        }
                        // Every '$' counts, whether or not it began "$IF$". At the fourth, the
                        // accumulated text, dollar signs included, is stored as one segment of the
                        // current type and parsing returns to plain text, so "$IF$a$b$" is one
                        // Conditional segment.
                        nSquareFlag++;
                        if (nSquareFlag == 4)
                        {
                            AddSegment(SegmentType, sItem);
                            nSquareFlag = 0;
                            sItem = "";
                            SegmentType = ValueSegmentType.StringSegment;
                        }
                        break;
                    // Braces are not kept in the text, and inside them a comma is ordinary text.
                    // The closing brace stores any pending text as a segment of the current type.
                    case '{':
                        bInQuote = true;
                        break;
                    case '}':
                        bInQuote = false;
                        if (sItem != "")
                        {
                            AddSegment(SegmentType, sItem);
                            sItem = "";
                        }
                        break;
                    // Inside a conditional, square brackets are kept as text for RuleConditional
                    // to read; elsewhere '[' stores pending text and starts a field name.
                    case '[':
                        if (SegmentType == ValueSegmentType.Conditional)
                        {
                            sItem = sItem + sChar.ToString();
                        }
                        else
                        {
                            if (sItem != "")
                            {
                                AddSegment(SegmentType, sItem);
                                sItem = "";
                            }
                            SegmentType = ValueSegmentType.FieldValue;
                        }
                        break;
                    case ']':
                        if (SegmentType == ValueSegmentType.Conditional)
                        {
                            sItem = sItem + sChar.ToString();
                        }
                        else
                        {
                            // A ']' that closes anything but a field name marks the template
                            // invalid, yet its text is still stored as a segment.
                            if (SegmentType != ValueSegmentType.FieldValue)
                            {
                                _is_valid = false;
                            }
                            AddSegment(SegmentType, sItem);
                            sItem = "";
                            SegmentType = ValueSegmentType.StringSegment;
                        }

                        break;
                    // '<' and '>' stay text while a '$' count is open, which keeps them inside a
                    // conditional's text.
                    case '<':
                        if (nSquareFlag > 0)
                        {
                            sItem = sItem + sChar.ToString();
                        }
                        else
                        {
                            if (sItem != "")
                            {
                                AddSegment(SegmentType, sItem);
                                sItem = "";
                            }
                            SegmentType = ValueSegmentType.RuleValue;
                        }
                        break;
                    case '>':
                        if (nSquareFlag > 0)
                        {
                            sItem = sItem + sChar.ToString();
                        }
                        else { 

                            // A '>' that closes anything but a rule value marks the template
                            // invalid; the text is still stored.
                            if (SegmentType != ValueSegmentType.RuleValue)
                            {
                                _is_valid = false;
                            }
                            AddSegment(SegmentType, sItem);
                            sItem = "";
                            SegmentType = ValueSegmentType.StringSegment;
                        }
                        break;

                    case ',':
                        // Outside braces, a comma in plain text stores the text so far as a
                        // MultiLineStringSegment. The type then stays MultiLineStringSegment, so a
                        // later comma with no marker in between is kept as text: "a,b,c" gives "a"
                        // and "b,c", both multi-line.
                        if (!bInQuote && (SegmentType == ValueSegmentType.StringSegment || SegmentType == default(ValueSegmentType)))
                        {
                            SegmentType = ValueSegmentType.MultiLineStringSegment;
                            AddSegment(SegmentType, sItem);
                            sItem = "";
                        }
                        else
                        {
                            sItem = sItem + sChar.ToString();
                        }

                        break;
                    default:
                        sItem = sItem + sChar.ToString();
                        break;

                }
            }

            // Text left at the end is stored with whatever type is open, so an unclosed "[Width"
            // still becomes a field segment without marking the template invalid. An empty
            // template adds no segment and leaves the list unset.
            if (sItem != "")
            {
                AddSegment(SegmentType, sItem);
                sItem = "";
            }
        }

        public bool IsValid
        {
            get
            {
                return _is_valid;
            }
        }


        public IEnumerator GetEnumerator()
        {
            return _segment_list.GetEnumerator();
        }

        public void AddSegment(ValueSegmentType SegmentType, string sValue)
        {
            if (_segment_list == null)
            {
                _segment_list = new List<DisplayValueSegment>();
            }

            _segment_list.Add(new DisplayValueSegment(sValue, SegmentType));
        }

        /// <summary>
        /// Appends a rule-value segment flagged as disposable, so RemoveCustomPropertySuffixes can
        /// later remove every such suffix while segments parsed from the template stay.
        /// </summary>
        public void AddCustomPropertySuffix(int nRuleId)
        {
            if (_segment_list == null)
            {
                _segment_list = new List<DisplayValueSegment>();
            }

            _segment_list.Add(new DisplayValueSegment(nRuleId));

        }

        public void RemoveCustomPropertySuffixes()
        {
            _segment_list.RemoveAll(disp => disp.Disposable);
        }

        /// <summary>
        /// Conditional segments add nothing here, and field segments pass their own RuleID, which
        /// is -1 for segments built from template text. GetItemValue is the path that solves
        /// conditionals and takes the rule ID from the caller.
        /// </summary>
        public string Evaluate(ToolboxSolver theSolver)
        {

            string sEvaluation = string.Empty;

            foreach (DisplayValueSegment sDispSegment in _segment_list)
            {

                switch (sDispSegment.ItemType)
                {
                    case ValueSegmentType.RuleValue:
                        sEvaluation = sEvaluation + theSolver.GetRuleDefValue(sDispSegment.RuleID);
                        break;
                    case ValueSegmentType.StringSegment:
                        sEvaluation = sEvaluation + sDispSegment.ItemValue;
                        break;
                    case ValueSegmentType.MultiLineStringSegment:
                        sEvaluation = sEvaluation + sDispSegment.ItemValue;
                        break;
                    case ValueSegmentType.FieldValue:
                        sEvaluation = sEvaluation + theSolver.GetRuleDefFieldValue(sDispSegment.RuleID, sDispSegment.ItemValue);
                        break;
                }
            }

            return sEvaluation;
        }

        /// <summary>
        /// Also looks inside conditional segments, through their RuleConditional.
        /// </summary>
        public bool HasFieldReference
        {
            get
            {
                foreach (DisplayValueSegment sSegment in _segment_list)
                {
                    if (sSegment.HasFieldReference)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        
    }

    /// <summary>
    /// One typed piece of a display template: rule values keep an ID, conditionals a
    /// RuleConditional and all other types their text.
    /// </summary>
    public class DisplayValueSegment
    {
        private string _item_value;
        private ValueSegmentType _item_type;
        private RuleConditional _conditional;
        private int _rule_id;
        private bool _disposable;

        public DisplayValueSegment(string sItem, ValueSegmentType SegmentType)
        {
            _item_type = SegmentType;
            if (SegmentType == ValueSegmentType.RuleValue)
            {
                _rule_id = RuleUtils.GetRuleID(sItem);
            }
            else if (SegmentType == ValueSegmentType.Conditional)
            {
                _conditional = new RuleConditional(sItem);
            }
            else
            {
                _item_value = sItem;
                // -1 marks a segment that carries text rather than a rule ID.
                _rule_id = -1;
            }

            _disposable = false;
        }

        /// <summary>
        /// Segments made by this constructor are the only disposable ones.
        /// </summary>
        public DisplayValueSegment(int nRuleID)
        {
            _item_type = ValueSegmentType.RuleValue;
            _rule_id = nRuleID;
            _disposable = true;
        }

        /// <summary>
        /// Returns the segment's text and sets bNewLine when it should start a new line: a leading
        /// '~' on stored text, or any multi-line segment. Field names are looked up under
        /// nDataTableRuleID, not the segment's own RuleID.
        /// </summary>
        public string GetItemValue(ToolboxSolver theSolver, int nDataTableRuleID, ref bool bNewLine)
        {
            string sEvaluation = string.Empty;
            bNewLine = false;
            bool bDiscard = false;
            string sValue = _item_value;

            // '~' is only checked on stored text, so rule-value and conditional segments never set
            // bNewLine this way; "~Total" yields "Total" with bNewLine true.
            if (!string.IsNullOrEmpty(_item_value) && _item_value[0] == '~')
            {
                bNewLine = true;
                sValue = _item_value.Substring(1);
            }
            switch (_item_type)
            {
                case ValueSegmentType.FieldValue:
                    sEvaluation = theSolver.GetRuleDefFieldValue(nDataTableRuleID, sValue);
                    break;
                case ValueSegmentType.RuleValue:
                    sEvaluation = theSolver.GetRuleDefValue(_rule_id);
                    break;
                case ValueSegmentType.MultiLineStringSegment:
                    sEvaluation = sValue;
                    bNewLine = true;
                    break;
                case ValueSegmentType.StringSegment:
                    sEvaluation = sValue;
                    break;
                case ValueSegmentType.Conditional:
                    // The result is parsed again as a template and each of its segments evaluated
                    // recursively with the same rule ID; their new-line flags go into bDiscard and
                    // are dropped, so nested pieces join on one line. An empty result gives an
                    // empty string.
                    string sConditional = _conditional.Solve(theSolver);
                    if (sConditional.Length > 0)
                    {
                        foreach (DisplayValueSegment sSegment in new DisplayValueDefinition(sConditional))
                        {
                            sEvaluation = sEvaluation + sSegment.GetItemValue(theSolver, nDataTableRuleID, ref bDiscard);
                        }
                    }
                    break;
            }

            return sEvaluation;
        }


        public string ItemValue
        {
            get
            {
                return _item_value;
            }
        }

        public int RuleID
        {
            get
            {
                return _rule_id;
            }
        }

        public ValueSegmentType ItemType
        {
            get
            {
                return _item_type;
            }
        }

        /// <summary>
        /// Conditionals are not counted, even when they reference fields.
        /// </summary>
        public bool IsCalculatedValue
        {
            get
            {
                if (_item_type == ValueSegmentType.FieldValue || _item_type == ValueSegmentType.RuleValue)
                {
                    return true;
                }

                return false;
            }
        }
        public bool HasFieldReference
        {
            get
            {
                if (_item_type == ValueSegmentType.FieldValue)
                {
                    return true;
                }

                if (_item_type == ValueSegmentType.Conditional && _conditional.HasFieldReference)
                {
                    return true;
                }

                return false;
            }
        }

        public bool Disposable
        {
            get
            {
                return this._disposable;
            }
        }
    }
}

using System;

namespace sldtoolboxdata
{
    class RuleConditionalSegment
    {
        /// <summary>
        /// Constructs a RuleConditionalSegment.
        /// </summary>
        /// <param name="sInput">Segment string to parse</param>
        public RuleConditionalSegment(string sInput)
        {
            // A segment has the form "condition:value". Input without ':' throws on work[1]; the
            // value runs to the end, further ':' included, and is trimmed like the condition.
            string[] work = sInput.Split(new char[] { ':' }, 2);
            string sCondition = work[0].Trim();
            _value = work[1].Trim();

            // Only '=' comparisons are recognised. Any other condition stays Error and never
            // evaluates to true.
            _comparison_type = RuleConditionalComparison.Error;

            if (sCondition.Contains("="))
            {
                _comparison_type = RuleConditionalComparison.Equal;
                _left = StringUtil.LeftOf(sCondition, '=').Trim();
                _right = StringUtil.RightOf(sCondition, '=').Trim();
            }
            // Without '=', _left and _right are still null when they are passed here.
            _leftside = new DisplayValueDefinition(_left);
            _rightside = new DisplayValueDefinition(_right);
        }

        /// <summary>
        /// Evalutes the segment for a match.
        /// </summary>
        /// <param name="theFastener"></param>
        /// <returns></returns>
        public bool Evaluate(ToolboxSolver theFastener)
        {
            bool bEval = false;
            if (_comparison_type == RuleConditionalComparison.Equal)
            {
                // Both sides are resolved against the current solver state on every call, so the
                // result follows whatever values the solver currently holds.
                if (_leftside.Evaluate(theFastener) == _rightside.Evaluate(theFastener))
                {
                    bEval = true;
                }
            }
            return bEval;
        }

        public RuleConditionalComparison ComparisonType { get { return _comparison_type; } }
        public string Value { get { return _value; } }

        private DisplayValueDefinition _leftside;
        private DisplayValueDefinition _rightside;

        private RuleConditionalComparison _comparison_type;
        private string _left;
        private string _right;
        private string _value;

    }
}

using System;
using System.Collections.Generic;

namespace sldtoolboxdata
{
    /// <summary>
    /// Contains a rules conditional segments for displaying different dependent values.
    /// </summary>
    class RuleConditional
    {
        /// <summary>
        /// Constructs a RuleConditional object with the given string.
        /// </summary>
        /// <param name="sInput"></param>
        public RuleConditional(string sInput)
        {
            string sUpper = "";
            // Upper-casing happens under an English culture so that the $IF$/$ENDIF$ markers are
            // found regardless of the user's locale.
            if (sInput.Length > 0)
            {
                using (new ForceEnglishCulture())
                {
                    sUpper = sInput.ToUpper();
                }
            }

            // Positions are found in the upper-cased copy but applied to the original input, so
            // the original's case is preserved. This relies on ToUpper keeping the string length
            // unchanged.
            int nStart = sUpper.IndexOf("$IF$");
            int nEnd = sUpper.IndexOf("$ENDIF$");
            // If $IF$ is missing, IndexOf returns -1 and nStart becomes 3. If $ENDIF$ is missing,
            // nEnd is -1 and the Substring below throws.
            nStart += 4; // sizeof $IF$ to get to the start index for what follows

            // Segments are separated by '|'. For example "$IF$ [a]=1 : X | [a]=2 : Y $ENDIF$"
            // gives two segments.
            string[] sourceSegments = sInput.Substring(nStart, nEnd - nStart).Trim().Split('|');
            _segments = new List<RuleConditionalSegment>();

            foreach (string s in sourceSegments)
            {
                _segments.Add(new RuleConditionalSegment(s));
            }
        }

        /// <summary>
        /// Evaluates each segment looking for a match, returns first match.
        /// </summary>
        /// <param name="theFastener"></param>
        /// <returns></returns>
        public string Solve(ToolboxSolver theFastener)
        {
            foreach (RuleConditionalSegment segment in _segments)
            {
                // Order matters: the first segment whose condition holds supplies the value, and
                // later matches are ignored.
                if (segment.Evaluate(theFastener) == true)
                {
                    return segment.Value;
                }
            }
            // An empty string means no segment matched.
            return "";
        }

        /// <summary>
        /// Describes if any part of the rule has a field reference [], this results in
        /// sorting being disabled.
        /// </summary>
        public bool HasFieldReference
        {
            get
            {
                // A segment value containing both '[' and ']' counts as a field reference. The
                // check ignores where the brackets appear.
                foreach (RuleConditionalSegment seg in _segments)
                {
                    if (seg.Value.Contains("[") && (seg.Value.Contains("]")))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private List<RuleConditionalSegment> _segments;
    }
}

/*
 * Holds UI elements in insertion order in a list created on the first Add, so an instance that was
 * never filled reports a count of zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    // List of UI elements that a toolbox file has and a selected configuration uses.
    [ComVisible(true), Guid("92666DA8-E39B-44f6-99B9-208063C0FF89"),
    ClassInterface(ClassInterfaceType.None)]

    public class UiElements : IUiElements
    {
        private List<UiElement> iUiElements;

        internal void Add(UiElement newElem)
        {
            if (iUiElements == null)
            {
                iUiElements = new List<UiElement>();
            }

            iUiElements.Add(newElem);

        }

        public Int32 ElementCount
        {
            get { return (iUiElements == null) ? 0 : iUiElements.Count; }
        }

        public IUiElement GetElement(Int32 nWhichOne)
        {
            // An empty list or any index outside zero to count minus one returns null instead of
            // throwing; with three elements, only 0, 1 and 2 return an element.
            if ((iUiElements == null) || (nWhichOne < 0) || (nWhichOne >= iUiElements.Count))
                return null;
            else
                return iUiElements[nWhichOne]; // Assumes a 0 base index
        }

    }
}

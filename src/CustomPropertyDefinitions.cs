/*
 * Keeps custom property definitions in an observable collection and merges incoming definitions
 * into it. ApplyCustomProperty adds a clone of an unknown definition or copies values into an
 * equal one. The Update methods only change definitions already present. Both report the kind of
 * change through CustomPropertyChangeType. Equality comes from the definitions' own Equals, while
 * an identical reference counts as already applied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;

namespace sldtoolboxdata
{
    /// <summary>
    /// The set of definitions. The collection stays null until the first add, so Items can be null;
    /// enumerating such a set yields nothing.
    /// </summary>
    [Serializable]
    public class CustomPropertyDefinitions : IEnumerable, ICloneable
    {
        ObservableCollection<CustomPropertyDefinition> iCustomPropertyDefinitions;

        /// <summary>
        /// A definition whose reference is already in the set returns with eChangeType untouched.
        /// For an equal definition, its values are copied into the stored one, which sets
        /// eChangeType. Otherwise a clone is added and eChangeType becomes AddProperty. The result
        /// is eOk in every case.
        /// </summary>
        public ErrorEnums ApplyCustomProperty(CustomPropertyDefinition def, ref CustomPropertyChangeType eChangeType)
        {
            if (this.iCustomPropertyDefinitions == null)
            {
                this.iCustomPropertyDefinitions = new ObservableCollection<CustomPropertyDefinition>();
            }

            foreach (CustomPropertyDefinition c in this.iCustomPropertyDefinitions)
            {
                //
                // compare now per reference instead of values of it
                //
                if (def == c)
                {
                    return ErrorEnums.eOk;
                }
                else if (c.Equals(def))
                {
                    c.CopyValues(def, ref eChangeType);
                    return ErrorEnums.eOk;
                }
            }

            // To avoid overlapping references
            // we now clone and not add!!!
            this.iCustomPropertyDefinitions.Add(def.Clone() as CustomPropertyDefinition);
            eChangeType = CustomPropertyChangeType.AddProperty;
            return ErrorEnums.eOk;
        }

        /// <summary>
        /// Only updates a stored definition equal to def and returns the change type that
        /// CopyValues reports; a missing definition, an empty set or the same reference give
        /// NoChange.
        /// </summary>
        public CustomPropertyChangeType UpdateCustomProperty(CustomPropertyDefinition def)
        {
            CustomPropertyChangeType iChangeType = CustomPropertyChangeType.NoChange;

            if (this.iCustomPropertyDefinitions != null)
            {
                foreach (CustomPropertyDefinition c in this.iCustomPropertyDefinitions)
                {
                    //
                    // compare now per reference instead of values of it
                    //
                    if (def == c)
                    {
                        return iChangeType;
                    }
                    else if (c.Equals(def))
                    {
                        iChangeType = CustomPropertyChangeType.NoChange;
                        c.CopyValues(def, ref iChangeType);
                        break;
                    }
                }
            }
            return iChangeType;
        }

        /// <summary>
        /// Works like UpdateCustomProperty but copies through CopyValuesOnEdit.
        /// </summary>
        public CustomPropertyChangeType UpdateCustomPropertyOnEdit(CustomPropertyDefinition def)
        {
            CustomPropertyChangeType iChangeType = CustomPropertyChangeType.NoChange;

            if (this.iCustomPropertyDefinitions != null)
            {
                foreach (CustomPropertyDefinition c in this.iCustomPropertyDefinitions)
                {
                    //
                    // compare now per reference instead of values of it
                    //
                    if (def == c)
                    {
                        return iChangeType;
                    }
                    else if (c.Equals(def))
                    {
                        iChangeType = CustomPropertyChangeType.NoChange;
                        c.CopyValuesOnEdit(def, ref iChangeType);
                        break;
                    }
                }
            }
            return iChangeType;
        }

        /// <summary>
        /// Uses Equals, so an equal but distinct definition counts as contained.
        /// </summary>
        public bool Contains(CustomPropertyDefinition def)
        {
            if (this.iCustomPropertyDefinitions != null)
            {
                foreach (CustomPropertyDefinition c in this.iCustomPropertyDefinitions)
                {
                    if (c.Equals(def))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the first definition equal to def, if any; eOk is returned either way.
        /// </summary>
        public ErrorEnums RemoveCustomProperty(CustomPropertyDefinition def)
        {
            if (this.iCustomPropertyDefinitions != null)
            {
                this.iCustomPropertyDefinitions.Remove(def);
            }
            return ErrorEnums.eOk;
        }

        /// <summary>
        /// Unlike ApplyCustomProperty, this stores def itself, not a clone, and skips it when an
        /// equal definition is already present.
        /// </summary>
        public void AddCustomProperty(CustomPropertyDefinition def)
        {
            if (this.iCustomPropertyDefinitions == null)
            {
                this.iCustomPropertyDefinitions = new ObservableCollection<CustomPropertyDefinition>();
            }

            if (iCustomPropertyDefinitions.Contains(def) == false)
            {
                this.iCustomPropertyDefinitions.Add(def);
            }
        }
        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            if (this.iCustomPropertyDefinitions == null)
            {
                return new CustomPropertyDefinition[0].GetEnumerator();
            }
            return (IEnumerator)this.iCustomPropertyDefinitions.GetEnumerator();
        }

        public ObservableCollection<CustomPropertyDefinition> Items
        {
            get
            {
                return this.iCustomPropertyDefinitions;
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Each definition is cloned before it is added to the copy; a source with no definitions
        /// yields a copy whose Items stays null.
        /// </summary>
        public object Clone()
        {
            CustomPropertyDefinitions newCustomPropertyDefinitions = new CustomPropertyDefinitions();

            if (this.Items != null)
            {
                foreach (CustomPropertyDefinition def in this.Items)
                {
                    newCustomPropertyDefinitions.AddCustomProperty(def.Clone() as CustomPropertyDefinition);
                }
            }
            return newCustomPropertyDefinitions;
        }

        #endregion
    }
}

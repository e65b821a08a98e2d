// Members of IfcStructuralLoadCase that no job reaches and that need a whole other subsystem (duplication, JSON or XML,
// the structural model, relocation): kept unchanged, outside the build (see README.md).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    public partial class IfcStructuralLoadCase
    {
        internal ZenviNia.Structure.StructLoads.StructLoadCase mLoadCase;
        /// <summary>
        /// Only the self-weight coefficients are copied here; ID and the linked analysis load case
        /// keep their defaults.
        /// </summary>
        internal IfcStructuralLoadCase(DatabaseIfc db, IfcStructuralLoadCase c, DuplicateOptions options) : base(db, c, options) 
        {
            // Tuple is immutable, so both instances can hold the same reference.
            mSelfWeightCoefficients = c.mSelfWeightCoefficients;
        }
    }
}

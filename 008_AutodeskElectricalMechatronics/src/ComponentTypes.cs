using System;
using Autodesk.Electrical.Data;

namespace Autodesk.Electrical.Mechatronics
{
    /// <summary>
    /// This structure basically encapsulates the ComponentOcc type along with the OccGenericType.
    /// This helps in organizing the process of finding the right converter based on the DS component type.
    /// It may not be possible to have one to one mapping between the MT and DS objects, so this structure is being used.
    /// </summary>
    struct ComponentTypes : IEquatable<ComponentTypes>
    {
        private Type _occType;
        private OccGenericType _occGenType;
        public Type OccType { get { return _occType; } }
        public OccGenericType OccGenType { get { return _occGenType; } }

        public ComponentTypes(Type occType, OccGenericType occGenType = OccGenericType.NONE)
        {
            _occType = occType;
            _occGenType = occGenType;
        }

        /// <summary>
        /// Both the CLR type and the generic type must match; NONE is the default generic type and
        /// counts as a distinct value.
        /// </summary>
        public bool Equals(ComponentTypes newCompType)
        {
            return newCompType.OccType == OccType && newCompType.OccGenType == OccGenType;
        }
    }
}

using System;

namespace Fitness.Shared.Runtime
{
    /// <summary>
    /// Preserve the code (don't remove important things when linking) of the type we apply this attribute to
    /// This includes constructors, properties, etc
    /// </summary>
    public sealed class PreserveAttribute : Attribute
    {
        /// <summary>
        /// When true, the linker is asked to keep every member of the type, not just the type
        /// itself.
        /// </summary>
        public bool AllMembers;
    }
}

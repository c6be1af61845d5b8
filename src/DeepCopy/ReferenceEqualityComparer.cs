/*
 * Compares objects by identity, hashing with the object's own GetHashCode and null as 0.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DeepCopy
{
    public class ReferenceEqualityComparer : EqualityComparer<object>
    {
        public override bool Equals(object x, object y)
        {
            return ReferenceEquals(x, y);
        }

        public override int GetHashCode(object obj)
        {
            if (obj == null) return 0;

            return obj.GetHashCode();
        }
    }
}

/*
 * Exception whose message reports a null or empty ItemName for the given type.
 */
using System;

namespace Zalnenor.Mpc.Collections
{
    public class NamedItemException : Exception
    {
        public NamedItemException(Type itemType)
            : base(string.Format("ItemName property cannot be null or empty for type {0}", itemType.Name)) { }
    }
}

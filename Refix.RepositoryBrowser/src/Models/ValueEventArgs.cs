using System;

namespace Refix.RepositoryBrowser.Models
{
    /// <summary>
    /// Carries one value, such as a status or error text. It is set only at construction.
    /// </summary>
    public class ValueEventArgs<T> : EventArgs
    {
        public ValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}

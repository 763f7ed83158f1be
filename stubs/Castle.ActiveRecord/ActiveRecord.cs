// Stand-in for the Castle.ActiveRecord library, which no package registry serves here: the attributes
// that Daltetec.Enterprise's models carry and the base class they derive from, and nothing more.
using System;

namespace Castle.ActiveRecord
{
    /// <summary>Marks a class that is stored in a table.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActiveRecordAttribute : Attribute
    {
    }

    /// <summary>Marks the property that holds a record's key.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    /// <summary>Marks a property that is stored in a column.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyAttribute : Attribute
    {
        /// <summary>The column's SQL type, when not derived from the property's type.</summary>
        public string SqlType { get; set; }

        /// <summary>The column's name, when not the property's name.</summary>
        public string Column { get; set; }
    }

    /// <summary>Base class of a stored record of type T.</summary>
    public abstract class ActiveRecordBase<T>
    {
    }
}

/*
 * Brand record compared by value on Id, Code and Name; GetHashCode folds the same three fields, so
 * equal instances hash alike and work as set or dictionary keys.
 */
using System;

namespace SellOutApp.Core.Model
{
    public class Brand : IEquatable<Brand>
    {
        public int Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public virtual bool Equals(Brand other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return Id == other.Id
                && Equals(Code, other.Code)
                && Equals(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;

            // The exact-type check keeps a subclass instance from equalling a plain Brand.
            return GetType() == obj.GetType() && Equals((Brand)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = Id;
                // Multiplying by 397 and XORing inside unchecked lets overflow wrap instead of
                // throwing; a null Code or Name adds 0.
                hash = (hash * 397) ^ (Code?.GetHashCode() ?? 0);
                hash = (hash * 397) ^ (Name?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }
}

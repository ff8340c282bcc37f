/*
 * Sales organisation record compared by value on Id, Code, Name and CountryCode; GetHashCode folds
 * the same four fields, so equal instances hash alike.
 */
using System;

namespace SellOutApp.Core.Model
{
    public class SalesOrg : IEquatable<SalesOrg>
    {
        public int Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string CountryCode { get; set; }

        public virtual bool Equals(SalesOrg other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return Id == other.Id
                && Equals(Code, other.Code)
                && Equals(Name, other.Name)
                && Equals(CountryCode, other.CountryCode);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;

            // Requiring the same runtime type keeps a subclass instance from equalling a plain
            // SalesOrg.
            return GetType() == obj.GetType() && Equals((SalesOrg)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies by 397 and XORs the next field's hash inside unchecked, so
                // overflow wraps instead of throwing; a null string adds 0.
                var hash = Id;
                hash = (hash * 397) ^ (Code?.GetHashCode() ?? 0);
                hash = (hash * 397) ^ (Name?.GetHashCode() ?? 0);
                hash = (hash * 397) ^ (CountryCode?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }
}

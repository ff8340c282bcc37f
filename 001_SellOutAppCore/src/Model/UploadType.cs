using System;
using System.Collections.Generic;
using System.Linq;

namespace SellOutApp.Core.Model
{
    /// <summary>
    /// What an uploaded picture belongs to: the brands it is for.
    /// </summary>
    public class UploadType : IEquatable<UploadType>
    {
        public List<Brand> Brand { get; set; }

        /// <summary>
        /// Equal when both brand lists hold equal brands in the same order (or both are null), so
        /// Picture's equality and hash hold for copies.
        /// </summary>
        public virtual bool Equals(UploadType other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return Brand != null
                ? other.Brand != null && Brand.SequenceEqual(other.Brand)
                : other.Brand == null;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;

            return GetType() == obj.GetType() && Equals((UploadType)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 0;
                if (Brand != null)
                {
                    foreach (var brand in Brand)
                        hash = (hash * 397) ^ (brand?.GetHashCode() ?? 0);
                }
                return hash;
            }
        }
    }
}

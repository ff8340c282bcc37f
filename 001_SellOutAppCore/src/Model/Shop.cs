using System;

namespace SellOutApp.Core.Model
{
    /// <summary>
    /// A point of sale the phone is paired with. Shops related through a non-zero ShopMasterId are
    /// one physical shop selling several brands.
    /// </summary>
    public class Shop : IEquatable<Shop>
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int? ShopMasterId { get; set; }

        public Brand Brand { get; set; }

        public string ERPNumber { get; set; }

        /// <summary>
        /// Value equality over every field, like Brand's, so a shop loaded again from storage
        /// equals the instance it was saved from (ShopRepository.Forget relies on it).
        /// </summary>
        public virtual bool Equals(Shop other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return Id == other.Id
                && Equals(Name, other.Name)
                && ShopMasterId == other.ShopMasterId
                && Equals(Brand, other.Brand)
                && Equals(ERPNumber, other.ERPNumber);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;

            return GetType() == obj.GetType() && Equals((Shop)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = Id;
                hash = (hash * 397) ^ (Name?.GetHashCode() ?? 0);
                hash = (hash * 397) ^ (ShopMasterId?.GetHashCode() ?? 0);
                hash = (hash * 397) ^ (Brand?.GetHashCode() ?? 0);
                hash = (hash * 397) ^ (ERPNumber?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }
}

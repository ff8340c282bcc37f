/*
 * Picture value with a MIME type, raw bytes and an upload type, compared by value: Content byte by
 * byte and UploadType through its own Equals.
 */
using System;
using System.Linq;

namespace SellOutApp.Core.Model
{
    public class Picture : IEquatable<Picture>
    {
        public string MimeType { get; set; }

        public byte[] Content { get; set; }

        public UploadType UploadType { get; set; }

        public virtual bool Equals(Picture other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;

            if (!Equals(MimeType, other.MimeType))
                return false;

            // Null content equals only null content; an empty array does not equal null, though
            // both produce the same hash.
            var contentEquals = Content != null
                ? other.Content != null && Content.SequenceEqual(other.Content)
                : other.Content == null;

            if (!contentEquals)
                return false;

            return Equals(UploadType, other.UploadType);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;

            return GetType() == obj.GetType() && Equals((Picture)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = MimeType?.GetHashCode() ?? 0;

                // Every byte feeds the hash, so hashing takes time in proportion to the image
                // size, and equal contents always hash alike.
                if (Content != null)
                {
                    foreach (var value in Content)
                        hash = (hash * 397) ^ value.GetHashCode();
                }

                hash = (hash * 397) ^ (UploadType?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }
}

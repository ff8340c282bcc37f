// Stand-in for the Glide image-loading binding (Com.Bumptech.Glide): loads bytes, a file or a
// resource into an ImageView (decoded with BitmapFactory), with placeholder and error drawables.
using System;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;

namespace Com.Bumptech.Glide
{
    public class Glide : Java.Lang.Object
    {
        public static RequestManager With(Context context) => new RequestManager(context);
    }

    public class RequestManager : Java.Lang.Object
    {
        readonly Context context;
        internal RequestManager(Context context) { this.context = context; }

        public RequestBuilder Load(byte[] model) => new RequestBuilder(context, () => model == null ? null : BitmapFactory.DecodeByteArray(model, 0, model.Length));
        public RequestBuilder Load(string path) => new RequestBuilder(context, () => path != null && File.Exists(path) ? BitmapFactory.DecodeFile(path) : null);
        public RequestBuilder Load(Java.IO.File file) => Load(file?.Path);
        public RequestBuilder Load(Bitmap bitmap) => new RequestBuilder(context, () => bitmap);
        /// <summary>
        /// Only bitmap drawables resolve here, so any other drawable resource gives null and then
        /// the error drawable; real Glide loads any drawable.
        /// </summary>
        public RequestBuilder Load(int resourceId) => new RequestBuilder(context, () => (context.Resources.GetDrawable(resourceId) as BitmapDrawable)?.Bitmap);
    }

    public class RequestBuilder : Java.Lang.Object
    {
        readonly Context context;
        readonly Func<Bitmap> source;
        /// <summary>
        /// Transformation, disk cache strategy, memory-cache skip and signature are stored but Into
        /// never reads them, whereas real Glide applies them and downsamples to the view size.
        /// </summary>
        readonly RequestOptions options = new RequestOptions();

        internal RequestBuilder(Context context, Func<Bitmap> source) { this.context = context; this.source = source; }

        public RequestBuilder Apply(RequestOptions requestOptions) { options.Apply(requestOptions); return this; }

        /// <summary>Shows the placeholder, then the decoded image, or the error drawable when it cannot be decoded.</summary>
        public void Into(ImageView view)
        {
            if (options.PlaceholderId is int placeholder) view.SetImageResource(placeholder);
            Bitmap bitmap = null;
            // Decodes synchronously on the calling thread with no memory or disk cache, and Into
            // returns nothing, whereas real Glide loads in the background and returns a target.
            try { bitmap = source(); }
            catch (Exception e) { Android.Util.Log.Warn("Glide", "Load failed: " + e.Message); }
            if (bitmap != null) view.SetImageDrawable(new BitmapDrawable(context.Resources, bitmap));
            else if (options.ErrorId is int error) view.SetImageResource(error);
        }
    }
}

namespace Com.Bumptech.Glide.Request
{
    public class RequestOptions : Java.Lang.Object
    {
        public int? PlaceholderId { get; private set; }
        public int? ErrorId { get; private set; }
        public bool? SkipMemoryCacheFlag { get; private set; }
        public DiskCacheStrategy DiskCacheStrategy { get; private set; }
        public IKey SignatureKey { get; private set; }
        public string Transformation { get; private set; }

        /// <summary>Takes the options set in <paramref name="other"/> (later ones win).</summary>
        public RequestOptions Apply(RequestOptions other)
        {
            PlaceholderId = other.PlaceholderId ?? PlaceholderId;
            ErrorId = other.ErrorId ?? ErrorId;
            SkipMemoryCacheFlag = other.SkipMemoryCacheFlag ?? SkipMemoryCacheFlag;
            DiskCacheStrategy = other.DiskCacheStrategy ?? DiskCacheStrategy;
            SignatureKey = other.SignatureKey ?? SignatureKey;
            Transformation = other.Transformation ?? Transformation;
            return this;
        }

        public RequestOptions Placeholder(int resourceId) { PlaceholderId = resourceId; return this; }
        public RequestOptions Error(int resourceId) { ErrorId = resourceId; return this; }
        public RequestOptions SkipMemoryCache(bool skip) { SkipMemoryCacheFlag = skip; return this; }
        public RequestOptions Signature(IKey key) { SignatureKey = key; return this; }
        public RequestOptions FitCenter() { Transformation = "fitCenter"; return this; }
        public RequestOptions CenterCrop() { Transformation = "centerCrop"; return this; }
        public RequestOptions CenterInside() { Transformation = "centerInside"; return this; }

        public static RequestOptions PlaceholderOf(int resourceId) => new RequestOptions().Placeholder(resourceId);
        public static RequestOptions ErrorOf(int resourceId) => new RequestOptions().Error(resourceId);
        public static RequestOptions SkipMemoryCacheOf(bool skip) => new RequestOptions().SkipMemoryCache(skip);
        public static RequestOptions DiskCacheStrategyOf(DiskCacheStrategy strategy) => new RequestOptions { DiskCacheStrategy = strategy };
        public static RequestOptions SignatureOf(IKey key) => new RequestOptions().Signature(key);
        public static RequestOptions FitCenterTransform() => new RequestOptions().FitCenter();
        public static RequestOptions CenterCropTransform() => new RequestOptions().CenterCrop();
    }
}

namespace Com.Bumptech.Glide.Load
{
    public interface IKey { }
}

namespace Com.Bumptech.Glide.Load.Engine
{
    public sealed class DiskCacheStrategy : Java.Lang.Object
    {
        DiskCacheStrategy(string name) { Name = name; }
        public string Name { get; }
        public static DiskCacheStrategy All { get; } = new DiskCacheStrategy("ALL");
        public static DiskCacheStrategy None { get; } = new DiskCacheStrategy("NONE");
        public static DiskCacheStrategy Data { get; } = new DiskCacheStrategy("DATA");
        public static DiskCacheStrategy Resource { get; } = new DiskCacheStrategy("RESOURCE");
        public static DiskCacheStrategy Automatic { get; } = new DiskCacheStrategy("AUTOMATIC");
    }
}

namespace Com.Bumptech.Glide.Signature
{
    public class ObjectKey : Java.Lang.Object, IKey
    {
        public ObjectKey(object obj) { Object = obj; }
        public object Object { get; }
        public override bool Equals(object o) => o is ObjectKey k && Equals(k.Object, Object);
        public override int GetHashCode() => Object?.GetHashCode() ?? 0;
    }
}

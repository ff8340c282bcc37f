// Stand-in for the SegmentedGroup binding (Info.Hoang8f.Android.Segmented): a RadioGroup drawn as
// segments; the tint is kept.
using global::Android.Content;
using global::Android.Graphics;
using global::Android.Util;
using global::Android.Widget;

namespace Info.Hoang8f.Android.Segmented
{
    public class SegmentedGroup : RadioGroup
    {
        public SegmentedGroup(Context context) : base(context) { Orientation = Orientation.Horizontal; }
        public SegmentedGroup(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Horizontal; }

        public Color? TintColor { get; private set; }
        public Color? CheckedTextColor { get; private set; }

        public void SetTintColor(Color tintColor) => TintColor = tintColor;
        public void SetTintColor(Color tintColor, Color checkedTextColor) { TintColor = tintColor; CheckedTextColor = checkedTextColor; }
        /// <summary>
        /// Empty here, so the stored tint colours never change how the segments look.
        /// </summary>
        public void UpdateBackground() { }
    }
}

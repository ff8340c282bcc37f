// Stand-in for MvvmCross's binding descriptions (MvvmCross.Binding): one "Target Source, Key=Value"
// entry of an MvxBind text or of a fluent binding.
namespace MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        OneWay,
        TwoWay,
        OneTime,
        OneWayToSource
    }

    public class MvxBindingDescription
    {
        /// <summary>The target's property name (Text, Click, Visibility, ...).</summary>
        public string TargetName { get; set; }

        /// <summary>Dotted path on the source ("" or "." for the source itself); unused when HasLiteral.</summary>
        public string SourcePath { get; set; }

        public bool HasLiteral { get; set; }
        public object Literal { get; set; }

        /// <summary>Converter name (class name less "Converter"), or null.</summary>
        public string ConverterName { get; set; }
        public object ConverterParameter { get; set; }

        public MvxBindingMode Mode { get; set; }

        public override string ToString()
            => $"{TargetName} {(HasLiteral ? "'" + Literal + "'" : SourcePath)}"
               + (ConverterName != null ? ", Converter=" + ConverterName : "");
    }
}

/*
 * Holds three internal string constants that record version numbers under the names FodyVersion,
 * MethodTimer and Equals.
 */
namespace SellOutApp.Core_Fody
{
    internal class ProcessedByFody
    {
        internal const string FodyVersion = "6.1.0.0";
        internal const string MethodTimer = "3.1.2.0";
        internal const string Equals = "4.0.1.0";
    }
}

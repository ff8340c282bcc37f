/*
 * Lists two warranty operations, Activation and Check, which take the implicit values zero and
 * one.
 */
namespace SellOutApp.Core.ViewModels.Parameters
{
    public enum WarrantyOperation
    {
        Activation,
        Check
    }
}

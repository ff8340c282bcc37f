namespace SellOutApp.Core.ViewModels.Items
{
    /// <summary>
    /// A row of the settings list; rows are grouped into sections by their type.
    /// </summary>
    public interface ISettingItem
    {
    }
}

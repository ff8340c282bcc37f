using System.Collections.Generic;

namespace SellOutApp.Core.Services.Konnector.DTO
{
    /// <summary>
    /// One error the manage-sellout endpoint gives back; an error response's body is a JSON list
    /// of these.
    /// </summary>
    public class TransactionalDataErrorDto
    {
        public TransactionalDataErrorCode Code { get; set; }

        /// <summary>
        /// The values the error is about, by name.
        /// </summary>
        public Dictionary<string, object> Data { get; set; }
    }

    /// <summary>
    /// Why a sell-out was refused; sent as its number.
    /// </summary>
    public enum TransactionalDataErrorCode
    {
        Unknown = 0,
        InvalidData = 1,
        ShopNotPaired = 2,
        AlreadySold = 3,
        NotSold = 4
    }
}

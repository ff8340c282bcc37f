/*
 * A message identified by a Guid string, with its date.
 */
using System;

namespace SellOutApp.Core.Services.Konnector.DTO
{
    public class MessageDTO
    {
        public string Guid { get; set; }
        public DateTime Date { get; set; }
    }
}

// Stand-in for the Konnector and RMIS back office: the JSON bodies, shaped as the app's DTOs
// (Services/Konnector/DTO, Model/Picture, WarrantyCheck, Model/WatchData) write and read them.
namespace SellOutApp.Servers;

public class TokenDto
{
    public string AccessToken { get; set; }
    public DateTime ExpireDate { get; set; }
    public string RefreshToken { get; set; }
}

public class DeviceTokenDto
{
    public int Id { get; set; }
    public string DeviceName { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string RefreshToken { get; set; }
}

public class ShopDevicePairDto
{
    public int Id { get; set; }
    public int? DeviceTokenId { get; set; }
    public string Guid { get; set; }
    public DeviceTokenDto DeviceToken { get; set; }
}

public class AcquireDeviceTokenDto
{
    public ShopDevicePairDto ShopDevicePair { get; set; }
    public string Message { get; set; }
    public string Hash { get; set; }
    public List<string> BrandCodes { get; set; }
}

public class MessageDto
{
    public string Guid { get; set; }
    public DateTime Date { get; set; }
}

public class SearchGuidResultDto
{
    public int ShopId { get; set; }
    public string ShopName { get; set; }
    public int? ShopMasterId { get; set; }
    public string BrandCode { get; set; }
    public string ERPNumber { get; set; }
}

public class PairedDeviceDto
{
    public TokenDto TokenDTO { get; set; }
    public SearchGuidResultDto ShopDTO { get; set; }
    public int DeviceTokenId { get; set; }
}

public class BrandDto
{
    public int Id { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
}

public class UploadTypeDto
{
    public List<BrandDto> Brand { get; set; }
}

public class PictureDto
{
    public string MimeType { get; set; }
    public byte[] Content { get; set; }
    public UploadTypeDto UploadType { get; set; }
}

public class TransactionalDataDto
{
    public int Type { get; set; }
    public int BrandId { get; set; }
    public DateTime Date { get; set; }
    public int ShopId { get; set; }
    public int ShopMasterId { get; set; }
    public string MaterialNr { get; set; }
    public string SerialNr { get; set; }
    public int Quantity { get; set; }
    public int SellOutTranType_Id { get; set; }
    public string CurrencyCode { get; set; }
    public string CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    public int ImportTypeId { get; set; }
    public int TransactionTypeId { get; set; }
    public PictureDto WarrantyCardPicture { get; set; }
    public DateTime? WarrantyDate { get; set; }
    public string WarrantyCardNumber { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public string DeviceName { get; set; }
    public string DeviceCode { get; set; }
    public string StaffName { get; set; }
    public Dictionary<string, string> Metadata { get; set; }
}

/// <summary>
/// Error codes of manage-sellout, sent as numbers in TransactionalDataErrorDto.Code, as the app's
/// TransactionalDataErrorCode numbers them; Data["Error"] names the precise reason.
/// </summary>
public enum SelloutErrorCode
{
    Unknown = 0,
    InvalidData = 1,
    ShopNotPaired = 2,
    AlreadySold = 3,
    NotSold = 4,
}

public class TransactionalDataErrorDto
{
    public int Code { get; set; }
    public Dictionary<string, string> Data { get; set; }
}

public class GenericWarrantyDto
{
    public GenericInfoDto GenericInfo { get; set; }
    public List<GenericEventDto> GenericEvents { get; set; }
}

public class GenericInfoDto
{
    /// <summary>The watch serial; empty for a card not yet paired with a watch.</summary>
    public string Id { get; set; }
    public string Reference { get; set; }
    /// <summary>The warranty card id, in groups of four as printed on the card.</summary>
    public string SecondId { get; set; }
    /// <summary>null: not activated (not sold), true: under warranty, false: expired.</summary>
    public bool? WarrantyStatus { get; set; }
    public string BrandCode { get; set; }
}

public class GenericEventDto
{
    public string Type { get; set; }
    public string DateString { get; set; }
    public string ItemLocationString { get; set; }
    public string ItemNationString { get; set; }
}

public class WatchDataDto
{
    public string Reference { get; set; }
    public string Ean { get; set; }
    public string BrandCode { get; set; }
    public string Name { get; set; }
}

// Seed files (Seed/*.json)

public class SeedShop
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string ERPNumber { get; set; }
    public string Guid { get; set; }
    public string BrandCode { get; set; }
    public int? ShopMasterId { get; set; }
    public string Country { get; set; }
    public int? MaxDevices { get; set; }
    public DateTime QrDate { get; set; }
    /// <summary>A shop the back office has closed: its printed QR code no longer pairs.</summary>
    public bool Closed { get; set; }
}

public class SeedProduct
{
    public string Reference { get; set; }
    public string Ean { get; set; }
    public string BrandCode { get; set; }
    public string Name { get; set; }
    public PictureDto Picture { get; set; }
}

public class SeedEvent
{
    public string Type { get; set; }
    public DateTime Date { get; set; }
    public string Location { get; set; }
    public string Nation { get; set; }
}

public class SeedWarranty
{
    public string BrandCode { get; set; }
    public string Serial { get; set; }
    public string CardId { get; set; }
    public string Reference { get; set; }
    public int? SoldDaysAgo { get; set; }
    public int? SoldShopId { get; set; }
    public List<SeedEvent> Events { get; set; }
}

// Stand-in for the Konnector REST API (tokens, shop pairings, sell-outs, warranty checks, product
// pictures) and the RMIS REST API (product search) that the app calls. Every route is served on
// every URL given with --urls; the app's configuration points Konnector and RMIS at one port each.
using System.Text.Json;
using SellOutApp.Servers;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions
{
    Args = args,
    ContentRootPath = AppContext.BaseDirectory,
});
var office = new BackOffice(Path.Combine(AppContext.BaseDirectory, "Seed"), builder.Configuration);
var app = builder.Build();
var json = BackOffice.Json;

app.Use(async (context, next) =>
{
    await next();
    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {context.Request.Method} {context.Request.Host}{context.Request.Path}{context.Request.QueryString} -> {context.Response.StatusCode}");
});

IResult Json(object body, int status = 200) => Results.Json(body, json, statusCode: status);
IResult Message(string text, int status) => Json(new { Message = text }, status);
IResult Errors(int status, SelloutErrorCode code, string reason, params (string Key, string Value)[] data)
{
    var dict = new Dictionary<string, string> { ["Error"] = reason };
    foreach (var (k, v) in data) dict[k] = v;
    return Json(new List<TransactionalDataErrorDto> { new() { Code = (int)code, Data = dict } }, status);
}
static async Task<T> ReadBody<T>(HttpRequest request) where T : class
{
    try { return await JsonSerializer.DeserializeAsync<T>(request.Body, BackOffice.Json); }
    catch (JsonException) { return null; }
}
IResult Unauthorized() => Errors(401, SelloutErrorCode.Unknown, "Unauthorized", ("Message", "Missing, unknown or expired bearer token"));

// ---- Konnector: tokens --------------------------------------------------------------------------

app.MapPost("/api/token/device", async (HttpRequest request) =>
{
    var body = await ReadBody<AcquireDeviceTokenDto>(request);
    lock (office.Lock)
    {
        if (body?.Message == null || body.Hash == null)
            return Message("Invalid pairing request", 400);
        if (office.Sign(body.Message) != body.Hash)
            return Message("Invalid pairing code: hash mismatch", 400);
        MessageDto message;
        try { message = JsonSerializer.Deserialize<MessageDto>(body.Message, json); }
        catch (JsonException) { return Message("Invalid pairing code: unreadable message", 400); }
        if (body.ShopDevicePair?.Guid != null && body.ShopDevicePair.Guid != message?.Guid)
            return Message("Invalid pairing request: guid mismatch", 400);

        var shop = office.Shops.FirstOrDefault(s => !s.Closed && string.Equals(s.Guid, message?.Guid, StringComparison.OrdinalIgnoreCase));
        if (shop == null)
            return Message($"Shop with guid {message?.Guid} doesn't exist", 400);
        if (body.BrandCodes == null || !body.BrandCodes.Contains(shop.BrandCode))
            return Message($"Device is not authorised for brand {shop.BrandCode}", 401);

        // A phone that is already paired sends its device id and refresh token: it keeps its id.
        var sent = body.ShopDevicePair?.DeviceToken;
        var device = body.ShopDevicePair?.DeviceTokenId is int id && office.Devices.TryGetValue(id, out var known)
                     && sent?.RefreshToken != null && sent.RefreshToken == known.RefreshToken ? known : null;
        if (device != null && device.ShopIds.Contains(shop.Id))
            return Message($"Device {device.Id} is already paired with shop {shop.Id}", 400);
        if (office.DevicesPairedWith(shop.Id) >= office.MaxDevices(shop))
            return Message($"Shop {shop.Id} has reached its {office.MaxDevices(shop)} devices", 406);

        device ??= office.NewDevice();
        device.DeviceName = sent?.DeviceName ?? device.DeviceName;
        device.FirstName = sent?.FirstName ?? device.FirstName;
        device.LastName = sent?.LastName ?? device.LastName;
        device.Email = sent?.Email ?? device.Email;
        device.ShopIds.Add(shop.Id);
        Console.WriteLine($"  paired device {device.Id} ({device.DeviceName}, {device.FirstName} {device.LastName}) with shop {shop.Id} {shop.Name}");
        return Json(new PairedDeviceDto { TokenDTO = office.IssueToken(device), ShopDTO = BackOffice.ToDto(shop), DeviceTokenId = device.Id });
    }
});

app.MapPost("/api/token/device/refresh", async (HttpRequest request) =>
{
    // The app posts the refresh token as a JSON string.
    var text = await new StreamReader(request.Body).ReadToEndAsync();
    string refresh;
    try { refresh = JsonSerializer.Deserialize<string>(text, json); }
    catch (JsonException) { refresh = text.Trim(); }
    lock (office.Lock)
    {
        var device = string.IsNullOrEmpty(refresh) ? null : office.Devices.Values.FirstOrDefault(d => d.RefreshToken == refresh);
        if (device == null)
            return Message("Unknown refresh token", 401);
        return Json(new PairedDeviceDto { TokenDTO = office.IssueToken(device), DeviceTokenId = device.Id });
    }
});

// ---- Konnector: pairings ------------------------------------------------------------------------

app.MapGet("/api/pairs/device/{deviceTokenId:int}", (HttpRequest request, int deviceTokenId, string brands) =>
{
    lock (office.Lock)
    {
        var device = office.Authenticate(request);
        if (device == null) return Unauthorized();
        if (device.Id != deviceTokenId) return Message($"Token does not belong to device {deviceTokenId}", 403);

        // brands is a JSON array of codes (URL-encoded by the app); a comma list is read too.
        List<string> codes = null;
        if (!string.IsNullOrWhiteSpace(brands))
        {
            try { codes = JsonSerializer.Deserialize<List<string>>(brands, json); }
            catch (JsonException) { codes = brands.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList(); }
        }
        return Json(office.Shops
            .Where(s => device.ShopIds.Contains(s.Id) && (codes == null || codes.Contains(s.BrandCode)))
            .Select(BackOffice.ToDto).ToList());
    }
});

app.MapDelete("/api/pairs/devices/{deviceTokenId:int}/shops/{shopId:int}", (HttpRequest request, int deviceTokenId, int shopId) =>
{
    lock (office.Lock)
    {
        var device = office.Authenticate(request);
        if (device == null) return Unauthorized();
        if (device.Id != deviceTokenId) return Message($"Token does not belong to device {deviceTokenId}", 403);
        if (!device.ShopIds.Remove(shopId))
            return Message($"Device {deviceTokenId} is not paired with shop {shopId}", 410);
        Console.WriteLine($"  unpaired device {deviceTokenId} from shop {shopId}");
        return Message($"Device {deviceTokenId} unpaired from shop {shopId}", 200);
    }
});

// ---- Konnector: sell-outs -----------------------------------------------------------------------

app.MapPost("/api/transactional-data/manage-sellout/device-id/{id}", async (HttpRequest request, string id) =>
{
    var sale = await ReadBody<TransactionalDataDto>(request);
    lock (office.Lock)
    {
        var device = office.Authenticate(request);
        if (device == null) return Unauthorized();
        if (device.Id.ToString() != id)
            return Errors(403, SelloutErrorCode.InvalidData, "DeviceMismatch", ("DeviceId", id));
        if (sale == null || string.IsNullOrWhiteSpace(sale.SerialNr) || string.IsNullOrWhiteSpace(sale.MaterialNr) || sale.Quantity == 0)
            return Errors(400, SelloutErrorCode.InvalidData, "InvalidData", ("Message", "ShopId, MaterialNr, SerialNr and Quantity are required"));

        var shop = office.Shops.FirstOrDefault(s => s.Id == sale.ShopId);
        if (shop == null || !device.ShopIds.Contains(shop.Id))
            return Errors(403, SelloutErrorCode.ShopNotPaired, "ShopNotPaired", ("ShopId", sale.ShopId.ToString()), ("DeviceId", id));
        var product = office.FindProduct(sale.MaterialNr);
        if (product != null && product.BrandCode != shop.BrandCode)
            return Errors(403, SelloutErrorCode.ShopNotPaired, "WrongBrand", ("MaterialNr", sale.MaterialNr), ("BrandCode", product.BrandCode), ("ShopBrandCode", shop.BrandCode));

        bool isReturn = sale.Quantity < 0 || sale.SellOutTranType_Id == 12;
        var record = office.FindBySerial(shop.BrandCode, sale.SerialNr);
        var when = (sale.WarrantyDate ?? sale.Date) == default ? DateTime.Today : (sale.WarrantyDate ?? sale.Date);

        if (isReturn)
        {
            if (record?.SoldOn == null)
                return Errors(409, SelloutErrorCode.NotSold, "SerialNotSold", ("SerialNr", sale.SerialNr));
            record.SoldOn = null;
            record.Events.Add(new SeedEvent { Type = "Return", Date = sale.Date == default ? DateTime.Today : sale.Date.Date, Location = shop.Name, Nation = shop.Country });
        }
        else
        {
            if (record?.SoldOn != null)
                return Errors(409, SelloutErrorCode.AlreadySold, "SerialAlreadySold", ("SerialNr", sale.SerialNr));
            var card = string.IsNullOrWhiteSpace(sale.WarrantyCardNumber) ? null : office.FindByCard(shop.BrandCode, sale.WarrantyCardNumber);
            if (card != null && card.Serial != null && BackOffice.Normalize(card.Serial) != BackOffice.Normalize(sale.SerialNr))
                return Errors(409, SelloutErrorCode.AlreadySold, "CardAlreadyPaired", ("WarrantyCardNumber", sale.WarrantyCardNumber), ("SerialNr", sale.SerialNr));

            if (card != null && card.Serial == null)
            {
                // Activation of a blank card: it now carries this watch.
                if (record != null)
                {
                    record.CardId = card.CardId;
                    record.Events.AddRange(card.Events);
                    office.Warranty.Remove(card);
                }
                else
                {
                    record = card;
                    record.Serial = sale.SerialNr.ToUpperInvariant();
                    record.Reference = product?.Reference ?? sale.MaterialNr;
                }
                record.Events.Add(new SeedEvent { Type = "Card paired", Date = when.Date, Location = shop.Name, Nation = shop.Country });
            }
            record ??= card;
            if (record == null)
            {
                // A watch the back office did not know yet.
                record = new WarrantyRecord
                {
                    BrandCode = shop.BrandCode, Serial = sale.SerialNr.ToUpperInvariant(),
                    Reference = product?.Reference ?? sale.MaterialNr,
                    CardId = string.IsNullOrWhiteSpace(sale.WarrantyCardNumber) ? null : sale.WarrantyCardNumber.ToUpperInvariant(),
                };
                office.Warranty.Add(record);
            }
            office.MarkSold(record, when, shop);
        }

        office.Sales.Add(sale);
        Console.WriteLine($"  {(isReturn ? "return" : "sale")} #{office.Sales.Count}: shop {shop.Id}, {sale.MaterialNr} serial {sale.SerialNr}, card {sale.WarrantyCardNumber}, by device {id}");
        return Json(new { Id = office.Sales.Count });
    }
});

// ---- Konnector: warranty check and product pictures ---------------------------------------------

app.MapGet("/api/warrantyCheck/{brandCode}/{id}", (HttpRequest request, string brandCode, string id) =>
{
    lock (office.Lock)
    {
        if (office.Authenticate(request) == null) return Unauthorized();
        var record = office.FindBySerial(brandCode, id) ?? office.FindByCard(brandCode, id);
        if (record == null)
            return Message($"No watch or card {id} for brand {brandCode}", 400);
        return Json(office.ToDto(record));
    }
});

app.MapGet("/api/products/{reference}/picture", (HttpRequest request, string reference) =>
{
    lock (office.Lock)
    {
        if (office.Authenticate(request) == null) return Unauthorized();
        var product = office.FindProduct(reference);
        if (product?.Picture == null)
            return Message($"No picture for {reference}", 404);
        return Json(new PictureDto
        {
            MimeType = product.Picture.MimeType,
            Content = product.Picture.Content,
            UploadType = new UploadTypeDto
            {
                Brand = new() { new BrandDto { Id = int.Parse(product.BrandCode), Code = product.BrandCode, Name = BackOffice.BrandNames.GetValueOrDefault(product.BrandCode) } },
            },
        });
    }
});

// ---- RMIS: product search -----------------------------------------------------------------------

app.MapGet("/products/search", (HttpRequest request, string pattern, string brandCodes, string exact) =>
{
    // The app's RMIS client sends Basic credentials, not a Konnector token.
    if (!request.Headers.Authorization.ToString().StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        return Message("Basic authorization required", 401);
    if (string.IsNullOrWhiteSpace(pattern))
        return Message("pattern is required", 400);
    bool isExact = !bool.TryParse(exact, out var e) || e;
    var codes = (brandCodes ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    var key = BackOffice.Normalize(pattern).Replace(".", "");
    bool Matches(string value)
    {
        var v = BackOffice.Normalize(value).Replace(".", "");
        return isExact ? v == key : v.Contains(key);
    }
    return Json(office.Catalogue
        .Where(p => (codes.Length == 0 || codes.Contains(p.BrandCode)) && (Matches(p.Reference) || Matches(p.Ean)))
        .Select(p => new WatchDataDto { Reference = p.Reference, Ean = p.Ean, BrandCode = p.BrandCode, Name = p.Name })
        .ToList());
});

// ---- Start: print each shop's pairing QR text ---------------------------------------------------

Console.WriteLine("Pairing QR codes (QR_CODE text per shop):");
foreach (var shop in office.Shops)
{
    Console.WriteLine($"shop {shop.Id} brand {shop.BrandCode} ERP {shop.ERPNumber} master {shop.ShopMasterId?.ToString() ?? "-"} guid {shop.Guid} \"{shop.Name}\"{(shop.Closed ? " CLOSED: pairing answers 'doesn't exist'" : "")}");
    Console.WriteLine($"  QR {office.QrText(shop)}");
}
app.Run();

// Two types are named Brand: the class SellOutApp.Core.Model.Brand (a shop's brand record) and the
// enum SellOutApp.Core.Services.Brand (the brands the app knows). Files that import both
// namespaces and write a bare Brand mean the enum; inside SellOutApp.Core.Model the class still
// wins, as a member of that namespace.
global using Brand = SellOutApp.Core.Services.Brand;

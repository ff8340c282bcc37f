/*
 * Shows the result of a warranty lookup. Prepare receives the warranty data. Initialize then
 * fetches the product picture for its reference from the Konnector service and derives the brand
 * code from the same reference. The picture response is read as JSON whose Content becomes
 * ImageBytes, and GoHomeCommand navigates to the home view model.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using SellOutApp.Core.Model;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Interfaces;
using SellOutApp.Core.ViewModels.Base;
using SellOutApp.Core.ViewModels.Parameters;
using SellOutApp.Core.WarrantyCheck;

namespace SellOutApp.Core.ViewModels
{
    public class WarrantyCheckViewModel : BaseApplicationMvxViewModel<GenericWarrantyDto>
    {
        private readonly IKonnectorRestService _konnector;
        private GenericWarrantyDto _warrantyInfo;
        private byte[] _imageBytes;
        private string _brandCode;
        private IMvxAsyncCommand _goHomeCommad;

        public GenericWarrantyDto WarrantyInfo
        {
            get { return _warrantyInfo; }
            set { SetProperty(ref _warrantyInfo, value); }
        }

        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            set { SetProperty(ref _imageBytes, value); }
        }

        public string BrandCode
        {
            get { return _brandCode; }
            set { SetProperty(ref _brandCode, value); }
        }

        public IMvxAsyncCommand GoHomeCommand
        {
            get
            {
                return _goHomeCommad ?? (_goHomeCommad = new MvxAsyncCommand(async () =>
                    await Navigate<HomeViewModel>()));
            }
        }

        public WarrantyCheckViewModel(IMvxNavigationService navigationService, IKonnectorRestService konnector) : base(navigationService)
        {
            _konnector = konnector;
        }

        public override void Prepare(GenericWarrantyDto parameter) => WarrantyInfo = parameter;

        /// <summary>
        /// Reads WarrantyInfo, which Prepare sets. Its GenericInfo.Reference feeds both the picture
        /// request and the brand code lookup.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            IsLoading = true;
            var getImageRequest = await _konnector.GetProductPicture(WarrantyInfo.GenericInfo.Reference);
            var content = await getImageRequest.Content.ReadAsStringAsync();
            // The view receives the picture bytes through the change notification that SetProperty
            // raises on ImageBytes.
            ImageBytes = JsonConvert.DeserializeObject<Picture>(content).Content;
            BrandCode = SettingsWrapper.BrandCodeForEanOrReference(WarrantyInfo.GenericInfo.Reference);
            IsLoading = false;
        }
    }
}

// Stand-in for MvvmCross's MvxViewModelRequest (MvvmCross.ViewModels): what the navigation service
// hands to the presenter: the view model type, the loaded instance and the navigation parameter.
using System;

namespace MvvmCross.ViewModels
{
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; set; }

        /// <summary>The view model, already constructed, prepared, its Initialize started.</summary>
        public IMvxViewModel ViewModelInstance { get; set; }

        /// <summary>The navigation parameter (null when none).</summary>
        public object Parameter { get; set; }
    }
}

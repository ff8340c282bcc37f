namespace MvvmCross.Platforms.Android { }

namespace MvvmCross { }

using System.Reflection;
using System.Runtime.CompilerServices;
using SellOutApp.Core.ViewModels;
using Xunit;
using ZXing;

namespace SellOutApp.Tests.Core
{
    /// <summary>
    /// BarcodeScanViewModel's EAN-13 rule (IsCorrectRefFormat). The device's ZXing.Net neither draws nor
    /// decodes an EAN-13 with a wrong check digit, so the rule is reached here, on a view model whose
    /// constructor did not run (the rule reads no state).
    /// </summary>
    public class BarcodeRulesTests
    {
        static bool IsCorrectRefFormat(string code, BarcodeFormat format)
        {
            var viewModel = RuntimeHelpers.GetUninitializedObject(typeof(BarcodeScanViewModel));
            var rule = typeof(BarcodeScanViewModel).GetMethod("IsCorrectRefFormat", BindingFlags.Instance | BindingFlags.NonPublic);
            return (bool)rule.Invoke(viewModel, new object[] { code, format });
        }

        [Theory]
        [InlineData("7611608106419", BarcodeFormat.EAN_13, true)]
        [InlineData("4006381333931", BarcodeFormat.EAN_13, true)]
        [InlineData("7612356000000", BarcodeFormat.EAN_13, false)] // check digit should be 4
        [InlineData("7611608106418", BarcodeFormat.EAN_13, false)] // check digit should be 9
        [InlineData("761160810641", BarcodeFormat.EAN_13, false)]
        [InlineData("76116081064190", BarcodeFormat.EAN_13, false)]
        [InlineData("761160810641X", BarcodeFormat.EAN_13, false)]
        [InlineData("7611608106419", BarcodeFormat.DATA_MATRIX, false)]
        public void Ean13IsTakenOnlyWithThirteenDigitsAndItsCheckDigit(string code, BarcodeFormat format, bool taken)
        {
            Assert.Equal(taken, IsCorrectRefFormat(code, format));
        }
    }
}

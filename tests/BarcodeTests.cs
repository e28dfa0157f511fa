/*
 * Checks how BarcodeConfiguration packs typed values into barcodes of at most BarcodeSize
 * characters, which values it refuses, and what Code128.Encode wraps around its data.
 */
using System;
using System.Linq;
using MethodicDescriptionLib.Enums;
using MethodicDescriptionLib.Publication;
using Xunit;

namespace Tests
{
    public class BarcodeTests
    {
        [Fact]
        public void ValuesArePackedInOrderIntoBarcodesNoLongerThanTheSize()
        {
            BarcodeConfiguration configuration = new BarcodeConfiguration { BarcodeSize = 20 };
            BarcodeValue[] values =
            {
                new BarcodeValue(12.5), new BarcodeValue(new DateTime(2027, 3, 9)), new BarcodeValue("SER-1"),
                new BarcodeValue(42L, BarcodeValueSystemType.ReagentSerie), new BarcodeValue(0.001)
            };

            // ToArray runs the whole generation, so every barcode is built before the assertions.
            string[] barcodes = configuration.GenerateBarcodesAlt(values).ToArray();

            // Each value is written as a type letter, a two-digit length and its text, e.g. "N04"
            // + "12.5" and the date as "D06" + "270309"; those two make 16 characters, and adding
            // "T05SER-1" would give 24 > 20, so a new barcode starts; likewise "N050.001" would
            // take the second from 13 to 21.
            Assert.Equal(new[] { "N0412.5D06270309", "T05SER-1R0242", "N050.001" }, barcodes);
            Assert.All(barcodes, b => Assert.True(b.Length <= 20));
        }

        [Fact]
        public void TooManyDigitsOrTooLongANameCannotBeEncoded()
        {
            BarcodeConfiguration configuration = new BarcodeConfiguration { BarcodeSize = 20 };
            // Nine whole digits still encode without throwing; each call below goes past a limit.
            configuration.GenerateBarcodesAlt(new[] { new BarcodeValue(123456789.0), new BarcodeValue(0.000123456789) }).ToArray();

            Assert.Contains("number is too long", Assert.ThrowsAny<Exception>(() => configuration.GenerateBarcodesAlt(new[] { new BarcodeValue(1234567890.0) })).Message);
            Assert.Contains("number is too long", Assert.ThrowsAny<Exception>(() => configuration.GenerateBarcodesAlt(new[] { new BarcodeValue(1.23456789012) })).Message);
            Assert.Contains("name is too long", Assert.ThrowsAny<Exception>(() => configuration.GenerateBarcodesAlt(new[] { new BarcodeValue("ABCDEFGHIJKLMNOPQR") })).Message);
        }

        [Fact]
        public void Code128HasStartDataCheckSymbolAndStop()
        {
            // check = (104 + 33*1 + 34*2) mod 103 = 102, written as 102 + 100
            Assert.Equal("\u00CCAB\u00CA\u00CE", Code128.Encode("AB"));
            // check = (104 + 17*1 + 16*2) mod 103 = 50, written as 50 + 32
            Assert.Equal("\u00CC10R\u00CE", Code128.Encode("10"));
        }
    }
}

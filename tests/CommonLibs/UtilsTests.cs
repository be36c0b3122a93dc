/*
 * Exercises the shared utilities: config-file compression round trips, time, amount and number
 * validation, and display-text lookup. The compression test writes a real file into
 * ProgramServices.StorageDirectory so that CompressFiles can read it. That is one reason the class
 * installs services through RestoresGlobals and runs in the commonlibs collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BrameVan.Common.Utils;
using Xunit;

namespace Tests.CommonLibs
{
    [Collection("commonlibs")]
    public class UtilsTests : RestoresGlobals
    {
        [Fact]
        public void ConfigFilesSurviveACompressionRoundTrip()
        {
            string onDisk = Path.Combine(ProgramServices.StorageDirectory, "def_ICCOpt.xml");
            // The é checks that a non-ASCII character read from disk survives compression and
            // decompression.
            File.WriteAllText(onDisk, "<Options>é</Options>");

            // A null value means the file at the key's path is read; a non-null value is stored as
            // given. Either way, the archive entry is named by the file name alone, so
            // C:\cfg\layout.xml comes back as layout.xml.
            byte[] zip = CompressionHelper.CompressFiles(new Dictionary<string, string>
            {
                { onDisk, null },                                   // read from disk
                { @"C:\cfg\layout.xml", "<Layout/>" },              // given content, stored under its file name
                { Path.Combine(ProgramServices.StorageDirectory, "missing.xml"), null }, // no such file: skipped
            });
            Dictionary<string, string> files = CompressionHelper.DecompressConfigFiles(zip);

            // The count is 2 because the missing file is dropped rather than stored as empty.
            Assert.Equal(2, files.Count);
            Assert.Equal("<Options>é</Options>", files["def_ICCOpt.xml"]);
            Assert.Equal("<Layout/>", files["layout.xml"]);
        }

        [Fact]
        public void EmptyOrBrokenArchivesGiveNothing()
        {
            // On empty input the two calls differ: DecompressFiles gives null, while
            // DecompressConfigFiles gives an empty dictionary. Bytes that are not a zip give an
            // empty result rather than an exception.
            Assert.Null(CompressionHelper.DecompressFiles(new byte[0]));
            Assert.Empty(CompressionHelper.DecompressConfigFiles(new byte[0]));
            Assert.Empty(CompressionHelper.DecompressFiles(Encoding.ASCII.GetBytes("not a zip archive")));
        }

        [Fact]
        public void TimeRulesRejectZeroShortAndInvertedSpans()
        {
            var min = TimeSpan.FromMinutes(5);
            // Of these two inputs, zero is rejected, while minus one second passes.
            Assert.False(ValidationUtils.TimeValidator.IsValidTimeSpan(TimeSpan.Zero));
            Assert.True(ValidationUtils.TimeValidator.IsValidTimeSpan(TimeSpan.FromSeconds(-1)));
            Assert.True(ValidationUtils.TimeValidator.IsValidTimeSpan(min, min));
            // Against a five-minute minimum, exactly five minutes passes by default. Passing false
            // as the third argument makes that equal case fail, and four minutes fails either way.
            Assert.False(ValidationUtils.TimeValidator.IsValidTimeSpan(min, min, false));
            Assert.False(ValidationUtils.TimeValidator.IsValidTimeSpan(TimeSpan.FromMinutes(4), min));
            // A range whose start equals its end is rejected, while one minute to five minutes is
            // accepted.
            Assert.False(ValidationUtils.TimeValidator.IsValidTimeSpanRange(min, min));
            Assert.True(ValidationUtils.TimeValidator.IsValidTimeSpanRange(TimeSpan.FromMinutes(1), min));
            Assert.True(ValidationUtils.TimeValidator.IsValidateDate("17/01/2025", "dd/MM/yyyy"));
            // The date text must match the given format: the same day written as year-month-day
            // fails against dd/MM/yyyy.
            Assert.False(ValidationUtils.TimeValidator.IsValidateDate("2025-01-17", "dd/MM/yyyy"));
        }

        [Fact]
        public void AmountRulesAcceptUnitsAndRejectText()
        {
            string text = "1.5M";
            // 1.5M with its unit passes. Plain text fails and returns a non-empty message through
            // the out parameter.
            Assert.True(ValidationUtils.AmountValidator.ValidateAmount(ref text, false, out string error));
            text = "abc";
            Assert.False(ValidationUtils.AmountValidator.ValidateAmount(ref text, false, out error));
            Assert.NotEqual(string.Empty, error);

            // 0k counts as a zero amount; the empty string and plain text do not.
            Assert.True(ValidationUtils.AmountValidator.IsZeroAmountString("0k"));
            Assert.False(ValidationUtils.AmountValidator.IsZeroAmountString(""));
            Assert.False(ValidationUtils.AmountValidator.IsZeroAmountString("abc"));
        }

        [Fact]
        public void NumberRangeRejectsADigitStringBeyondInt32()
        {
            // As the idle-lock minutes field checks its text (GeneralSettingsControl): a long digit string is out of range.
            Assert.False(BrameVan.Portable.Utils.Validator.IsNumberInRange("99999999999", 1, 480));
            Assert.True(BrameVan.Portable.Utils.Validator.IsNumberInRange("480", 1, 480));
        }

        [Fact]
        public void DisplayTextsComeFromTheShippedResource()
        {
            var texts = new AppMessageDisplayUtils();
            Assert.Equal("Buys", texts.GetDisplayText("BUYS_TEXT_PROPER_CASE"));
            Assert.Equal("Version unsupported app X", texts.GetDisplayText("ID_VERSION_UNSUPPORTED_APP", new object[] { "X" }));
            // A missing key gives null when called without arguments but an empty string when
            // arguments are given; for a present key, the arguments are filled into the text.
            Assert.Null(texts.GetDisplayText("NO_SUCH_KEY"));
            Assert.Equal(string.Empty, texts.GetDisplayText("NO_SUCH_KEY", new object[] { "X" }));
        }
    }
}

/*
 * Checks the MSSDUtils string and number helpers on the kind of input the driver receives: fields
 * split from a delimited argument, numbers read from text, and the left and right ends of a date
 * stamp or a path.
 */
using System;
using MSSDUtils;
using Xunit;

namespace Driver_GALDERO_V40.Tests
{
    public class MSSDUtilsTests
    {
        [Fact]
        public void sysExtractString_LeOsCamposDoArgumentoImpdoc()
        {
            // /IMPDOC (Primavera): tipo*série*número*filial*cópias*report
            string sDados = "FA*A*123*000*2*GCPVLS01";

            // Field positions start at 1, and a position past the last field or an empty input
            // gives "".
            Assert.Equal("FA", cStrings.sysExtractString(sDados, 1, "*"));
            Assert.Equal("123", cStrings.sysExtractString(sDados, 3, "*"));
            Assert.Equal("GCPVLS01", cStrings.sysExtractString(sDados, 6, "*"));
            Assert.Equal("", cStrings.sysExtractString(sDados, 7, "*"));
            Assert.Equal("", cStrings.sysExtractString("", 2, "*"));
        }

        [Fact]
        public void sysStringToInt_DaZeroQuandoNaoHaNumero()
        {
            // Null, empty and non-numeric text all give 0 instead of throwing.
            Assert.Equal(42, cConversions.sysStringToInt("42"));
            Assert.Equal(0, cConversions.sysStringToInt(""));
            Assert.Equal(0, cConversions.sysStringToInt(null));
            Assert.Equal(0, cConversions.sysStringToInt("DCO"));
        }

        [Fact]
        public void sysLeftESysRight_CortamETextoCurtoFicaInteiro()
        {
            // The stamp starts with yyyyMMdd and ends with the three digits of the milliseconds,
            // which is what the two cuts below check.
            string sStamp = cConversions.sysDateToStringStamp(new DateTime(2023, 1, 11, 14, 5, 9, 250));

            Assert.Equal("20230111", cStrings.sysLeft(sStamp, 8));
            Assert.Equal("250", cStrings.sysRight(sStamp, 3));
            // When the text is shorter than the requested length, it is returned whole.
            Assert.Equal("ab", cStrings.sysLeft("ab", 8));
            Assert.Equal(@"\", cStrings.sysRight(@"C:\API\", 1));
            Assert.Equal("ab", cStrings.sysRight("ab", 5));
        }
    }
}

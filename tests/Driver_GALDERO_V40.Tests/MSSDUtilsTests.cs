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
            // /IMPDOC: tipo*email*número*série*cópias*impressora
            string s_IDProduto = "FA*cliente@exemplo.pt*123*A*2*HP LaserJet";

            Assert.Equal("FA", cStrings.sysExtractString(s_IDProduto, 1, "*"));
            Assert.Equal("123", cStrings.sysExtractString(s_IDProduto, 3, "*"));
            Assert.Equal("HP LaserJet", cStrings.sysExtractString(s_IDProduto, 6, "*"));
            Assert.Equal("", cStrings.sysExtractString(s_IDProduto, 7, "*"));
            Assert.Equal("", cStrings.sysExtractString("", 2, "*"));
        }

        [Fact]
        public void sysStringToInt_DaZeroQuandoNaoHaNumero()
        {
            Assert.Equal(42, cConversions.sysStringToInt("42"));
            Assert.Equal(0, cConversions.sysStringToInt(""));
            Assert.Equal(0, cConversions.sysStringToInt(null));
            Assert.Equal(0, cConversions.sysStringToInt("DCO"));
        }

        [Fact]
        public void sysLeftESysRight_CortamETextoCurtoFicaInteiro()
        {
            string sStamp = cConversions.sysDateToStringStamp(new DateTime(2023, 1, 11, 14, 5, 9, 250));

            Assert.Equal("20230111", cStrings.sysLeft(sStamp, 8));
            Assert.Equal("250", cStrings.sysRight(sStamp, 3));
            Assert.Equal("ab", cStrings.sysLeft("ab", 8));
            Assert.Equal(@"\", cStrings.sysRight(@"C:\API\", 1));
            Assert.Equal("ab", cStrings.sysRight("ab", 5));
        }
    }
}

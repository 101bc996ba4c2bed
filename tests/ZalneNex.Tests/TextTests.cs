/*
 * Tests the ZalneNex.Utility string helpers, the full/half-width converters, MD5 hashing and the
 * PublicFunc IP, null and deep-clone helpers, each against fixed inputs and expected outputs. The
 * key-value parser is fed once from a temporary file and once from a string, with trimming on and
 * off. The hex helpers are checked by round trip and by an odd-length input. MD5 is checked under
 * its default encoding, under UTF-8, on empty text, and from many threads at once. The only state
 * shared is the temporary file, which is deleted right after it is parsed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZalneNex.Utility;

namespace ZalneNex.Tests
{
    public class TextTests
    {
        [Fact]
        public void DlStrParsesKeyValueLinesAndHex()
        {
            string file = Path.GetTempFileName();
            // The input mixes CRLF and LF line ends and holds a blank line, a repeated key "a", a
            // value with a second separator, a line with no separator and an empty key. The
            // expected result shows that the first "a" is kept, that "c=x=y" keeps only "x", that
            // "none" is dropped and that "=z" gives the key "".
            File.WriteAllText(file, "a=1\r\nb=2\n\na=3\nc=x=y\nnone\n=z\n");
            var kv = DlStr.ParseLineToKV2(file, '=');
            // The file is deleted before the assert so that a failed comparison leaves no
            // temporary file behind.
            File.Delete(file);
            Assert.Equal(new Dictionary<string, string> { { "a", "1" }, { "b", "2" }, { "c", "x" }, { "", "z" } }, kv);
            // With trimming on, " k = v " becomes "k" and "v", and " = z" is dropped because its
            // trimmed key is empty; the untrimmed file parse above kept the empty key.
            Assert.Equal(new Dictionary<string, string> { { "k", "v" }, { "b", "2" } },
                DlStr.ParseLineToKV(" k = v \n = z\nb=2", '=', true));
            Assert.Equal(" k ", Assert.Single(DlStr.ParseLineToKV(" k = v ", '=', false)).Key);

            string hex = DlStr.StringToUnicodeHexString("A中");
            // "A" is U+0041 and "中" is U+4E2D; each UTF-16 code unit is written low byte first,
            // giving 41 00 and then 2D 4E.
            Assert.Equal("41002D4E", hex);
            Assert.Equal("A中", DlStr.StringFromUnicodeHexString(hex));
            // Spaces between pairs are ignored and lower-case digits are accepted; "0A1" leaves a
            // half pair, so parsing throws FormatException.
            Assert.Equal(new byte[] { 0x0A, 0x1B }, DlStr.strToToHexByte("0A 1b"));
            Assert.Throws<FormatException>(() => DlStr.strToToHexByte("0A1"));
            // A null array gives an empty string instead of an exception.
            Assert.Equal("", DlStr.byteToHexStr(null));
        }

        [Fact]
        public void DbcToSbcConvertsFullAndHalfWidth()
        {
            // Full-width letters, digits and symbols, and the ideographic space, map to ASCII;
            // ToDBC maps them back.
            Assert.Equal("AB1 !~", DbcToSbc.ToSBC("ＡＢ１　！～"));
            Assert.Equal("ＡＢ１　！～", DbcToSbc.ToDBC("AB1 !~"));
            // A character with no half-width counterpart, such as a CJK ideograph, passes through
            // unchanged.
            Assert.Equal("中", DbcToSbc.ToDBC("中"));
            // Control characters are no printable characters: CR, LF and TAB stay.
            Assert.Equal("第１行\r\n第２行\tＸ", DbcToSbc.ToDBC("第1行\r\n第2行\tX"));
        }

        [Fact]
        public void MD5HashingUsesGb2312ByDefault()
        {
            // MD5 of the GB2312 bytes D6 D0 CE C4.
            Assert.Equal("bcce109775e8e1972e9f5fcda3e12895", MD5Hashing.HashString("中文"));
            // The same text encoded as UTF-8 gives other bytes and so another digest, which shows
            // the one-argument overload does not hash UTF-8.
            Assert.NotEqual(MD5Hashing.HashString("中文"), MD5Hashing.HashString("utf-8", "中文"));
            // Two hex digits a byte: the 0x00 and 0x0? bytes keep their zeros.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Hashing.HashString("utf-8", "abc"));
            // Empty input still hashes, giving the digest of zero bytes.
            Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", MD5Hashing.HashString(""));
            // Threads sharing the hasher each get the right digest.
            string[] got = new string[4000];
            // 4000 parallel calls share one hasher; any corruption of its state would show as a
            // wrong digest in some slot.
            System.Threading.Tasks.Parallel.For(0, got.Length, i => got[i] = MD5Hashing.HashString("utf-8", "abc"));
            Assert.All(got, h => Assert.Equal("900150983cd24fb0d6963f7d28e17f72", h));
        }

        /// <summary>
        /// Marked Serializable so that DeepClone can copy it; Items is a reference field, so it
        /// shows whether the copy shares the list.
        /// </summary>
        [Serializable]
        public class Box { public string Name; public List<int> Items = new List<int>(); }

        /// <summary>
        /// Has no Serializable mark, and DeepClone returns null for it.
        /// </summary>
        public class Plain { public int X; }

        [Fact]
        public void PublicFuncCheckIpIsNullAndDeepClone()
        {
            Assert.True(PublicFunc.CheckIP("192.168.0.255"));
            Assert.False(PublicFunc.CheckIP("256.1.1.1"));
            Assert.False(PublicFunc.CheckIP("1.2.3"));
            Assert.False(PublicFunc.CheckIP("1.2.3.x"));
            // An address needs exactly four dot-separated parts, each made of digits and in the
            // range 0..255.
            Assert.False(PublicFunc.CheckIP("1.2.-3.4"));

            Assert.Equal("x", PublicFunc.IsNull(DBNull.Value, "x"));
            Assert.Equal("x", PublicFunc.IsNull(null, "x"));
            // An empty string is not null, so it is returned as is rather than replaced.
            Assert.Equal("", PublicFunc.IsNull("", "x"));

            var box = new Box { Name = "a" };
            box.Items.Add(1);
            var copy = (Box)PublicFunc.DeepClone(box);
            // Added after cloning; the copy still holding only {1} shows the list was copied, not
            // shared.
            box.Items.Add(2);
            Assert.Equal("a", copy.Name);
            Assert.Equal(new[] { 1 }, copy.Items);
            Assert.Null(PublicFunc.DeepClone(new Plain()));
            Assert.Null(PublicFunc.DeepClone(null));
        }
    }
}

/*
 * Tests for the InaCryptCompress component and the licence checks. Each test builds fresh
 * instances through Make, encodes data with one action and cipher mode, and checks that decoding
 * restores the input or fails with a given Error code. The streaming test shows the call order:
 * Begin, Encode or Decode on pieces of any size, then End, with pieces joined by ConcatData.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using Xunit;
using Zenrevex.InaCryptCompress;
using Zenrevex.InaSetup;
using ZAction = Zenrevex.InaCryptCompress.Action;
using ZException = Zenrevex.InaCryptCompress.Exception;

public class ZenrevexTests
{
    /// <summary>
    /// Both sides of a round trip need the same settings: WrongPasswordOrKeySizeFails shows that
    /// the right password with a 16 key size still fails to decode.
    /// </summary>
    static InaCryptCompress Make(ZAction action, CryptMode mode, string password = "secret")
    {
        return new InaCryptCompress { Action = action, CryptMode = mode, Password = password,
            RijndaelKeySize = RijndaelKeySize.rijndaelKey32, CompressMode = CompressMode.compressBestSize };
    }

    static string Text()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < 2000; i++) sb.Append("row;" + i + ";Grootboek €\r\n");
        return sb.ToString();
    }

    [Theory]
    [InlineData(ZAction.crypt, CryptMode.cryptBlowfish)]
    [InlineData(ZAction.crypt, CryptMode.cryptRijndael)]
    [InlineData(ZAction.compress, CryptMode.cryptBlowfish)]
    [InlineData(ZAction.compressPwd, CryptMode.cryptBlowfish)]
    [InlineData(ZAction.compressPwd, CryptMode.cryptRijndael)]
    public void FileRoundTrip(ZAction action, CryptMode mode)
    {
        // A new GUID folder per case keeps the theory rows apart, and the finally block removes it
        // even when an assert fails.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        try
        {
            byte[] plain = Encoding.UTF8.GetBytes(Text());
            File.WriteAllBytes(Path.Combine(dir, "a.csv"), plain);
            Make(action, mode).EncodeFile(Path.Combine(dir, "a.csv"), Path.Combine(dir, "a.aac"));
            byte[] coded = File.ReadAllBytes(Path.Combine(dir, "a.aac"));
            Assert.NotEqual(plain, coded);
            // Only the compress action is held to a size ratio, since the crypt actions are not
            // checked for shrinking.
            if (action == ZAction.compress) Assert.True(coded.Length < plain.Length / 4);
            // A second instance decodes, so the round trip cannot lean on state left in the
            // encoder.
            Make(action, mode).DecodeFile(Path.Combine(dir, "a.aac"), Path.Combine(dir, "b.csv"));
            Assert.Equal(plain, File.ReadAllBytes(Path.Combine(dir, "b.csv")));
        }
        finally { Directory.Delete(dir, true); }
    }

    [Theory]
    [InlineData(ZAction.crypt, CryptMode.cryptRijndael)]
    [InlineData(ZAction.compress, CryptMode.cryptBlowfish)]
    [InlineData(ZAction.compressPwd, CryptMode.cryptBlowfish)]
    public void EncodeDecodeRoundTrip(ZAction action, CryptMode mode)
    {
        string text = Text();
        InaCryptCompress icc = Make(action, mode);
        Assert.Equal(text, icc.Decode(icc.Encode(text)));

        // Block by block, as a stream is fed in pieces of any size.
        byte[] plain = Encoding.UTF8.GetBytes(text);
        MemoryStream coded = new MemoryStream();
        icc.EncodeBegin();
        for (int i = 0; i < plain.Length; i += 1000)
        {
            // The null check skips a call that yields no output, so only bytes returned so far are
            // kept.
            byte[] part = icc.Encode(Sub(plain, i, Math.Min(1000, plain.Length - i)));
            if (part != null) coded.Write(part, 0, part.Length);
        }
        // EncodeEnd supplies the bytes still held after the last piece, and the stream is
        // incomplete without them.
        byte[] end = icc.EncodeEnd();
        coded.Write(end, 0, end.Length);
        byte[] all = coded.ToArray(), back = null;
        icc.DecodeBegin();
        // Seven-byte pieces match neither an 8 nor a 16 byte cipher block, so Decode must carry
        // partial data between calls.
        for (int i = 0; i < all.Length; i += 7)
            Compress.ConcatData(ref back, icc.Decode(Sub(all, i, Math.Min(7, all.Length - i))));
        Compress.ConcatData(ref back, icc.DecodeEnd());
        Assert.Equal(plain, back);
    }

    static byte[] Sub(byte[] a, int offset, int count)
    {
        byte[] b = new byte[count];
        Array.Copy(a, offset, b, 0, count);
        return b;
    }

    [Fact]
    public void WrongPasswordOrKeySizeFails()
    {
        string coded = Make(ZAction.compressPwd, CryptMode.cryptRijndael, "right").Encode("Saldo 100");
        ZException e = Assert.Throws<ZException>(() => Make(ZAction.compressPwd, CryptMode.cryptRijndael, "wrong").Decode(coded));
        Assert.Equal(Error.errorCryptDecode, e.Error);
        InaCryptCompress shortKey = Make(ZAction.compressPwd, CryptMode.cryptRijndael, "right");
        shortKey.RijndaelKeySize = RijndaelKeySize.rijndaelKey16;
        e = Assert.Throws<ZException>(() => shortKey.Decode(coded));
        Assert.Equal(Error.errorCryptDecode, e.Error);
        // An empty password is refused when encoding starts, with errorCryptPassword rather than a
        // decode error.
        e = Assert.Throws<ZException>(() => Make(ZAction.crypt, CryptMode.cryptBlowfish, "").Encode("Saldo 100"));
        Assert.Equal(Error.errorCryptPassword, e.Error);
    }

    [Fact]
    public void BrokenCompressedDataFails()
    {
        byte[] coded = Make(ZAction.compress, CryptMode.cryptBlowfish).Encode(Encoding.UTF8.GetBytes(Text()));
        // Half the data ends the deflate stream early, which gives errorCompressInflateEnd.
        ZException e = Assert.Throws<ZException>(() => Make(ZAction.compress, CryptMode.cryptBlowfish).Decode(Sub(coded, 0, coded.Length / 2)));
        Assert.Equal(Error.errorCompressInflateEnd, e.Error);
        // XOR on every tenth byte from index 10 keeps the length and leaves bytes 0 to 9 intact,
        // so the damage shows up while inflating.
        for (int i = 10; i < coded.Length; i += 10) coded[i] ^= 0x55;
        e = Assert.Throws<ZException>(() => Make(ZAction.compress, CryptMode.cryptBlowfish).Decode(coded));
        Assert.Equal(Error.errorCompressInflate, e.Error);
    }

    [Fact]
    public void LicenceRules()
    {
        // The shipped key is a registered one: no days counted. An evaluation key counts its days
        // left, and one past its days is refused.
        Assert.Equal(0, InaLicense.GetLicenseInfo());
        // Begun 10 days ago with 30 days allowed, this key has 30 − 10 = 20 days left; at 31 days
        // ago the key reports −2.
        string running = InaLicense.MakeEvalKey(1, 1, DateTime.Today.AddDays(-10), 30);
        Assert.Equal(20, InaLicense.GetLicenseInfo(running));
        string expired = InaLicense.MakeEvalKey(1, 1, DateTime.Today.AddDays(-31), 30);
        Assert.Equal(-2, InaLicense.GetLicenseInfo(expired));
        Assert.Throws<LicenseException>(() => InaLicense.CheckLicense(expired));
    }
}

/*
 * Encrypts or decrypts bytes with Blowfish or AES in CBC mode and checks them with HMAC-SHA256,
 * either in one call or fed in pieces. Init derives the cipher key, IV and MAC key from the
 * password and a 16-byte salt through Rfc2898DeriveBytes. Encryption draws that salt in
 * EncryptBegin; decryption reads it from the first bytes it receives. m_BlockProcess marks a
 * piece-by-piece run, and Encrypt or Decrypt called outside one runs Begin, itself and End on the
 * whole input.
 */
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Utilities;

namespace Zenrevex.InaCryptCompress {
    // Encrypts block by block between Begin and End, or all at once without Begin.
    // Stream: salt(16) | CBC ciphertext with PKCS7 padding | HMAC-SHA256 of the ciphertext(32).
    // Cipher key, IV and MAC key come from the password and salt (PBKDF2), so a wrong password
    // fails the MAC check.
    internal class Crypt {
        private const int SaltSize = 16;
        private const int MacSize = 32;
        private const int Iterations = 10000;

        private CryptMode       m_CryptMode;
        private string          m_Password;
        /// <summary>
        /// Cipher key length in bytes as Init uses it: 16 for Blowfish, otherwise the numeric value
        /// of the RijndaelKeySize given.
        /// </summary>
        private int             m_KeySize;
        private bool            m_BlockProcess;
        private BufferedBlockCipher m_Cipher;
        private HMac            m_Mac;
        private byte[]          m_Pending;  // encrypt: salt not yet written; decrypt: bytes not yet deciphered

        internal Crypt(CryptMode mode, string password, RijndaelKeySize keySize) {
            if (password == null || password.Length == 0) throw new Exception(Error.errorCryptPassword);
            switch (mode) {
            case CryptMode.cryptBlowfish:
                m_KeySize = 16;
                break;
            case CryptMode.cryptRijndael:
                m_KeySize = (int)keySize;
                break;
            default:
                throw new Exception(Error.errorCryptMode);
            }
            m_CryptMode = mode;
            m_Password = password;
        }

        private void Init(bool encrypt, byte[] salt) {
            IBlockCipher engine = m_CryptMode == CryptMode.cryptBlowfish ? (IBlockCipher)new BlowfishEngine() : new AesEngine();
            // One PBKDF2 output is cut into key, IV and MAC key; with a 32-byte AES key that is 32
            // + 16 + 32 = 80 bytes: key 0–31, IV 32–47, MAC key 48–79.
            byte[] keys = new Rfc2898DeriveBytes(m_Password, salt, Iterations).GetBytes(m_KeySize + engine.GetBlockSize() + MacSize);
            m_Cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(engine), new Pkcs7Padding());
            m_Cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(keys, 0, m_KeySize), keys, m_KeySize, engine.GetBlockSize()));
            m_Mac = new HMac(new Sha256Digest());
            m_Mac.Init(new KeyParameter(keys, m_KeySize + engine.GetBlockSize(), MacSize));
        }

        /// <summary>
        /// Gives null rather than an empty array when cnt is zero or less, and the callers treat
        /// null as no output.
        /// </summary>
        private static byte[] Part(byte[] buf, int offset, int cnt) {
            if (cnt <= 0) return null;
            byte[] part = new byte[cnt];
            Array.Copy(buf, offset, part, 0, cnt);
            return part;
        }

        // Encrypt
        internal void EncryptBegin() {
            m_Pending = new byte[SaltSize];
            // A new random salt per run gives new keys for the same password; it stays in
            // m_Pending so the first output starts with it.
            new RNGCryptoServiceProvider().GetBytes(m_Pending);
            Init(true, m_Pending);
            m_BlockProcess = true;
        }

        internal byte[] Encrypt(byte[] data) {
            if (!m_BlockProcess) {
                if (data == null) return null;
                EncryptBegin();
                byte[] all = Encrypt(data);
                Compress.ConcatData(ref all, EncryptEnd());
                return all;
            }
            // Only the first call after EncryptBegin hands out the salt; later calls find
            // m_Pending null.
            byte[] output = m_Pending;
            m_Pending = null;
            if (data != null) {
                byte[] buf = new byte[m_Cipher.GetUpdateOutputSize(data.Length)];
                // The padded cipher keeps back a partial last block, so cnt can be below
                // data.Length: 20 bytes into AES give 16 out and keep 4.
                int cnt = m_Cipher.ProcessBytes(data, 0, data.Length, buf, 0);
                m_Mac.BlockUpdate(buf, 0, cnt);
                Compress.ConcatData(ref output, Part(buf, 0, cnt));
            }
            return output;
        }

        internal byte[] EncryptEnd() {
            // With no data encrypted since EncryptBegin this still yields the salt, so empty input
            // gives salt, one padding block and a MAC.
            byte[] output = Encrypt(null);
            byte[] buf = new byte[m_Cipher.GetOutputSize(0)];
            // Pads what was held back: the 4 kept bytes become one 16-byte block, and with nothing
            // held a full block of padding is written.
            int cnt = m_Cipher.DoFinal(buf, 0);
            m_Mac.BlockUpdate(buf, 0, cnt);
            Compress.ConcatData(ref output, Part(buf, 0, cnt));
            byte[] mac = new byte[MacSize];
            m_Mac.DoFinal(mac, 0);
            Compress.ConcatData(ref output, mac);
            // Ends the run, so the next Encrypt without Begin is a one-shot call again.
            m_BlockProcess = false;
            return output;
        }

        // Decrypt
        internal void DecryptBegin() {
            m_Pending = null;
            // A null cipher means the salt has not yet been read; Decrypt calls Init once 16 bytes
            // have arrived.
            m_Cipher = null;
            m_BlockProcess = true;
        }

        internal byte[] Decrypt(byte[] data) {
            if (!m_BlockProcess) {
                if (data == null) return null;
                DecryptBegin();
                byte[] all = Decrypt(data);
                Compress.ConcatData(ref all, DecryptEnd());
                return all;
            }
            Compress.ConcatData(ref m_Pending, data);
            if (m_Pending == null) return null;
            if (m_Cipher == null) {
                if (m_Pending.Length < SaltSize) return null;
                Init(false, Part(m_Pending, 0, SaltSize));
                m_Pending = Part(m_Pending, SaltSize, m_Pending.Length - SaltSize);
                if (m_Pending == null) return null;
            }
            // The last MacSize bytes may be the MAC: they wait for more data or the end.
            int cnt = m_Pending.Length - MacSize;
            // Example: 40 bytes pending after the salt give cnt = 8, which is MACed and
            // deciphered, and the last 32 are kept.
            if (cnt <= 0) return null;
            m_Mac.BlockUpdate(m_Pending, 0, cnt);
            byte[] buf = new byte[m_Cipher.GetUpdateOutputSize(cnt)];
            // The decrypting padded cipher holds back its last full block for padding removal, so
            // len can be below cnt or zero.
            int len = m_Cipher.ProcessBytes(m_Pending, 0, cnt, buf, 0);
            m_Pending = Part(m_Pending, cnt, MacSize);
            return Part(buf, 0, len);
        }

        internal byte[] DecryptEnd() {
            // Cleared first so that even a failing end closes the run.
            m_BlockProcess = false;
            // Fails when no salt was read or fewer than the 32 MAC bytes remain, as with input
            // shorter than salt plus MAC.
            if (m_Cipher == null || m_Pending == null || m_Pending.Length != MacSize) throw new Exception(Error.errorCryptDecode);
            byte[] mac = new byte[MacSize];
            m_Mac.DoFinal(mac, 0);
            // The MAC is compared in constant time and before any unpadding, so a wrong password
            // or altered data fail here.
            if (!Arrays.ConstantTimeAreEqual(mac, m_Pending)) throw new Exception(Error.errorCryptDecode);
            try {
                byte[] buf = new byte[m_Cipher.GetOutputSize(0)];
                // DoFinal deciphers the held-back block and strips its PKCS7 padding; a bad
                // padding raises CryptoException, reported as the same decode error.
                return Part(buf, 0, m_Cipher.DoFinal(buf, 0));
            } catch (CryptoException) {
                throw new Exception(Error.errorCryptDecode);
            }
        }
    }
}
